/*
 * Draws one race car on a canvas, in play mode and, through ExecuteInEditMode, as an editor
 * preview. Awake caches the child objects. attachCarClass then binds a Car and applies its number,
 * colours, livery and profile picture. Each played frame, Update interpolates and places the car,
 * scales it from the camera zoom and the track scale, and picks the number disk, livery or profile
 * picture to show. Update also drives the KERS and DRS indicators, the follow and podium halos and
 * the follow camera, while playSound and wetWeather are called from outside. followMeFunction and
 * hideAllInformation walk every sibling CarInterface under the same parent, so only one car is
 * followed at a time.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Used to keep track of all information related to car transformations and graphics
/// </summary>
/// 
[ExecuteInEditMode]
public class CarInterface : MonoBehaviour
{
    /// <summary>
    /// Set by attachCarClass. Update in play mode returns at once while it is null, and every
    /// position, place, KERS and DRS value shown is read from it.
    /// </summary>
    public Car car_class;
    public int driverId;         // The ID of the driver of the car
    public double lastPositionTime; // Last time a received a position update

    public bool followMe;        // Used to track if the object should follow something

    public bool lastFollowMe;    // Used to track the previous frame's follow state
    public bool showInfo;        // Set the information panel to be shown
    /// <summary>
    /// While true, Update refreshes the KERS fill amount every frame from
    /// car_class.getKersFraction().
    /// </summary>
    public bool kersAlreadyActive;// Used to track kers state changing
    public bool kersCooldown;    // Used to track kers cooldown state changing
    /// <summary>
    /// Counts down by Time.deltaTime only while kersCooldown is true, and is reset to 2 seconds
    /// each time KERS switches off.
    /// </summary>
    public float kersCooldownTime = 2f;// Used to time the kers cooldown so it cannot be spammed
    public bool drsAlreadyActive;// Used to track drs state change
    public bool inTrouble;       // Used when the cars driving mode changes
    /// <summary>
    /// Starts at 0, so the first played frame with a place other than 0 sets the podium halo.
    /// </summary>
    public int lastPlace;        // Used to check for position changes
    /// <summary>
    /// Compared with the new scale each frame, so DEFAULT mode swaps visuals only when scale
    /// crosses trackScale.
    /// </summary>
    public float lastScale;      // Used to check for scale threshold changes
    public bool test;

    private GameObject kers;
    private GameObject drs;
    private GameObject car_livery; // Car body image
    private GameObject profile_pic; // Profile image
    private GameObject car_disk; // Circular disk behind text
    public GameObject halo;
    public GameObject halo_podium;
    private Text car_number; // Text indicating car number
    private Transform car_info; // Transform bringing info to canvas
    private Text driver_num; // Car number within information
    private Text driver_name; // Driver name within information
    private Text team_name; // Team name within information
    private Canvas canvas; // Used to match canvas to world camera.
    private Camera worldCamera; // Render camera to use for near render dependence
    private Transform kers_amount; // KERS visualisation
    private GameObject cameraGO;
    private GameObject weather;
    public UnityEngine.UI.Image team_color;
    public AudioClip[] passSound;
    public AudioClip pitInSound, pitOutSound, pit1Sound, pit2Sound;
    public CarPanel information_panel;
    public Transform info_arrow;

    private Transform kers_particles; // KERS particle controller
    private AudioSource audio_source;
    private GameDirector _GD;
    private TrackManager trackManager;
    private Track track;
    public Texture2D profile_texture;
    public ParticleSystem[] WetTrackParticleSystems;
    /// <summary>
    /// MaxParticleAlpha and MaxParticleLifetime are reached at wetness 1; wetWeather scales both
    /// linearly with wetness.
    /// </summary>
    public float MaxParticleAlpha = 0.1f;
    public float MaxParticleLifetime = 0.5f;
    private ViewerManager m_viewer;

    /// <summary>
    /// Compared with currentCarDisplaySelector each played frame; a difference makes Update reapply
    /// the visuals for the new mode once.
    /// </summary>
    public SettingsPanel.CARDISPLAYSELECTORENUM prevCarDisplaySelector;
    public SettingsPanel.CARDISPLAYSELECTORENUM currentCarDisplaySelector;
    public SettingsPanel.CARICONSELECTORENUM currentCarIconSelector;
    public bool showProfilePic;
    public bool prevShowProfilePic;

    /// <summary>
    /// Lines that read .gameObject from a Find result throw if that child is missing, in editor and
    /// play mode alike.
    /// </summary>
    private void Awake()
    {

        car_disk = this.transform.Find("CAR_DISK").gameObject;
        car_number = car_disk.transform.Find("CAR_NUMBER").gameObject.GetComponent<Text>();

        car_info = transform.Find("INFORMATION");

        car_livery = transform.Find("LIVERY/LIVERY_IMAGE").gameObject;
        canvas = this.gameObject.GetComponent<Canvas>();

        // Setup DRS and KERS indicator
        drs = this.transform.Find("DRS").gameObject;
        kers = this.transform.Find("KERS").gameObject;
        kers_amount = kers.transform.Find("KERS_AMOUNT");
        weather = this.transform.Find("LIVERY/WEATHER_ACTIVE").gameObject;
        kers_particles = this.transform.Find("LIVERY/KERS_ACTIVE");
        profile_pic = this.transform.Find("PROFILE_IMAGE").gameObject;
        halo = this.transform.Find("HALO").gameObject;
        halo_podium = this.transform.Find("PODIUM_HALO").gameObject;

        // If we aren't running check and be done, if we are do set-up
        if (Application.isPlaying == false)
        {
            return;
        }

        // Scene lookups by object name run only in play mode, so in the editor m_viewer, cameraGO,
        // worldCamera, audio_source, _GD and trackManager stay null.
        m_viewer = GameObject.Find("Viewer").GetComponent<ViewerManager>();
        cameraGO = m_viewer.transform.Find("Camera").gameObject;
        worldCamera = cameraGO.GetComponent<Camera>();

        audio_source = this.GetComponent<AudioSource>();
        _GD = GameObject.Find("GAME_DIRECTOR").GetComponent<GameDirector>();
        trackManager = m_viewer.track_object.m_trackManager;
    }

    /// <summary>
    /// Binds this view to a car and applies its number, colours, livery, profile picture and
    /// initial display mode, and in play mode its DRS and KERS state. It reads cameraGO, and
    /// trackManager and _GD when no track is passed, all of which Awake sets up only in play mode.
    /// </summary>
    public void attachCarClass(Car _car_class, Track track = null)
    {
        car_class = _car_class;

        // Car X maps to local x and car Y to negated local z, at a fixed height of 0.6;
        // updatePosition uses the same mapping.
        transform.localPosition = new Vector3((float)car_class.getInterpolatedPosition().getX(), 0.6f, -(float)car_class.getInterpolatedPosition().getY());

        // Setup basic information
        driverId = car_class.getDriver().getId();
        car_number.text = car_class.getNumber().ToString();

        // The number is white when Helper.tooDark flags the team colour and black otherwise; the
        // disk behind it takes that team colour in the next step.
        if (Helper.tooDark(car_class.getTeam().getColor32()))
        {
            car_number.color = new Color(1, 1, 1);
        }
        else
        {
            car_number.color = new Color(0, 0, 0);
        }

        // Setup car color
        car_disk.GetComponent<Image>().color = car_class.getTeam().getColor32();

        // Get the track scale factor
        if (track == null && trackManager.hasTrack(_GD.trackID))
        {
            track = trackManager.getTrackByID(_GD.trackID);
        }
        this.track = track;

        // Setup Car Livery image
        SpriteRenderer car_image = car_livery.GetComponent<SpriteRenderer>();
        Texture2D texture = car_class.getTeam().liveryImage;

        // The sprite takes the 34 by 85 pixel region from the bottom-left corner of the livery
        // texture, pivoted at its centre.
        Sprite car_sprite = Sprite.Create(texture,
                                            new Rect(0, 0, 34, 85),
                                            new Vector2(0.5f, 0.5f));
        texture.filterMode = FilterMode.Trilinear;
        car_image.sprite = car_sprite;
        // A liveryTimestamp of 0 tints the livery sprite with the team colour.
        if (car_class.getTeam().liveryTimestamp == 0)
        {
            car_image.color = car_class.getTeam().getColor32();
        }


        // Setup Profile Image
        SpriteRenderer profile_image = profile_pic.GetComponent<SpriteRenderer>();
        profile_texture = car_class.getTeam().getProfileImage();
        profile_texture.filterMode = FilterMode.Trilinear;
        // TextureScale.Bilinear is called with 256 by 256, the same size as the sprite rect built
        // from this texture on the next line.
        TextureScale.Bilinear(profile_texture, 256, 256);
        Sprite _profile_sprite = Sprite.Create(profile_texture, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f));
        profile_image.sprite = _profile_sprite;

        // Setup worldCamera
        canvas.worldCamera = worldCamera;

        FollowCar followCar = cameraGO.GetComponent<FollowCar>();

        {
            // Example: manualZoomLevel 50 and trackScale 0.5 give 0.2 / 0.5 = 0.4, at or below the
            // threshold 0.5, so the livery shows. Zoom 100 gives (0.2 + 0.1) / 0.5 = 0.6, above
            // it, so the disk shows.
            float scale = (0.2f + (followCar.manualZoomLevel - 50) * 0.002f) / track.trackScale;
            // Uses whatever currentCarDisplaySelector holds at attach time; Update later copies it
            // from SettingsPanel every frame.
            if (currentCarDisplaySelector == SettingsPanel.CARDISPLAYSELECTORENUM.DEFAULT)
            {

                if (scale > 1 * track.trackScale)
                {
                    RenderActive.HideUpdate(profile_pic.transform.gameObject);
                    RenderActive.ShowUpdate(car_disk);
                    RenderActive.HideUpdate(car_livery);
                }
                else if (scale <= 1 * track.trackScale)
                {
                    RenderActive.HideUpdate(car_disk);
                    RenderActive.ShowUpdate(car_livery);
                    RenderActive.HideUpdate(profile_pic.transform.gameObject);
                }
            }
            else if (currentCarDisplaySelector == SettingsPanel.CARDISPLAYSELECTORENUM.ICONS_ONLY)
            {
                RenderActive.HideUpdate(profile_pic.transform.gameObject);
                RenderActive.ShowUpdate(car_disk);
                RenderActive.HideUpdate(car_livery);
            }
            else if (currentCarDisplaySelector == SettingsPanel.CARDISPLAYSELECTORENUM.CARS_ONLY)
            {
                RenderActive.HideUpdate(car_disk);
                RenderActive.ShowUpdate(car_livery);
                RenderActive.HideUpdate(profile_pic.transform.gameObject);
            }
            else if (currentCarDisplaySelector == SettingsPanel.CARDISPLAYSELECTORENUM.PROFILE_ONLY)
            {
                RenderActive.HideUpdate(car_disk);
                RenderActive.HideUpdate(car_livery);
                RenderActive.ShowUpdate(profile_pic.transform.gameObject);
            }
        }
        // The DRS and KERS indicators are left as they are in the editor.
        if (Application.isPlaying == false)
        {
            return;
        }
        //Set Up DRS and KERS
        drs.SetActive(car_class.getTeam().isDrsEnabled() && car_class.drsActivated);

        // KERS shows with its fill fraction only when the team enables it and the car has it
        // activated; otherwise it is hidden.
        if (car_class.getTeam().isKersEnabled() && car_class.kersActivated)
        {
            kers.SetActive(car_class.getTeam().isKersEnabled());
            kers_amount.GetComponent<Image>().fillAmount = car_class.getKersFraction();
        }
        else
        {
            kers.SetActive(false);
        }
    }

    /// <summary>
    /// Sets volume and clip from the event name, then plays. A name matching no case keeps the
    /// previous clip and volume and plays them again. For "Pass", Random.Range with ints excludes
    /// the upper bound, so any index into passSound can be drawn.
    /// </summary>
    public void playSound(string soundname) //Play sounds to indicate certain events during the race, like overtaking or pitting
    {
        if (Application.isPlaying == false)
        {
            return;
        }
        switch (soundname)
        {
            case "Pass":
                audio_source.volume = 0.1f;
                int passIndex = UnityEngine.Random.Range(0, passSound.Length);
                audio_source.clip = passSound[passIndex];
                break;
            case "PitIn":
                audio_source.volume = 0.3f;
                audio_source.clip = pitInSound;
                break;
            case "PitOut":
                audio_source.volume = 0.3f;
                audio_source.clip = pitOutSound;
                break;
            case "Pit1":
                audio_source.volume = 0.5f;
                audio_source.clip = pit1Sound;
                break;
            case "Pit2":
                audio_source.volume = 0.5f;
                audio_source.clip = pit2Sound;
                break;
        }
        audio_source.Play();
    }

    /// <summary>
    /// Clears followMe on every CarInterface under the same parent, inactive ones included, then
    /// sets it only here, shows this car's info box and points the FollowCar target at this
    /// transform. Update then reacts to the change by showing the halo and keeping the camera above
    /// this car.
    /// </summary>
    public void followMeFunction()
    {
        if (Application.isPlaying == false)
        {
            return;
        }
        // Set root
        Transform root = this.gameObject.transform.parent;

        foreach (CarInterface _ci in root.gameObject.GetComponentsInChildren<CarInterface>(true))
        {
            _ci.followMe = false;
        }

        followMe = true;
        showInformation();

        // Hook the Camera to this car
        if (cameraGO.GetComponent<FollowCar>() != null)
        {
            cameraGO.GetComponent<FollowCar>().m_car_to_follow = this.transform;
        }
    }

    /// <summary>
    /// Same X to x and negated Y to z mapping as attachCarClass, at height 0.6.
    /// </summary>
    public void updatePosition()
    {
        this.transform.localPosition = new Vector3((float)car_class.getInterpolatedPosition().getX(), 0.6f, -(float)car_class.getInterpolatedPosition().getY());
    }

    public void activateCamera()
    {
    }

    /// <summary>
    /// Both viewer calls depend on m_viewer, which Awake sets only in play mode.
    /// </summary>
    public void showInformation()
    {
        showInfo = true;

        //Update target for tap
        m_viewer.spectatorDriverID = driverId;

        //Update the information panel
        m_viewer.changeInfoBox(car_class, this.gameObject);

    }
    /// <summary>
    /// Example: wetness 0.5 with the defaults gives particle lifetime 0.25 and alpha 0.05. A dry
    /// track only hides the weather object and leaves the particle settings as they were.
    /// </summary>
    public void wetWeather(bool wettrack, float wetness)
    {
        if (Application.isPlaying == false)
        {
            return;
        }
        {
            if (wettrack)
            {
                for (int i = 0; i < WetTrackParticleSystems.Length; i++)
                {
                    // main is a module struct whose property setters write through to the particle
                    // system, so changing the local copy takes effect.
                    var t = WetTrackParticleSystems[i].main;
                    t.startLifetime = MaxParticleLifetime * wetness;
                    // startColor is a value type, so the colour is copied, its alpha changed and
                    // the whole value assigned back.
                    Color tc = t.startColor.color;
                    tc.a = MaxParticleAlpha * wetness;
                    t.startColor = tc;
                }
                weather.SetActive(true);
            }
            else
            {
                weather.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only clears the flag; the viewer's info box is hidden by hideAllInformation.
    /// </summary>
    public void hideInformation()
    {

        showInfo = false;
    }

    /// <summary>
    /// Clears showInfo on every sibling CarInterface, inactive ones included, then hides the single
    /// info box in the viewer.
    /// </summary>
    public void hideAllInformation()
    {
        Transform root = this.gameObject.transform.parent;

        foreach (CarInterface _ci in root.gameObject.GetComponentsInChildren<CarInterface>(true))
        {
            _ci.hideInformation();
        }
        m_viewer.hideInfoBox();
    }

    //Change behavior of car number icon
    public void displayCarNumber()
    {
        // The selector matters because Update rewrites the text every frame only in CAR_POSITION
        // mode, so the number and the initials stay as set here.
        currentCarIconSelector = SettingsPanel.CARICONSELECTORENUM.CAR_NUMBER;
        car_number.text = car_class.getNumber().ToString();
    }

    public void displayCarPosition()
    {
        currentCarIconSelector = SettingsPanel.CARICONSELECTORENUM.CAR_POSITION;
        car_number.text = car_class.getPlace().ToString();
    }

    public void displayCarDriverInitials()
    {
        currentCarIconSelector = SettingsPanel.CARICONSELECTORENUM.CAR_DRIVER_INITIALS;
        string drivername = car_class.getDriver().getName();
        // The first letters of the first two words; a single word gives one letter.
        string[] names = drivername.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Example: "Alpha Beta Gamma" gives "AB", and an empty or all-space name gives empty text.
        car_number.text = string.Concat(names.Take(2).Select(n => n.Substring(0, 1)));
    }

    /// <summary>
    /// Runs every frame in both modes. In the editor it only previews placement, scale and rotation
    /// against the attached track. In play mode it runs this car's per-frame work, with
    /// interpolation before positioning and the previous-frame fields saved only after all
    /// comparisons.
    /// </summary>
    public void Update()
    {
        // Case for Editor Mode
        if (Application.isPlaying == false)
        {
            // The editor preview needs a track, and here only attachCarClass can supply one, since
            // Awake skips the manager lookups.
            if (track != null)
            {
                // Height 0 here, against 0.6 in attachCarClass and the negated place in play mode.
                transform.localPosition = new Vector3((float)car_class.getInterpolatedPosition().getX(), 0, -(float)car_class.getInterpolatedPosition().getY());
                transform.localScale = new Vector3(1, 1, 1);
                // Fixed preview scale: trackScale 0.5 gives 0.8, above the 0.5 threshold, so the
                // disk shows.
                float scale = 0.4f / track.trackScale;

                transform.localScale = new Vector3(scale, scale, scale);

                // Scale and if too low, display profile pictures
                if (SettingsPanel.settings.carDisplaySelectorValue == SettingsPanel.CARDISPLAYSELECTORENUM.DEFAULT)
                {
                    // With profile pictures off, disk and livery swap only when scale has crossed
                    // trackScale since the last frame or profile pictures were just switched off.
                    // With them on, only the profile picture shows.
                    if (!showProfilePic || (showProfilePic != prevShowProfilePic && !showProfilePic))
                    {
                        if (scale > 1 * track.trackScale && (lastScale <= 1 * track.trackScale || prevShowProfilePic))
                        {
                            RenderActive.HideUpdate(profile_pic);
                            RenderActive.ShowUpdate(car_disk);
                            RenderActive.HideUpdate(car_livery);

                        }
                        else if (scale <= 1 * track.trackScale && (lastScale > 1 * track.trackScale || prevShowProfilePic))
                        {
                            RenderActive.HideUpdate(car_disk);
                            RenderActive.ShowUpdate(car_livery);
                            RenderActive.HideUpdate(profile_pic);
                        }
                    }
                    else
                    {
                        RenderActive.HideUpdate(car_disk);
                        RenderActive.HideUpdate(car_livery);
                        RenderActive.ShowUpdate(profile_pic);
                    }
                }
                prevShowProfilePic = showProfilePic;
                lastScale = scale;


                //Rotate car body based on interpolated rotation
                car_livery.transform.parent.rotation = Quaternion.Euler(90, 0, -car_class.interpolatedRotation.eulerAngles.y + Mathf.Rad2Deg * track.trackRadians);
            }
        }
        else
        {
            if (car_class == null) //Should not be running at this point if there are uninitialised components, but this is a check just in case 
                return;
            // Handle retirement of car
            if(car_class.getDrivingMode() == Car.DrivingMode.CAR_RETIRED || car_class.getDrivingMode() == Car.DrivingMode.CAR_FINISHED)
            {
                if(this.gameObject.activeSelf)
                {
                    this.gameObject.SetActive(false);
                    if (followMe)
                    {
                        hideAllInformation();
                    }
                    followMe = false;
                    return;
                }
            }
            // Before the car has progressed in the SET phase, both the interpolated and the raw
            // progress are pinned to the start value, so interpolation begins from the grid.
            if(car_class.curProgress == 0 && m_viewer.race.getPhase() == Race.Phase.SET)
            {
                car_class.l_interRaceProgress = car_class.getStartRaceProgress();
                car_class.raceProgress = car_class.getStartRaceProgress();
            }

            // Must run before getInterpolatedPosition is read below, or the car is drawn one step
            // behind.
            car_class.f_interpolate();

            // The y coordinate is the negated place: first place sits at -1 and tenth at -10, so
            // leaders sit higher on the vertical axis than cars behind them.
            transform.localPosition = new Vector3((float)car_class.getInterpolatedPosition().getX(), car_class.getPlace()*-1, -(float)car_class.getInterpolatedPosition().getY());
            transform.localScale = new Vector3(1, 1, 1);

            // Lazy lookup for a car attached without a track; the scale on the next lines reads
            // track.trackScale.
            if (track == null && trackManager.hasTrack(_GD.trackID))
            {
                track = trackManager.getTrackByID(_GD.trackID);
            }

            FollowCar followCar = cameraGO.GetComponent<FollowCar>();
            // Same zoom-based formula as in attachCarClass, recomputed each frame so zoom changes
            // show at once.
            float scale = (0.2f + (followCar.manualZoomLevel - 50) * 0.002f) / track.trackScale;

            if (followMe)
            {
                // Keeps the camera 100 units above the followed car each frame.
                cameraGO.transform.position = this.transform.position + new Vector3(0, 100.0f, 0);
                //Lock camera to car
            }
            // Read fresh each frame, so a settings change is picked up through the
            // prevCarDisplaySelector comparison below.
            currentCarDisplaySelector = SettingsPanel.settings.carDisplaySelectorValue;
            transform.localScale = new Vector3(scale, scale, scale);

            if (currentCarDisplaySelector == SettingsPanel.CARDISPLAYSELECTORENUM.DEFAULT)
            {
                // A mode change forces a refresh at once; otherwise DEFAULT only refreshes on a
                // threshold crossing.
                if (prevCarDisplaySelector != currentCarDisplaySelector)
                {
                    if (scale > 1 * track.trackScale)
                    {
                        RenderActive.HideUpdate(profile_pic.transform.gameObject);
                        RenderActive.ShowUpdate(car_disk);
                        RenderActive.HideUpdate(car_livery);
                    }
                    else if (scale <= 1 * track.trackScale)
                    {
                        RenderActive.HideUpdate(car_disk);
                        RenderActive.ShowUpdate(car_livery);
                        RenderActive.HideUpdate(profile_pic.transform.gameObject);
                    }
                }
                else if (scale > 1 * track.trackScale && lastScale <= 1 * track.trackScale)
                {
                    RenderActive.HideUpdate(profile_pic.transform.gameObject);
                    RenderActive.ShowUpdate(car_disk);
                    RenderActive.HideUpdate(car_livery);

                }
                else if (scale <= 1 * track.trackScale && lastScale > 1 * track.trackScale)
                {
                    RenderActive.HideUpdate(car_disk);
                    RenderActive.ShowUpdate(car_livery);
                    RenderActive.HideUpdate(profile_pic.transform.gameObject);
                }
            }
            else if (currentCarDisplaySelector == SettingsPanel.CARDISPLAYSELECTORENUM.ICONS_ONLY)
            {
                // ICONS_ONLY, CARS_ONLY and PROFILE_ONLY apply their visuals once on entry and
                // never react to scale.
                if (prevCarDisplaySelector != currentCarDisplaySelector)
                {
                    RenderActive.HideUpdate(profile_pic.transform.gameObject);
                    RenderActive.ShowUpdate(car_disk);
                    RenderActive.HideUpdate(car_livery);
                }
            }
            else if (currentCarDisplaySelector == SettingsPanel.CARDISPLAYSELECTORENUM.CARS_ONLY)
            {
                if (prevCarDisplaySelector != currentCarDisplaySelector)
                {
                    RenderActive.HideUpdate(car_disk);
                    RenderActive.ShowUpdate(car_livery);
                    RenderActive.HideUpdate(profile_pic.transform.gameObject);
                }
            }
            else if (currentCarDisplaySelector == SettingsPanel.CARDISPLAYSELECTORENUM.PROFILE_ONLY)
            {
                if (prevCarDisplaySelector != currentCarDisplaySelector)
                {               
                    RenderActive.HideUpdate(car_disk);
                    RenderActive.HideUpdate(car_livery);
                    // Entering PROFILE_ONLY rebuilds the profile sprite from profile_texture at
                    // the same 256 by 256 as in attachCarClass.
                    TextureScale.Bilinear(profile_texture, 256, 256);
                    Sprite _profile_sprite = Sprite.Create(profile_texture, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f));
                    SpriteRenderer profile_image = profile_pic.GetComponent<SpriteRenderer>();
                    profile_image.sprite = _profile_sprite;
                    RenderActive.ShowUpdate(profile_pic.transform.gameObject);

                }
            }

            // Saved only after all comparisons above, so the next frame compares against this
            // frame's values.
            prevCarDisplaySelector = currentCarDisplaySelector;
            prevShowProfilePic = showProfilePic;
            lastScale = scale;



            // Update Kers
            if (!kers.activeSelf && car_class.kersActivated)
            {
                kers.SetActive(car_class.getTeam().isKersEnabled());

                //Get the particle systems for KERS and start/stop them accordingly
                if (SettingsPanel.settings.qualitySelectorValue != SettingsPanel.QUALITYSELECTORENUM.BASIC)
                {
                    kers_particles.GetComponent<ParticleSystem>().Play();
                    kers_particles.gameObject.SetActive(true);
                }
                kersAlreadyActive = true;
                kersCooldown = false;
            }
            else if (kersCooldown && kersCooldownTime <= 0)
            {
                //When kers particles have finished and the cooldown timer is over, set update for next loop.

                if (SettingsPanel.settings.qualitySelectorValue != SettingsPanel.QUALITYSELECTORENUM.BASIC)
                {
                    kers_particles.gameObject.SetActive(false);
                }
                kersCooldown = false;
            }
            else if (kers.activeSelf && !car_class.kersActivated)
            {
                kers.SetActive(false);
                kersAlreadyActive = false;
                kersCooldown = true;
                kersCooldownTime = 2.0f;
                if (SettingsPanel.settings.qualitySelectorValue != SettingsPanel.QUALITYSELECTORENUM.BASIC)
                {
                    kers_particles.GetComponent<ParticleSystem>().Stop();
                }
            }

            if (kersAlreadyActive)
            {
                kers_amount.GetComponent<Image>().fillAmount = car_class.getKersFraction();
            }

            // Runs after the branches above, so the frame that starts a cooldown already subtracts
            // one deltaTime.
            if (kersCooldown)
            {
                kersCooldownTime -= Time.deltaTime;
            }

            //Rotate visible car
            if (GameDirector.gameDirector.trackID == 13)
            {
                // Track ID 13 subtracts the track rotation, where every other track adds it.
                car_livery.transform.parent.rotation = Quaternion.Euler(90, 0, -car_class.interpolatedRotation.eulerAngles.y - Mathf.Rad2Deg * track.trackRadians);
            }
            else
            {
                car_livery.transform.parent.rotation = Quaternion.Euler(90, 0, -car_class.interpolatedRotation.eulerAngles.y + Mathf.Rad2Deg * track.trackRadians);
            }


            // DRS shows only when activated inside a DRS zone and hides only when deactivated, so
            // leaving the zone while still activated keeps it shown.
            if (car_class.drsActivated && !drs.activeSelf && car_class.isInDRSZone())
            {
                drs.SetActive(true);
                drsAlreadyActive = true;
            }
            else if (!car_class.drsActivated && drs.activeSelf)
            {
                drs.SetActive(false);
                drsAlreadyActive = false;
            }

            // In CAR_POSITION mode the icon text follows the current place every frame; the other
            // icon modes keep the text their display method set.
            int curPlace = car_class.getPlace();
            if (currentCarIconSelector == SettingsPanel.CARICONSELECTORENUM.CAR_POSITION)
            {
                car_number.text = curPlace.ToString();
            }

            // Change halo if car is being followed
            if (lastFollowMe != followMe)
            {
                // On follow, the halo shows white at alpha 204 of 255, and an Animation component
                // is added and plays the halo_rotate clip loaded from Resources. On unfollow that
                // component is destroyed, so the next follow adds a fresh one.
                if (followMe)
                {
                    RenderActive.Show(halo);
                    Image halo_image = halo.GetComponent<Image>();
                    halo_image.color = (new Color32(255,255,255,204));
                    halo.AddComponent<Animation>();
                    halo.GetComponent<Animation>().AddClip(Resources.Load<AnimationClip>("halo_rotate"), "HALO_ANIM");
                    halo.GetComponent<Animation>().Play("HALO_ANIM");
                }
                else
                {
                    Destroy(halo.GetComponent<Animation>());
                    RenderActive.Hide(halo);
                }
            }

            // Runs only when the place changes: places 1, 2 and 3 each get their own podium halo
            // tint at alpha 204, and any other place hides it.
            if(curPlace != lastPlace)
            {
                // Change Podium Lights
                if (curPlace == 1)
                {
                    RenderActive.Show(halo_podium);
                    Image halo_image = halo_podium.GetComponent<Image>();
                    halo_image.color = (new Color32(255, 215, 0, 204));
                }else if (curPlace == 2)
                {
                    RenderActive.Show(halo_podium);
                    Image halo_image = halo_podium.GetComponent<Image>();
                    halo_image.color = (new Color32(192, 192, 192, 204));
                }else if(curPlace == 3)
                {
                    RenderActive.Show(halo_podium);
                    Image halo_image = halo_podium.GetComponent<Image>();
                    halo_image.color = (new Color32(205, 127, 50, 204));
                }
                else
                {
                    RenderActive.Hide(halo_podium);
                }
            }
            lastFollowMe = followMe;
            lastPlace = curPlace;
        }

    }
}
