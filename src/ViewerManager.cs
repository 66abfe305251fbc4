/*
 * Sets up the race viewer's GUI, camera backdrop and weather effects, then passes race, timing,
 * strategy, chat and settings updates on to a UI_Container. On non-handheld devices it also reads
 * keyboard shortcuts every frame. PreInit must run first: it registers with GameDirector, takes a
 * pooled or new GUI object, wires references found by scene path, and sets hasPreInit so Update
 * starts acting. Many methods choose between two local driver panels (driver1/driver2) and their
 * strategy panels (strat1/strat2) by comparing driver ids. The lap counters and trackIsWet
 * together decide the DRS state, and two dictionaries keyed by manager id give chat lines a name
 * and a team colour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class ViewerManager : MonoBehaviour {

    /// <summary>
    /// Update sets this to 0.2 at the start of every frame, so 0.2 seconds is the repeat delay in
    /// effect at runtime.
    /// </summary>
    public float keyDelay = 0.03f;  // in seconds
    /// <summary>
    /// The key whose holding gates repeats in Update; it starts as "escape" and becomes "up" or
    /// "down" once those keys switch cars.
    /// </summary>
    private string lastKey = "escape";
    internal int spectatorDriverID = -1;

    public GameObject uiGameObject;

    public UI_Container uiContainer;

	/// <summary>
	/// Index, 0 or 1, of the local driver whose view and strategy panels are active; swapDrivers
	/// toggles it and SwapButton reads it.
	/// </summary>
	public int driver_shown;

    public GameObject splash;

    public LoadSceneObjects m_loadingObjects;

    public obraNo_Site_Loader webView;

    public GameObject reconnect_panel;

    public NetworkMono m_Network;

    /// <summary>
    /// Maps a manager id to the display name used in chat; PreInit seeds id -1 so server messages
    /// get a name.
    /// </summary>
    public Dictionary<int, string> m_chatManagers;
    /// <summary>
    /// Maps a manager id to a team id, used only to look up the team colour for chat lines.
    /// </summary>
    public Dictionary<int, int> m_chatManagerTeamID;

    public GameObject m_track;
    public GameObject m_car_objects;

    public Positions m_positions;

    public Camera mainCamera;
    public GameObject LightRainFX, MedRainFX, HeavyRainFX;
    /// <summary>
    /// Set by showWetness when wetness is above 0.2; setLapNumber reads it to keep DRS off on a wet
    /// track.
    /// </summary>
    public bool trackIsWet = false;

    /// <summary>
    /// Stored by setTotalLaps and used by setLapNumber as the upper bound for currentLap.
    /// </summary>
    private int totalLaps = 0;
    /// <summary>
    /// The clamped lap number; showWetness reads it to decide whether DRS may come back on.
    /// </summary>
    private int currentLap = 0;

    public   Race        race;
    public   int         raceStartTime;
    public   Weather     weather;

    /// <summary>
    /// Seconds since the last up/down car switch; Update adds deltaTime every frame and resets it
    /// to 0 on a switch.
    /// </summary>
    private float        timePassed = 0f;

    // The object with the landscape child classes in it
    public Transform guiLandscape;
    /// <summary>
    /// Reuses the first child of the pool when one exists, otherwise loads a prefab chosen by
    /// device; PreInit then reparents the result, which takes it out of the pool's children.
    /// </summary>
    public GameObject getPoolObject()
    {
        GameObject obj = null;
        // A missing pool transform and an empty pool both fall through to instantiation.
        if (guiLandscape != null && guiLandscape.childCount > 0)
        {
            // Re-use the pooled UI
            obj = guiLandscape.GetChild(0).gameObject;
        }
        else
        {
            // Instantiate the thing!
            if (GameDirector.gameDirector.device == GameDirector.DEVICE.MOBILE)
            {
                // Resources.Load returns a plain Object, so the instantiated copy is cast to
                // GameObject.
                obj = (GameObject)Instantiate(Resources.Load("MOBILE_RESOURCES/Portrait_MOBILE"));
            }
            else
            {
                obj = (GameObject)Instantiate(Resources.Load("LANDSCAPE"));
            }
        }
        return obj;
    }


    /// <summary>
    /// Update reads m_car_to_follow from this to find the car the camera is currently on.
    /// </summary>
    public FollowCar following;

    // Control Panel Elements
    public Transform    track_image;
    public TrackObject  track_object;
    public Track        t;

    public CarPanel     car_information;
    public GameObject   car_information_arrow;

    /// <summary>
    /// PreInit finds objects by paths beginning with "Viewer/", so this rename must have run before
    /// PreInit.
    /// </summary>
    void Awake() {
        name = "Viewer";
    }

    private bool hasPreInit = false;
    /// <summary>
    /// The order matters: the pool must be resolved before getPoolObject, and the GUI must be
    /// parented here and renamed "GUI" before the "Viewer/GUI/..." lookup further down can succeed.
    /// </summary>
    public void PreInit() {
        GameDirector.gameDirector.viewerManager = this;
        // The pool is looked up only when no transform was assigned in the inspector.
        if (guiLandscape == null)
        {
            switch (GameDirector.gameDirector.device)
            {
                case GameDirector.DEVICE.MOBILE:
                    guiLandscape = GameObject.Find("OBJECT_POOL").transform.Find("GUI/MOBILE");
                    break;
                default:
                    guiLandscape = GameObject.Find("OBJECT_POOL").transform.Find("GUI/LANDSCAPE");
                    break;
            }
        }

	    this.uiGameObject = this.getPoolObject();
        // Parenting under this object makes the GUI reachable by the "Viewer/GUI" path used below.
        this.uiGameObject.transform.SetParent(this.transform);


        RenderActive.Show(this.uiGameObject);
		this.uiContainer = this.uiGameObject.GetComponent<UI_Container>();
		this.uiContainer.viewerManager=this.gameObject.GetComponent<ViewerManager>();
        // Only the mobile layout's lap displays get a back-reference to this manager.
        if (GameDirector.gameDirector != null && GameDirector.gameDirector.isMobile)
        {
            this.uiContainer.lapDisplay1.viewerManager = this.gameObject.GetComponent<ViewerManager>();
            this.uiContainer.lapDisplay2.viewerManager = this.gameObject.GetComponent<ViewerManager>();
        }
	    // The name "GUI" is what the m_positions path below relies on.
	    this.uiGameObject.name="GUI";
        // Looked up as a named child of the GUI so showReconnect can show it later.
        this.reconnect_panel = this.uiGameObject.transform.Find("RECONNECT_PANEL").gameObject;

        // These two must be set before hideInfoBox runs at the end of PreInit.
        this.car_information = this.uiContainer.car_information;
        this.car_information_arrow = this.uiContainer.car_information_arrow;

        // Each PreInit starts with a fresh race and weather model; the weather setters below write
        // into this instance.
        this.race = new Race();
        this.weather = new Weather();

	    //get objects
	    this.m_track = GameObject.Find("Viewer/Track");
        this.m_car_objects = GameObject.Find("Viewer/Track/CARS");
        this.m_positions = GameObject.Find("Viewer/GUI/LAPTIME_CONTAINER/LAPTIMES/LAPTIME_CONTENT").GetComponent<Positions>();

        // 0 means the first local driver's panels are the ones shown.
        driver_shown=0;//First Driver shown

        splash = GameObject.Find("Splash");
	    // The splash's LoadSceneObjects component is also what reconnect uses to restart.
	    this.m_loadingObjects = this.splash.GetComponent<LoadSceneObjects>();

        this.uiContainer.header.GetComponent<HeaderButtonController>().viewerManager = this.GetComponent<ViewerManager>();
        this.uiContainer.showView();

        // Both chat dictionaries exist only after this point, so chat methods called before
        // PreInit would find them null.
        this.m_chatManagers = new Dictionary<int, string>();
        this.m_chatManagerTeamID = new Dictionary<int, int>();
		// Id -1 gets a name but no team id, so its chat lines keep the default grey colour.
		this.m_chatManagers.Add(-1,"Server announcement");
	
	    this.uiContainer.showView();

        // init must run before m_track is read into t a few lines below.
        this.track_object = m_track.GetComponent<TrackObject>();
        this.track_object.init();

        FollowCar follow = this.transform.Find("Camera").gameObject.GetComponent<FollowCar>();

        this.track_image = m_track.transform.Find("TRACK_IMAGE");
        this.t = track_object.m_track;

        hideInfoBox();

        // Set only after the references above are wired, so Update never acts on a half-built GUI.
        hasPreInit = true;

        // On mobile the timing list's parent is switched on; Update repeats this every frame.
        if (GameDirector.gameDirector.isMobile)
        {
            this.m_positions.gameObject.transform.parent.gameObject.SetActive(true);
        }
	}

	/// <summary>
	/// Hides the splash shown by OnDisable or present at load.
	/// </summary>
	public void hideSplash() {
		RenderActive.HideUpdate(splash);
	}

    // Setup the backdrop and camera effects
    public void setFx() {
        // A solid clear colour makes getTrackColor's value the backdrop seen behind the track.
        this.mainCamera.clearFlags = CameraClearFlags.SolidColor;
        this.mainCamera.backgroundColor = this.getTrackColor();

        // If this is a high quality link, setup the extra effects here
        if (GameDirector.gameDirector.quality == 4) {
            mainCamera.GetComponent<VignetteAndChromaticAberration>().enabled = true;
            mainCamera.GetComponent<ColorWashEffect>().enabled = true;
        }
    }

    // Get the colour of the back drop
    private Color32 getTrackColor() {
        Color32 color = new Color32();

        // Based on the track fetch the colors and set the color here
        switch (GameDirector.gameDirector.trackID) {
                
            case 1:
                color = new Color32(99, 110, 59, 255);
                break;
            case 2:
                color = new Color32(99, 110, 57, 255);
                break;
            case 3:
                color = new Color32(99, 110, 57, 255);
                break;
            case 4:
                color = new Color32(181, 160, 134, 255);
                break;
            case 5:
                color = new Color32(99, 110, 58, 255);
                break;
            case 6:
                color = new Color32(100, 110, 58, 255);
                break;        
            case 7:
                color = new Color32(99, 110, 57, 255);
                break;
            case 8:
                color = new Color32(93, 110, 59, 255);
                break;
            case 9:
                color = new Color32(100, 110, 58, 255);
                break;
            case 13:
                color = new Color32(102, 112, 59, 255);
                break;
            case 10:
                color = new Color32(99, 109, 57, 255);
                break;
            case 11:
                color = new Color32(93, 105, 53, 255);
                break;
            case 12:
                color = new Color32(93, 105, 53, 255);
                break;
	         
            case 14:
                color = new Color32(5, 5, 8, 255);
                break;
            case 15:
                color = new Color32(100, 110, 58, 255);
                break;
            case 16:
             color = new Color32(102, 112, 59, 255);
            break;
            case 17:
                color = new Color32(181, 160, 133, 255);
                break;
        }
        return color;
    }


    /// <summary>
    /// Does nothing until PreInit has finished. Keyboard handling runs only on non-handheld
    /// devices, while the mobile timing-panel line at the end runs on every mobile frame.
    /// </summary>
    void Update() {
        if (!hasPreInit)
            return;

        // update time passed
        timePassed += Time.deltaTime;

        keyDelay = 0.2f;

        if (!GameDirector.gameDirector.isHandheld) {
            // make sure this key has been pressed at least x seconds ago
            if (timePassed >= keyDelay || !Input.GetKey(lastKey)) {
                // Cancel panels
                if (Input.GetKeyUp("escape"))
                {
                    // Escape clears the followMe flag on the followed car and closes the car
                    // information box.
                    if (following.m_car_to_follow != null)
                    {
                        following.m_car_to_follow.GetComponent<CarInterface>().followMe = false;
                    }

                    this.hideInfoBox();
                }
            }


            // make sure this key has been pressed at least x seconds ago
            if (timePassed >= keyDelay || !Input.GetKey(lastKey)) {
                // Shortcuts are skipped on the chat screen so typed letters and arrows don't
                // trigger them.
                if (this.uiContainer.m_screenShown != UI_Container.SCREENSHOWN.CHAT ) {
                    // Switch between cars with up and down arrows
                    if (Input.GetKey("up")) {
                        timePassed = 0f;
                        lastKey = "up";

                        int driverToFollow = -1;
                        if (following.m_car_to_follow!=null) {
                            driverToFollow = following.m_car_to_follow.GetComponent<CarInterface>().driverId;
                        }

                        if (driverToFollow==-1) {
                            driverToFollow = this.m_positions.getLeader();
                        }else{
                            driverToFollow = this.m_positions.getDriverAhead(driverToFollow, false);
                        }

                        // Car objects must be named "DRIVERCAR" followed by the driver id, the
                        // same rule followDriverNumber uses.
                        m_car_objects.transform.Find("DRIVERCAR"+driverToFollow).gameObject.GetComponent<CarInterface>().followMeFunction();
                    }


                    // Mirrors the up branch: with no followed car it takes the last-placed driver,
                    // otherwise the driver behind.
                    if (Input.GetKey("down")) {
                        timePassed = 0f;
                        lastKey = "down";

                        int driverToFollow = -1;
                        if (following.m_car_to_follow!=null) {
                            driverToFollow = following.m_car_to_follow.GetComponent<CarInterface>().driverId;
                        }

                        if (driverToFollow==-1) {
                            driverToFollow = this.m_positions.getLast(false);
                        }else{
                            driverToFollow = this.m_positions.getDriverBehind(driverToFollow, false);
                        }

                        m_car_objects.transform.Find("DRIVERCAR"+driverToFollow).gameObject.GetComponent<CarInterface>().followMeFunction();
                    }

                    // Left and right follow local driver 1 or 2, but only when that panel has a
                    // driver.
                    if (Input.GetKeyUp("left")) {
                        if (this.uiContainer.driver1.isSet()) {
                            this.uiContainer.driver1.setFollow();
                        }
                    }

                    if (Input.GetKeyUp("right")) {
                        if (this.uiContainer.driver2.isSet()) {
                            this.uiContainer.driver2.setFollow();
                        }
                    }
                    // Driver 1 controls
                    if(Input.GetKeyUp("a"))
                    {
                        this.changePushLevel(false, false);
                    }
                    else if (Input.GetKeyUp("d"))
                    {
                        this.changePushLevel(false, true);
                    }

                    // Driver 2 controls
                    if (Input.GetKeyUp("j"))
                    {
                        this.changePushLevel(true, false);
                    }
                    else if (Input.GetKeyUp("l"))
                    {
                        this.changePushLevel(true, true);
                    }

                    // Boost buttons for each driver
                    if (Input.GetKeyDown("s") == true)
                    {
                        foreach (var t in this.uiContainer.driver1.boostAmount)
                        {
                            var button = t.transform.parent.gameObject.GetComponent<Button>();
                            button.image.sprite = button.spriteState.pressedSprite;

                        }
                        this.m_Network.sendMessage(Network.message.KERS_ACTIVATE, Helper.CurrentTimeMillisKERS() / 1000f, this.uiContainer.driver1.id, true);
                    }
                    if (Input.GetKeyDown("k") == true)
                    {
                        foreach (var t in this.uiContainer.driver2.boostAmount)
                        {
                            var button = t.transform.parent.gameObject.GetComponent<Button>();
                            button.image.sprite = button.spriteState.pressedSprite;
                        }
                        this.m_Network.sendMessage(Network.message.KERS_ACTIVATE, Helper.CurrentTimeMillisKERS() / 1000f, this.uiContainer.driver2.id, true);
                    }

                    // KERS activation
                    if (Input.GetKeyUp("s") == true)
                    {
                        foreach (var t in this.uiContainer.driver1.boostAmount)
                        {
                            var button = t.transform.parent.gameObject.GetComponent<Button>();
                            button.image.sprite = button.spriteState.highlightedSprite;
                        }
                        this.m_Network.sendMessage(Network.message.KERS_ACTIVATE, Helper.CurrentTimeMillisKERS() / 1000f, this.uiContainer.driver1.id, false);
                    }
                    if (Input.GetKeyUp("k") == true)
                    {
                        foreach (var t in this.uiContainer.driver2.boostAmount)
                        {
                            var button = t.transform.parent.gameObject.GetComponent<Button>();
                            button.image.sprite = button.spriteState.highlightedSprite;
                        }
                        this.m_Network.sendMessage(Network.message.KERS_ACTIVATE, Helper.CurrentTimeMillisKERS() / 1000f, this.uiContainer.driver2.id, false);
                    }
                    // Enter or Return opens chat only from the viewer screen.
                    if (this.uiContainer.m_screenShown == UI_Container.SCREENSHOWN.VIEWER) {
                        if (Input.GetKeyUp("enter") || Input.GetKeyUp("return")) {
                            this.uiContainer.showChat();
                        }
                    }

                    if (Input.GetKeyUp("h")) {
                        this.uiContainer.toggleChatHistory();
                    }
                }
            }

            // The function keys sit outside both the delay gate and the chat-screen check, so they
            // switch screens from anywhere.
            if (Input.GetKeyUp("f1")) {
                this.uiContainer.showView();
            }
            if (Input.GetKeyUp("f2")) {
                this.uiContainer.showChat();
            }
            if (Input.GetKeyUp("f3")) {
                this.uiContainer.showStrategy();
            }
            if (Input.GetKeyUp("f4")) {
                this.uiContainer.showSettings();
            }
            if (Input.GetKeyUp("f5")) {
                this.uiContainer.showTimingLeaderboard();
            }
            if (Input.GetKeyUp("f6")) {
                this.uiContainer.showTimingSectors();
            }
            if (Input.GetKeyUp("f7")) {
                this.uiContainer.showTimingTyres();
            }
        }

        //Override mobile timing panel chaos after reconnection
        if (GameDirector.gameDirector.isMobile) {
            this.m_positions.gameObject.transform.parent.gameObject.SetActive(true);
        }
    }
   
    /// <summary>
    /// Only on handheld devices with driver 1 set; it redraws each strategy panel at its current
    /// stint, driver 2 first when present.
    /// </summary>
    public void UpdateStrategyView() {
        if (GameDirector.gameDirector.isHandheld && this.uiContainer.driver1.isSet()) {
            if (this.uiContainer.driver2.isSet()) {
                this.uiContainer.strat2.seeStintId(this.uiContainer.strat2.see_stint_id, false);
            }
            this.uiContainer.strat1.seeStintId(this.uiContainer.strat1.see_stint_id, false);
            Debug.Log("UpdatedPos1");
        }
    }

    /// <summary>
    /// Reads the push level from the chosen driver's first push slider, moves it by one and clamps
    /// it to 0..5. It then sends level/5 to the server and writes the level into every slider of
    /// that driver. Example: 3 raised gives 4 and sends 0.8; 5 raised stays 5 and sends 1.0; 0
    /// lowered stays 0 and sends 0.
    /// </summary>
    public void changePushLevel(bool isdriver2, bool increase)
    {


        int driverID = this.uiContainer.driver1.id;
        float pushLevel = this.uiContainer.driver1.pushPanel[0].value;
        
        // When driver 2 is asked for but not set, driver 1's id and value are used instead.
        if (this.uiContainer.driver2.isSet() && isdriver2)
        {
                pushLevel = this.uiContainer.driver2.pushPanel[0].value;
                driverID = this.uiContainer.driver2.id; 
        }

        if (increase)
        {
            pushLevel =pushLevel + 1;
        }
        else if (!increase)
        {
            pushLevel = pushLevel - 1;
        }
        if (pushLevel > 5)
        {
            pushLevel = 5f;
        }
        else if (pushLevel < 0)
        {
            pushLevel = 0f;
        }

        // The network value is scaled to the 0..1 range.
        this.m_Network.sendMessage(Network.message.DRIVER_PUSH, driverID, pushLevel/5);


        // updatePush is called before the sliders receive the new level. If neither driver is set,
        // the message is still sent but no panel changes.
        if (this.uiContainer.driver2.isSet() && isdriver2)
        {
            this.uiContainer.driver2.updatePush();
            foreach (var t in this.uiContainer.driver2.pushPanel)
            {
                t.value = pushLevel;
            }
        }
        else if (this.uiContainer.driver1.isSet())
        {
            this.uiContainer.driver1.updatePush();
            foreach (var t in this.uiContainer.driver1.pushPanel)
            {
                t.value = pushLevel;
            }
        }

    }

    /// <summary>
    /// Transform converts to bool, so the car is followed only when a child with that name exists.
    /// </summary>
    public void followDriverNumber(int driverNo) {
        if(m_car_objects.transform.Find("DRIVERCAR"+driverNo)) {
            m_car_objects.transform.Find("DRIVERCAR"+driverNo).gameObject.GetComponent<CarInterface>().followMeFunction();
        }
    }

    /// <summary>
    /// Only 1 and 2 are handled, each only when that panel has a driver; any other number does
    /// nothing.
    /// </summary>
    public void followLocalDriver(int localDriverNo) {
        if (localDriverNo==1 && this.uiContainer.driver1.isSet()) {
            this.uiContainer.driver1.setFollow();
        }
        if (localDriverNo==2 && this.uiContainer.driver2.isSet()) {
            this.uiContainer.driver2.setFollow();
        }
    }

    /// <summary>
    /// This method and the three below map local driver 1 to strat1 and 2 to strat2, passing true
    /// to show and false to hide; any other number is ignored.
    /// </summary>
    public void show_tyre_info(int localDriverNo) {
        if (localDriverNo==1) {
            this.uiContainer.strat1.show_tyre_info(true);
        }
        if (localDriverNo==2) {
            this.uiContainer.strat2.show_tyre_info(true);
        }
    }
    public void hide_tyre_info(int localDriverNo) {
        if (localDriverNo==1) {
            this.uiContainer.strat1.show_tyre_info(false);
        }
        if (localDriverNo==2) {
            this.uiContainer.strat2.show_tyre_info(false);
        }
    }
    public void show_lap_info(int localDriverNo) {
        if (localDriverNo==1) {
            this.uiContainer.strat1.show_lap_info(true);
        }
        if (localDriverNo==2) {
            this.uiContainer.strat2.show_lap_info(true);
        }
    }
    public void hide_lap_info(int localDriverNo) {
        if (localDriverNo==1) {
            this.uiContainer.strat1.show_lap_info(false);
        }
        if (localDriverNo==2) {
            this.uiContainer.strat2.show_lap_info(false);
        }
    }

    /// <summary>
    /// Forwards any number of parameters unchanged to the network component.
    /// </summary>
    public void sendNetworkMessage(Network.message msgId, params object[] param_list) {
        this.m_Network.sendMessage(msgId, param_list);
    }

    /// <summary>
    /// Disabling the viewer shows the splash again.
    /// </summary>
    void OnDisable() {
        RenderActive.Show(splash);
    }

    /// <summary>
    /// Takes the NetworkMono on this same object and initialises it.
    /// </summary>
    void connectServer() {
        m_Network = gameObject.GetComponent<NetworkMono>();
        m_Network.init();
    }

    public void showWebView() {     
    }

    /// <summary>
    /// Flips driver_shown 0↔1 (any value other than 1 becomes 1). It then activates only the panel
    /// at that index in each of three arrays. The loop runs over view_drivers, so the two strategy
    /// arrays must be at least as long.
    /// </summary>
    public void swapDrivers()
    {
        driver_shown = driver_shown == 1 ? 0 : 1;

        //Update View
        for (int i = 0; i < uiContainer.view_drivers.Length; i++)
        {
            uiContainer.view_drivers[i].SetActive(driver_shown == i ? true : false);
            uiContainer.strategy_drivers[i].SetActive(driver_shown == i ? true : false);
            uiContainer.strategy_strat[i].SetActive(driver_shown == i ? true : false);
        }
    }

    /// <summary>
    /// Highlights header buttons 0–3 for the viewer, chat, strategy and settings screens; any other
    /// screen leaves the buttons as they are.
    /// </summary>
    public void changeTabButtons()
    {
        HeaderButtonController c = uiContainer.header.GetComponent<HeaderButtonController>();
        switch (uiContainer.m_screenShown)
        {
            case UI_Container.SCREENSHOWN.VIEWER:
                c.resetButtons(c.buttons[0]);
                break;
            case UI_Container.SCREENSHOWN.CHAT:
                c.resetButtons(c.buttons[1]);
                break;
            case UI_Container.SCREENSHOWN.STRATEGY:
                c.resetButtons(c.buttons[2]);
                break;
            case UI_Container.SCREENSHOWN.SETTINGS:
                c.resetButtons(c.buttons[3]);
                break;
        }
    }

    /// <summary>
    /// The two checks are independent, so a driver id matching both panels updates both.
    /// </summary>
    public void updateLocalDriverPush(int driverId)
    {
        if (this.uiContainer.driver1.id == driverId)
        {
            this.uiContainer.driver1.updatePush();
        }
        if (this.uiContainer.driver2.id == driverId)
        {
            this.uiContainer.driver2.updatePush();
        }
    }

    public void enableStrat() {
        this.uiContainer.enableStrat();
    }

    /// <summary>
    /// The first call fills driver 1; every later call overwrites driver 2. Example: ids 7, 9, 11
    /// leave driver 1 = 7 and driver 2 = 11.
    /// </summary>
    public void setLocalDriverID(int driverId) {
        if (!this.uiContainer.driver1.isIdSet()) {
            this.uiContainer.driver1.id = driverId;
        }
        else {
            this.uiContainer.driver2.id = driverId;
        }
    }

    /// <summary>
    /// Coroutine that enables the strategy UI before filling driver 1's panels, then yields once.
    /// </summary>
    public IEnumerator setDriver1UI(Car car) {
        this.enableStrat();
        this.uiContainer.driver1.setCar(car.getId());
        // The driver and strategy panels take the car id, while the time panel takes the id of the
        // car's driver.
        this.uiContainer.setLocalDriverTimePanel(car.getDriver().getId());
        this.uiContainer.strat1.setCar(car.getId());
        yield return null;
    }

    public void refreshDrivers() {
    }

    /// <summary>
    /// Shows each set driver's strategy panel and refreshes its driver images.
    /// </summary>
    public void loadDriverImagesIn() {
        if (this.uiContainer.driver1.isSet()) {
            RenderActive.ShowUpdate(this.uiContainer.strategy_drivers[0]);
            this.uiContainer.driver1.updateDriverImagePanel();
        }
        if (this.uiContainer.driver2.isSet()) {
            RenderActive.ShowUpdate(this.uiContainer.strategy_drivers[1]);
            this.uiContainer.driver2.updateDriverImagePanel();
        }
    }

    /// <summary>
    /// The screen size is captured before the one-frame yield, and the layout choice after it uses
    /// those captured values. Example: 1080×1920 gives 0.5625 &lt; 1, so with Portrait orientation
    /// it calls setDriver2(false); a wider screen or other orientation gives true.
    /// </summary>
    public IEnumerator setDriver2UI(Car car) {

        this.uiContainer.driver2.setCar(car.getId());
        this.uiContainer.setLocalDriverTimePanel(car.getDriver().getId());
        this.uiContainer.strat2.setCar(car.getId());

        float w = Screen.width; 
        float h = Screen.height;     

        yield return null;

        if ((w / h) < 1 && Screen.orientation == ScreenOrientation.Portrait) {
            this.uiContainer.driver2.setDriver2(false);
        } else {
        	//Spectate fix
            this.uiContainer.driver2.setDriver2(true);
        }

    }

    /// <summary>
    /// The else-if gives driver 1 priority when both panels hold the same id.
    /// </summary>
    public void updateStrategy(int driverId, bool manual_change, int stintNumber)
    {
        if (this.uiContainer.driver1.id == driverId)
        {
            this.uiContainer.strat1.updateStrategy(stintNumber,manual_change);
        }
        else if (this.uiContainer.driver2.id == driverId)
        {
            this.uiContainer.strat2.updateStrategy(stintNumber, manual_change);
        }
    }

    /// <summary>
    /// Must be called before setLapNumber, because laps are clamped to this value; while it is
    /// still 0, setLapNumber(5) stores 0.
    /// </summary>
    public void setTotalLaps(int totalLaps)
    {
       this.totalLaps = totalLaps;
       this.uiContainer.setTotalLaps(this.totalLaps);
    }

    /// <summary>
    /// Clamps the lap to totalLaps before display, e.g. lap 60 of 58 shows 58. DRS is set active
    /// only from lap 3 on a dry track, and inactive otherwise.
    /// </summary>
    public void setLapNumber(int currentLap)
    {
        this.currentLap = currentLap;

        if(this.currentLap > this.totalLaps)
        {
            this.currentLap = this.totalLaps;
        }

        this.uiContainer.setCurrentLap(this.currentLap,this.totalLaps);
        if(currentLap > 2 && !trackIsWet)
            this.uiContainer.header.GetComponent<HeaderButtonController>().setDRSActive(true);
        else
            this.uiContainer.header.GetComponent<HeaderButtonController>().setDRSActive(false);
    }

    public void setRaceStartTime(int time)
    {
        this.raceStartTime = time;
    }

    #region Weather set

    // Overlay settings for each type of weather
    public WeatherOverlaySettings Overcast;
    public WeatherOverlaySettings LightRain;
    public WeatherOverlaySettings MedRain;
    public WeatherOverlaySettings HeavyRain;

    // Setup the overlay for that type of weather
    protected void setWeatherOverlay(WeatherOverlaySettings overlaySettings)
    {
        ColorWashEffect colorWashEffect = mainCamera.GetComponent<ColorWashEffect>();
        colorWashEffect.Saturation = overlaySettings.Saturation;
        colorWashEffect.ColorWash = overlaySettings.OverlayColor;
    }

    /// <summary>
    /// All three rain objects are switched off and the colour wash on first, so each case only
    /// turns on what it needs. Clear turns the wash off, and any type not listed keeps the wash on
    /// with its previous settings and no rain.
    /// </summary>
    public void setCurrentWeatherSummary(float temperatureC, float windDirection, float windSpeedKph, string weatherIcon, int cloudType, float cloudDensity, WeatherType weatherType)
    {
        LightRainFX.SetActive(false);
        MedRainFX.SetActive(false);
        HeavyRainFX.SetActive(false);

        ColorWashEffect colorWashEffect = mainCamera.GetComponent<ColorWashEffect>();
        colorWashEffect.enabled = true;
        
        switch (weatherType)
        {
            case WeatherType.Clear:
                colorWashEffect.enabled = false;
                break;
            case WeatherType.Overcast:
                this.setWeatherOverlay(Overcast);
                break;
            case WeatherType.LightRain:
                LightRainFX.SetActive(true);
                this.setWeatherOverlay(LightRain);
                break;
            case WeatherType.Rainy:
                MedRainFX.SetActive(true);
                this.setWeatherOverlay(MedRain);
                break;
            case WeatherType.HeavyRain:
                HeavyRainFX.SetActive(true);
                this.setWeatherOverlay(HeavyRain);
                break;

        }

        // The summary is stored first because the UI call below reads trackWetness back from the
        // weather model, not from these arguments.
        this.weather.setCurrentWeatherSummary(temperatureC, windDirection, windSpeedKph, weatherIcon, cloudType, cloudDensity);

        this.uiContainer.setCurrentWeather(temperatureC,this.weather.getCurrentWeatherSummary().trackWetness, weatherIcon);
    }



    /// <summary>
    /// Wetness above 0.2 marks the track wet, turns DRS off and puts every active car into wet
    /// mode. Example: 0.25 is wet, but exactly 0.2 counts as dry. The dry branch turns DRS back on
    /// only after lap 2 and otherwise leaves it as it is.
    /// </summary>
    public void showWetness(float trackWetness) {
        CarInterface[] carInterface = this.m_car_objects.GetComponentsInChildren<CarInterface>();

        if (trackWetness > 0.2f) {
            this.uiContainer.header.GetComponent<HeaderButtonController>().setDRSActive(false);
            this.trackIsWet = true;
            foreach (CarInterface c in carInterface) {
                c.wetWeather(true,trackWetness);
            }
        }
        else {
            this.trackIsWet = false;
            if(currentLap > 2)
                this.uiContainer.header.GetComponent<HeaderButtonController>().setDRSActive(true);
            foreach (CarInterface c in carInterface) {
                c.wetWeather(false, trackWetness);
            }
        }
    }

    /// <summary>
    /// Stores the forecast, then refreshes the weather display with the forecast probability in the
    /// second argument.
    /// </summary>
    public void setForecastWeatherSummary(float temperatureC, float windDirection, float windSpeedKph, string weatherIcon, int cloudType, float cloudDensity)
    {
        this.weather.setForecastWeatherSummary(temperatureC, windDirection, windSpeedKph, weatherIcon, cloudType, cloudDensity);
        this.uiContainer.setCurrentWeather(temperatureC,this.weather.getForecastProbability(), weatherIcon);
    }
    

    /// <summary>
    /// Stores the value, updates the UI, then applies the car effects and DRS rules in showWetness,
    /// in that order.
    /// </summary>
    public void setTrackWetness(float wetness)
    {
        this.weather.setTrackWetness(wetness);
        this.uiContainer.setTrackWetness(wetness);
        this.showWetness(wetness);
    }
    #endregion

    #region ViewerUpdate
    //CommentaryPanel
    public void addCommentary(string comment, int priority, int seconds)
    {
        this.uiContainer.addCommentary(comment, priority, seconds);
    }

    /// <summary>
    /// These timing setters forward their values unchanged to the UI, in the units given: ms as
    /// long, best and sector times as double.
    /// </summary>
    public void setTime(int driverId, long ms) {
        this.uiContainer.setTime(driverId,ms);
    }

    public void setGapTime(int driverId, long ms) {
        this.uiContainer.setGapTime(driverId,ms);
    }

    public void setLeadTime(int driverId, long ms, int lappedCount) {
        this.uiContainer.setLeadTime(driverId,ms,lappedCount);
    }

    public void setBestLap(double bestLap)
    {
        this.uiContainer.setBestLap(bestLap);
    }

    public void setBestS1(double bestS1)
    {
        this.uiContainer.setBestS1(bestS1);
    }

    public void setBestS2(double bestS2)
    {
        this.uiContainer.setBestS2(bestS2);
    }
    public void setBestS3(double bestS3)
    {
        this.uiContainer.setBestS3(bestS3);
    }

    public void setSectorTime(int driverId, int sector, double ms)
    {
        this.uiContainer.setSectorTime(driverId, sector, ms);
    }

    public void setPersonalBestLap(int driverId, double bestLap)
    {
        this.uiContainer.setPersonalBestLap(driverId, bestLap);
    }

    public void setPersonalBestS1(int driverId, double bestS1)
    {
        this.uiContainer.setPersonalBestS1(driverId, bestS1);
    }

    public void setPersonalBestS2(int driverId, double bestS2)
    {
        this.uiContainer.setPersonalBestS2(driverId, bestS2);
    }

    public void setPersonalBestS3(int driverId, double bestS3)
    {
        this.uiContainer.setPersonalBestS3(driverId, bestS3);

    }

    public void setNumPits(int driverId, int pit_count){
        this.uiContainer.setNumPits(driverId,pit_count);

    }

    public void addDriverTime(int driverId, int lapNum, int sector, double time)
    {
        this.uiContainer.addDriverTime(driverId, lapNum, sector, time);
    }

    /// <summary>
    /// Stints go to strat1 or strat2 by matching the driver id, with driver 1 checked first; the
    /// third argument is false for strat1 and true for strat2.
    /// </summary>
    public void addStintToStrategyInterface(int driverId, int stintNumber, Strategy.Stint stint)
    {
        if (this.uiContainer.driver1.id == driverId)
        {
            this.uiContainer.strat1.addStint(stintNumber, stint, false);
        }
        else if (this.uiContainer.driver2.id == driverId)
        {
            this.uiContainer.strat2.addStint(stintNumber, stint,true);
        }
    }

    /// <summary>
    /// Looks up the laptime row by driver id; the car is used only as a null check, and nothing
    /// happens when either the row or the car is null.
    /// </summary>
    public void setCurrentStint(int driverId, int stintNumber, Car car) {
    	TimeRow row = this.uiContainer.laptime_board.rows[driverId];
    	if (row != null && car!=null) {
			row.setCurrentStint(stintNumber);
		}
    }
    public void removeTyres(int driverId, Car car) {
    	TimeRow row = this.uiContainer.laptime_board.rows[driverId];
    	if (row != null && car!=null) {
			row.removeTyres();
    	}
    }
    public void addTyreToHistory(int driverId, Strategy.Stint stint, Car car) {
    	TimeRow row = this.uiContainer.laptime_board.rows[driverId];
    	if (row != null && car!=null) {
    		row.addTyre(stint);
		}
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive cars, so only active cars
    /// change their label; the next two methods work the same way.
    /// </summary>
    public void displayCarNumber() {
        CarInterface[] carInterface = this.m_car_objects.GetComponentsInChildren<CarInterface>();

	    foreach (CarInterface c in carInterface) {
		    c.displayCarNumber();
	    }
    }

    public void displayCarPosition() {
        CarInterface[] carInterface = this.m_car_objects.GetComponentsInChildren<CarInterface>();

	    foreach (CarInterface c in carInterface) {
		    c.displayCarPosition();
	    }
    }

    public void displayCarDriverInitials() {
        CarInterface[] carInterface = this.m_car_objects.GetComponentsInChildren<CarInterface>();

	    foreach (CarInterface c in carInterface) {
		    c.displayCarDriverInitials();
	    }
    }




    /// <summary>
    /// gPos is not passed to the panel itself; it is applied through setPositionTimePanel, which
    /// also moves the objective line.
    /// </summary>
    public void addDriverTimePanel(int driverId, string driverName, string teamName, int gPos, int carNumber, Color32 teamColor)
    {
        this.uiContainer.addDriverTimePanel(driverId, driverName, teamName, carNumber, teamColor);
        this.setPositionTimePanel(driverId,gPos);
    }

    public void retireDriverTimePanel(int driverId)
    {
        this.uiContainer.retireDriverTimePanel(driverId);

    }

	/// <summary>
	/// The target finishing place read in SpectateFixes; 0 means no objective line is placed.
	/// </summary>
	private int objectivePlace = 0;
	private GameObject objectiveLine;
    /// <summary>
    /// After the rows update, and not on mobile, the objective line is reparented under row
    /// objectivePlace-1, since child indices start at 0. Example: place 3 puts it 15.3 units below
    /// the third row, so it follows the rows as they reorder.
    /// </summary>
    public void setPositionTimePanel(int driverId,int position)
    {
        this.uiContainer.setPositionTimePanel(driverId,position);
        if (!GameDirector.gameDirector.isMobile) {
        	if(objectivePlace>0){
        		objectiveLine.transform.SetParent(uiContainer.laptime_container.GetComponent<Laptimes>().laptime_content.transform.GetChild(objectivePlace-1).transform);
        		objectiveLine.transform.localPosition = new Vector3( 0.0f ,-15.3f, 0.0f);
        	}
        }
    }

    public void setLapDriverTimeRow(int driverId,int lap)
    {
        this.uiContainer.setLapDriverTimeRow(driverId, lap);
    }
    public void setPositionTimePanelPositions(int driverId,int position)
    {
        this.uiContainer.setPositionTimePanelPositions(driverId,position);
    }

    public void setTyreCompound(int driverID, int tyreCompound, int stint_number)
    {
        this.uiContainer.setTyreCompound(driverID, tyreCompound, stint_number);
    }

    public void updatePing(long ms)
    {
        this.uiContainer.updatePing(ms);
    }

    /// <summary>
    /// Local positions start at 1000, so an unset driver never meets an objective. car1win, car2win
    /// and car3win mean that some local car finished 1st, 2nd or 3rd, not which local driver did.
    /// </summary>
    public void showRaceFinish() {
        bool car1win = false;
        bool car2win = false;
        bool car3win = false;

        int currentDriverId;
        int local1ppos = 1000;
        int local2ppos = 1000;

        bool car1out = false;
        bool car2out = false;

        if (uiContainer.driver1.isSet()) {
            currentDriverId = uiContainer.driver1.id;
            local1ppos = m_positions.getPositionOfDriver(currentDriverId);

            if (local1ppos==1) { car1win = true; }
            if (local1ppos==2) { car2win = true; }
            if (local1ppos==3) { car3win = true; }

            // A local car counts as out only when its driving mode is CAR_RETIRED.
            car1out = (this.m_track.GetComponent<TrackObject>().m_track.getCar(uiContainer.driver1.carId).getDrivingMode() == Car.DrivingMode.CAR_RETIRED);
        }

        if (uiContainer.driver2.isSet()) {
            currentDriverId = uiContainer.driver2.id;
            local2ppos = m_positions.getPositionOfDriver(currentDriverId);

            if (local2ppos==1) { car1win = true; }
            if (local2ppos==2) { car2win = true; }
            if (local2ppos==3) { car3win = true; }

            car2out = (this.m_track.GetComponent<TrackObject>().m_track.getCar(uiContainer.driver2.carId).getDrivingMode() == Car.DrivingMode.CAR_RETIRED);
        }

        if (uiContainer.driver1.isSet() || uiContainer.driver2.isSet()) {
            // The team, and with it the objective, is always read from driver 1's car.
            Team curTeam = this.m_track.GetComponent<TrackObject>().m_track.getCar(uiContainer.driver1.carId).getTeam();
            int objective = curTeam.getObjectivePlace();
            string finalResult = "0";
            string title = "Race finished";
            bool showObjectiveComplete = false;
            string objectiveStatement = "Finish ";
            int objectiveAmount = 0;

            int position = -1;//local player position

            // Example texts: 1 gives "Finish 1st", 21 gives "Finish 21st or better", 2 gives
            // "Finish 2nd or better", 11 gives "Finish 11th or better" and 0 gives "Finish the
            // race".
            if (objective == 1 || objective == 21 || objective == 31)
            {
                objectiveStatement = objectiveStatement + objective.ToString() + (objective == 1 ? "st" : "st or better");
            }
            else if (objective == 2 || objective == 22 || objective == 32)
            {
                objectiveStatement = objectiveStatement + objective.ToString() + "nd or better";
            }
            else if (objective == 3 || objective == 23 || objective == 33)
            {
                objectiveStatement = objectiveStatement + objective.ToString() + "rd or better";
            }
            else if (objective == 0)
            {
                objectiveStatement += "the race";
            }
            else
            {
                objectiveStatement = objectiveStatement + objective.ToString() + "th or better";
            }

            // The best local place sets position and title. Example: driver 1 third and driver 2
            // first set car1win and car3win, giving "1_3" and "1st and 3rd!". With no podium,
            // position stays -1 and the result stays "0".
            if (car1win) {
                position = 1;
                if (car2win) {
                    finalResult = "1_2";
                    title = "1st and 2nd!";
                }
                else if (car3win) {
                    finalResult = "1_3";
                    title = "1st and 3rd!";
                }
                else {
                    finalResult = "1";
                    title = "Victory!";
                }

               
            }
            else if (car2win) {
                position = 2;
                if (car3win) {
                    finalResult = "2_3";
                    title = "2nd and 3rd!";
                } else {
                    finalResult = "2";
                    title = "Congratulations!";
                }   
            }
            else if (car3win) {
                position = 3;
                finalResult = "3";
                title = "Congratulations!";
            }
            // The objective is met when either local driver's place is at or above the objective
            // number. Example: objective 6 and places 8 and 5 gives 5 <= 6, so it is complete.
            if( local1ppos <= objective || local2ppos <= objective) {
                showObjectiveComplete = true;
                objectiveAmount = curTeam.getObjectiveAmount();
            }
            // Objective 0 is also met when neither local car is retired; an unset driver counts as
            // not retired.
            if(objective == 0 && car1out == false && car2out == false ) {
                //If objective is the Race
                showObjectiveComplete = true;
                objectiveAmount = curTeam.getObjectiveAmount();
            }

            this.uiContainer.showRaceFinish(finalResult, title, position, showObjectiveComplete, objectiveStatement, objectiveAmount);
        }

    }
    #endregion

    public void applySettings(int volume, bool soundBool, int carDisplay, int carIcon, bool timingScreen, int GUIScale, int scrollSensitivity)
    {
        this.uiContainer.applySettings(volume, soundBool, carDisplay, carIcon, timingScreen, GUIScale, scrollSensitivity);
    }

    public void alignTimePanel()
    {
        this.uiContainer.alignTimePanel();
    }

    /// <summary>
    /// Trim is used only to reject blank input; the untrimmed text is sent, tagged with the local
    /// manager's id.
    /// </summary>
    public void sendChat(string chat)
    {
        if (!string.IsNullOrEmpty(chat.Trim()))
        {
            m_Network.sendMessage(Network.message.CHAT, this.m_track.GetComponent<TrackObject>().m_LocalManager.getId(), chat);
        }
    }

    /// <summary>
    /// An unknown id gives an empty name and the default light grey. The dictionaries keep the
    /// entry, so later messages from that id still get a name and colour.
    /// </summary>
    public void removeChatManager(int mgrId)
    {
        string managerName = string.Empty;
        // t is re-read from the track object before the team lookup.
        this.t = this.track_object.m_track;
        Color32 teamColor = new Color32(242, 242, 242, 255);
        if (this.m_chatManagers.ContainsKey(mgrId))
        {
            managerName = this.m_chatManagers[mgrId];
            if (m_chatManagerTeamID.ContainsKey(mgrId))
            {
                Team tm = t.getTeam(m_chatManagerTeamID[mgrId]);
                if (tm != null)
                {
                    Color32 c = tm.getColor32();
                    teamColor = c;
                }
            }
        }
        this.uiContainer.managerLeftMessage(teamColor, managerName);
    }

    /// <summary>
    /// The indexer adds or overwrites, so a repeat join with the same id replaces the name and team
    /// without an exception. The colour stays grey when the team is not found.
    /// </summary>
    public void addChatManager(int mgrId, int teamID, string managerName)
    {
        this.t = this.track_object.m_track;
        this.m_chatManagers[mgrId] = managerName;
        this.m_chatManagerTeamID[mgrId] = teamID;
        Color32 teamColor = new Color32(242, 242, 242, 255);
        if (this.m_chatManagers.ContainsKey(mgrId) && this.m_chatManagerTeamID.ContainsKey(mgrId))
        {
            Team tm = this.t.getTeam(this.m_chatManagerTeamID[mgrId]);
            if (tm != null)
            {
                Color32 c = tm.getColor32();
                teamColor = c;
            }
        }
        this.uiContainer.managerJoinMessage(teamColor, managerName);
    }

    /// <summary>
    /// Hides both the car information panel and its arrow.
    /// </summary>
    public void hideInfoBox()
    {
        RenderActive.Hide(this.car_information.gameObject);
        RenderActive.Hide(this.car_information_arrow.gameObject);
    }

    public Car _car_class;
    public GameObject car_canvas;

    /// <summary>
    /// Remembers the car and its canvas, and loads the car into the panel. On handheld devices the
    /// panel stays hidden while the strategy screen is shown.
    /// </summary>
    public void changeInfoBox(Car car_class, GameObject carcanvas)
    {
        this._car_class = car_class;
        this.car_canvas = carcanvas;

        this.car_information.changeCarClass(car_class);

        // On mobile do not show if they are already viewing strategy
        if (GameDirector.gameDirector.isHandheld)
        {
            if (this.uiContainer.m_screenShown != UI_Container.SCREENSHOWN.STRATEGY)
            {
                RenderActive.Show(this.car_information_arrow.gameObject);
                RenderActive.Show(this.car_information.gameObject);
            }
        }
        else
        {
            RenderActive.Show(this.car_information_arrow.gameObject);
            RenderActive.Show(this.car_information.gameObject);
        }
    }

    /// <summary>
    /// Name and colour come from the chat dictionaries. An unknown id gives an empty name in grey,
    /// and id -1 gives "Server announcement" in grey since it has no team id. When chat is not the
    /// current screen, the chat alert is shown.
    /// </summary>
    public void addChatMessage(int mgrId, string chatMessage)
    {
        this.t = this.track_object.m_track;

        string managerName = string.Empty;
        Color32 teamColor = new Color32(242, 242, 242, 255);
        if (this.m_chatManagers.ContainsKey(mgrId))
        {
            managerName = this.m_chatManagers[mgrId];
            if (this.m_chatManagerTeamID.ContainsKey(mgrId) && this.t.getTeam(this.m_chatManagerTeamID[mgrId]) != null)
            {
                Team tm = this.t.getTeam(this.m_chatManagerTeamID[mgrId]);
                if (tm != null)
                {
                    Color32 c = tm.getColor32();
                    teamColor = c;
                }
            }
        }
        this.uiContainer.addChatMessage(teamColor, managerName, chatMessage);

        if (this.uiContainer.m_screenShown != UI_Container.SCREENSHOWN.CHAT)
        {
            RenderActive.Show(uiContainer.chat_alert);
        }
    }

	/// <summary>
	/// The sensitivity goes to the TrackInput on the track image.
	/// </summary>
	public void setScrollSensitivity(float sensitivity) {
		this.track_image.GetComponent<TrackInput>().sensitivity = sensitivity;
    }

    public void showReconnect() {
        RenderActive.Show(this.reconnect_panel);
    }

    /// <summary>
    /// Restarts through the splash's LoadSceneObjects rather than reconnecting here.
    /// </summary>
    public void reconnect() {
        LoadSceneObjects l = this.splash.GetComponent<LoadSceneObjects>();
        l.restartApp();
    }

    public void quitApplication(){
        Application.Quit();
    }

    /// <summary>
    /// Mobile only: follows the other local driver and flips the panels, and only when that driver
    /// is set.
    /// </summary>
    public void SwapButton() {
        if (GameDirector.gameDirector.isMobile) {
            if (driver_shown == 0) {
                if (uiContainer.driver2.isSet()) {
                    uiContainer.driver2.setFollow();
                    this.swapDrivers();
                }
            }
            else {
                if (uiContainer.driver1.isSet()) {
                    uiContainer.driver1.setFollow();
                    this.swapDrivers();
                }
            }
        }
    }

    private bool setObjective = false;
    /// <summary>
    /// On mobile with fewer than two local drivers, the swap panels are hidden and the spectator
    /// timing panel is shown. On tablets the objective line is found and hidden first, so it exists
    /// before the placement check below.
    /// </summary>
    public void SpectateFixes() {
        if (GameDirector.gameDirector.isMobile) {
            if(!uiContainer.driver1.isSet() || !uiContainer.driver2.isSet()){
                for (int i = 0; i < uiContainer.swap_panel.Length; i++)
                {
                    uiContainer.swap_panel[i].SetActive(false);
                }
                uiContainer.spectatorModeTimingPanel.SetActive(true);
            }
        }
        if(GameDirector.gameDirector.device==GameDirector.DEVICE.TABLET){
			objectiveLine = uiContainer.laptime_container.transform.Find("ObjectiveLine").gameObject;
			RenderActive.Hide(objectiveLine);
        }
        
        if (!uiContainer.driver1.isSet() && !uiContainer.driver2.isSet()) {
            // A leader id of 0 is treated as no leader, so the camera is left alone.
            if (m_positions.getLeader()!=0) {
                m_car_objects.transform.Find("DRIVERCAR"+m_positions.getLeader()).gameObject.GetComponent<CarInterface>().followMeFunction();
            }
            // With no local drivers the strategy button is disabled, with a white disabled tint at
            // 30% alpha and dark label text.
            var strategy_button = uiContainer.strat_button.GetComponent<Button>();
            ColorBlock cb = strategy_button.colors;
            cb.disabledColor = new Color(1f, 1f, 1f, 0.3f);
            strategy_button.colors = cb;
            strategy_button.GetComponentInChildren<Text>().color = new Color32(17, 17, 17, 255);

            strategy_button.interactable=false;



        }
        else if (uiContainer.driver1.isSet()) {
            // Only driver 1's team sets objectivePlace, which setPositionTimePanel then uses to
            // keep the line under the target row.
            Team curTeam = this.m_track.GetComponent<TrackObject>().m_track.getCar(uiContainer.driver1.carId).getTeam();
            objectivePlace = curTeam.getObjectivePlace();

            // The line is shown and placed only when it was found and the place is positive;
            // otherwise, on tablets, it is looked up again and kept hidden.
            if(objectiveLine && objectivePlace>0){
                RenderActive.ShowUpdate(objectiveLine);
                objectiveLine.transform.SetParent(uiContainer.laptime_container.GetComponent<Laptimes>().laptime_content.transform.GetChild(objectivePlace-1).transform);
                objectiveLine.transform.localPosition = new Vector3( 0.0f ,-15.3f, 0.0f);
            }
            else{
                if(GameDirector.gameDirector.device==GameDirector.DEVICE.TABLET){
                    objectiveLine = uiContainer.laptime_container.transform.Find("ObjectiveLine").gameObject;
                    RenderActive.Hide(objectiveLine);
                }
            }
        }
    }
}
