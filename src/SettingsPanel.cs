/*
 * Holds the viewer's settings panel: sound, car display, car icon, timing table, graphics quality
 * and GUI scale. Each choice is shown as text on its button's "VALUE" child and applied to the
 * audio, viewer, GUI container or GameDirector. Each selector method either advances its value on
 * a click or, with updateOverride true, only redisplays and applies the value it already holds.
 * applySettings loads stored values into both the selector values and the *Set fields, applies
 * them, then calls saveSettings. saveSettings sends a SAVE_SETTING message, with an index from 0
 * to 7, for each field whose current value differs from its *Set copy. GUIContainer must be
 * assigned in the scene before Awake, because viewer is read from it there and on every OnEnable.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour kept as a single static instance, with button listeners wired in Awake.
/// </summary>
public class SettingsPanel : MonoBehaviour {

    /// <summary>
    /// Set by the first instance to run Awake; later instances destroy their own GameObject.
    /// </summary>
    public static SettingsPanel settings;
    public ViewerManager viewer;
    public UI_Container GUIContainer = null;

    public GameObject keysContainer;
    public GameObject settingsContainer;

    public Text pingValue;

    public Button helpHotkeys;


    /// <summary>
    /// Last value saved or sent for each setting. saveSettings compares these against the live
    /// values, so a setting is sent only when the two differ.
    /// </summary>
    public int soundSelectorSet;
    public int carDisplaySet;
    public int soundVolumeSet;
    public int carIconSet;
    public int timingDisplaySet;
    public int guiScaleSet;
    public int sensitivitySet;


    //GUI Scale controls
    private int GUIScale = 100;
    /// <summary>
    /// Shows the unscaled GUIScale as a percentage, even on handheld tablets where the applied
    /// scale is 1.7 times larger.
    /// </summary>
    public Text guiScaleText;


    public Button soundSelector;
    public SOUNDSELECTORENUM soundSelectorValue = SOUNDSELECTORENUM.ON;

    public Button carDisplaySelector;
    public CARDISPLAYSELECTORENUM carDisplaySelectorValue;

    public Button carIconSelector;
    public CARICONSELECTORENUM carIconSelectorValue;

    public Button timingDisplaySelector;
    public TIMINGDISPLAYSELECTORENUM timingDisplaySelectorValue = TIMINGDISPLAYSELECTORENUM.ON;

    public Button GUIscaleDisplaySelector;

    public Button qualityDisplaySelector;
    public QUALITYSELECTORENUM qualitySelectorValue = QUALITYSELECTORENUM.BEST;

    /// <summary>
    /// Starts at GOOD, and updatePing sets it back to GOOD.
    /// </summary>
    public PINGENUM pingEnum = SettingsPanel.PINGENUM.GOOD;
    /// <summary>
    /// Last quality sent; starts at 4, which matches QUALITYSELECTORENUM.BEST.
    /// </summary>
    private int qualitySet = 4;
    public Button saveButton;

    /// <summary>
    /// The numeric values of these enums matter: ints from applySettings and GameDirector are cast
    /// straight to them, and they are cast back to int when sent.
    /// </summary>
    public enum SOUNDSELECTORENUM {
        OFF = 0,
        ON = 1
    }

    public enum TIMINGDISPLAYSELECTORENUM {
        OFF = 0,
        ON = 1
    }

    public enum CARDISPLAYSELECTORENUM {
        DEFAULT = 0,
        ICONS_ONLY = 1,
        CARS_ONLY = 2,
        PROFILE_ONLY = 3
    }

    public enum CARICONSELECTORENUM
    {
        CAR_NUMBER = 0,
        CAR_POSITION = 1,
        CAR_DRIVER_INITIALS = 2
    }

    /// <summary>
    /// STRONG through OFFLINE; this class only ever assigns GOOD.
    /// </summary>
    public enum PINGENUM {
        STRONG = 0,
        GOOD = 1,
        POOR = 2,
        OFFLINE = 3
    }

    /// <summary>
    /// Values 0 to 4 line up with GameDirector.gameDirector.quality, which QualitySelect writes and
    /// OnEnable reads back.
    /// </summary>
    public enum QUALITYSELECTORENUM {
        BASIC = 0,
        LOW = 1,
        REGULAR = 2,
        BETTER = 3,
        BEST = 4
    }

    /// <summary>
    /// The listeners and the viewer lookup below run after the singleton check, including on an
    /// instance that has just called Destroy on its GameObject.
    /// </summary>
    void Awake()
    {
        //Check if instance already exists
        if (settings == null)  //If a instance hasn't been created and set
        {
            settings = this;  //Set this instance
        }
        else if (settings != this)  //If a instance has alread been created
        {
            Destroy(gameObject);  //Destroy this
        }
        // Each listener calls its selector with the default updateOverride false, so a click
        // advances the value to the next option.
        helpHotkeys.onClick.AddListener(() =>
        {
            swapContainers();
        });

        soundSelector.onClick.AddListener(() =>
        {
            SoundSelect();
        });

        carDisplaySelector.onClick.AddListener(() =>
        {
           CarDisplaySelect();
        });
        carIconSelector.onClick.AddListener(() =>
        {
            CarIconSelect();
        });

        timingDisplaySelector.onClick.AddListener(() =>
        {
            TimingDisplaySelect();
        });

        qualityDisplaySelector.onClick.AddListener(() =>
        {
            QualitySelect();
        });

        viewer = GUIContainer.viewerManager;
    }

    

    // Use this for initialization
    void OnEnable() {
        // Re-read on every enable, so the panel picks up a viewer or quality level that changed
        // while it was hidden.
        viewer = GUIContainer.viewerManager;
        qualitySelectorValue = (QUALITYSELECTORENUM)GameDirector.gameDirector.quality;
        // With true, the label and GameDirector quality are refreshed without moving to the next
        // level.
        QualitySelect(true);
    }

    /// <summary>
    /// Loads stored settings. The *Set fields are filled from the arguments first, so saveSettings
    /// only sends values that the apply step changed. For example, with quality 0 and carDisplay 2,
    /// carDisplaySet becomes 2 but CarDisplaySelect forces ICONS_ONLY (1), so saveSettings sends
    /// index 2 with value 1.
    /// </summary>
    public void applySettings(int volume, bool soundBool, int carDisplay, int carIcon, bool timingScreen, int GUIScale, int sensitivity)
    {
        if (viewer == null)
        {
            viewer = GUIContainer.viewerManager;
        }
        qualitySelectorValue = (QUALITYSELECTORENUM)GameDirector.gameDirector.quality;
        // Quality is applied before CarDisplaySelect, because that method reads GameDirector
        // quality to restrict the display choices.
        QualitySelect(true);
        soundSelectorSet = (soundBool) ? 1 : 0;  soundVolumeSet = volume; sensitivitySet = sensitivity;
        // Sensitivity is pushed to the UI container here, because saveSettings reads it back from
        // there rather than from sensitivitySet.
        viewer.uiContainer.currentSensitivity = sensitivitySet;
        carDisplaySet = carDisplay; carIconSet = carIcon; timingDisplaySet = (timingScreen) ? 1 : 0; guiScaleSet = GUIScale; qualitySet = GameDirector.gameDirector.quality;

        soundSelectorValue = (soundBool)? SOUNDSELECTORENUM.ON : SOUNDSELECTORENUM.OFF;
        SoundSelect(true);
        carDisplaySelectorValue = (CARDISPLAYSELECTORENUM)carDisplay;
        CarDisplaySelect(true);
        carIconSelectorValue = (CARICONSELECTORENUM)carIcon;
        CarIconSelect(true);
        timingDisplaySelectorValue = (timingScreen) ? TIMINGDISPLAYSELECTORENUM.ON : TIMINGDISPLAYSELECTORENUM.OFF;
        TimingDisplaySelect(true);
        // setGUIScale clamps to 50–200. A stored 300 leaves guiScaleSet at 300 and GUIScale at
        // 200, so 200 is sent.
        setGUIScale(GUIScale);

        AudioControl audio = this.GUIContainer.GetComponent<AudioControl>();
        // The volume is pushed to AudioControl, and saveSettings then compares audio.currentVolume
        // against soundVolumeSet.
        audio.setVolume(volume);
        saveSettings();
    }

    /// <summary>
    /// Index per setting: 0 sound, 1 volume, 2 car display, 3 car icon, 4 sensitivity, 5 timing
    /// table, 6 GUI scale, 7 quality. After each send the *Set copy is updated, so calling this
    /// again with nothing changed sends nothing. viewer must be non-null.
    /// </summary>
    public void saveSettings()
    {
        AudioControl audio = GUIContainer.GetComponent<AudioControl>();
        if (soundSelectorSet != (int)soundSelectorValue)
        {
            viewer.sendNetworkMessage(Network.message.SAVE_SETTING, 0, (int)soundSelectorValue);
            soundSelectorSet = (int)soundSelectorValue;

        }

        // Volume is read live from AudioControl, since no volume field is kept in this class.
        if (soundVolumeSet != audio.currentVolume)
        {
            viewer.sendNetworkMessage(Network.message.SAVE_SETTING, 1, audio.currentVolume);
            soundVolumeSet = audio.currentVolume;
        }
        if (carDisplaySet != (int)carDisplaySelectorValue)
        {
            viewer.sendNetworkMessage(Network.message.SAVE_SETTING, 2, (int)carDisplaySelectorValue);
            carDisplaySet = (int)carDisplaySelectorValue;
        }

        if (carIconSet != (int)carIconSelectorValue)
        {
            viewer.sendNetworkMessage(Network.message.SAVE_SETTING, 3, (int)carIconSelectorValue);
            carIconSet = (int)carIconSelectorValue;
        }
        if (sensitivitySet != (int)viewer.uiContainer.currentSensitivity)
        {
            viewer.sendNetworkMessage(Network.message.SAVE_SETTING, 4, (int)viewer.uiContainer.currentSensitivity);
            sensitivitySet = (int)viewer.uiContainer.currentSensitivity;
        }
        if (timingDisplaySet != (int)timingDisplaySelectorValue)
        {
            viewer.sendNetworkMessage(Network.message.SAVE_SETTING, 5, (int)timingDisplaySelectorValue);
            timingDisplaySet = (int)timingDisplaySelectorValue;
        }
        if (guiScaleSet != GUIScale)
        {
            viewer.sendNetworkMessage(Network.message.SAVE_SETTING, 6, GUIScale);
            guiScaleSet = GUIScale;
        }
        // The comparison uses GameDirector quality, which QualitySelect keeps equal to the
        // selector value for values 0–4.
        if (qualitySet != GameDirector.gameDirector.quality)
        {
            viewer.sendNetworkMessage(Network.message.SAVE_SETTING, 7, (int)qualitySelectorValue);
            qualitySet = (int)qualitySelectorValue;
        }

    }

    /// <summary>
    /// Waits one frame and then ends without doing anything else.
    /// </summary>
    IEnumerator reloadQuality() {

        yield return 0;
    }


    /// <summary>
    /// With updateOverride false, a click flips the value. With true, the current value is only
    /// shown and applied, which is what loading and OnEnable need.
    /// </summary>
    void SoundSelect(bool updateOverride = false)
    {
        AudioControl audio = this.GUIContainer.GetComponent<AudioControl>();

        if (updateOverride == false)
        {
            switch (soundSelectorValue)
            {
                case SOUNDSELECTORENUM.ON:
                    soundSelectorValue = SOUNDSELECTORENUM.OFF;
                    break;
                case SOUNDSELECTORENUM.OFF:
                    soundSelectorValue = SOUNDSELECTORENUM.ON;
                    break;


            }
        }

        // ON unmutes and OFF mutes through AudioControl. The label comes from the translation key
        // and is written to the child named "VALUE".
        switch (soundSelectorValue)
        {
            case SOUNDSELECTORENUM.ON:
                soundSelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("SETTINGS_ON");
                audio.muteAudio(false);
                break;

            case SOUNDSELECTORENUM.OFF:
                soundSelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("SETTINGS_OFF");
                audio.muteAudio(true);
                break;
        }
    }

    /// <summary>
    /// A click steps the value BASIC → LOW → REGULAR → BETTER → BEST and wraps to BASIC. Any value
    /// outside 0–4 also goes to BASIC on a click.
    /// </summary>
    void QualitySelect(bool updateOverride = false)
    {

        if (updateOverride == false)
        {
            switch (qualitySelectorValue)
            {
                case QUALITYSELECTORENUM.BASIC:
                    qualitySelectorValue = QUALITYSELECTORENUM.LOW;
                    break;
                case QUALITYSELECTORENUM.LOW:
                    qualitySelectorValue = QUALITYSELECTORENUM.REGULAR;
                    break;
                case QUALITYSELECTORENUM.REGULAR:
                    qualitySelectorValue = QUALITYSELECTORENUM.BETTER;
                    break;
                case QUALITYSELECTORENUM.BETTER:
                    qualitySelectorValue = QUALITYSELECTORENUM.BEST;
                    break;
                case QUALITYSELECTORENUM.BEST:
                default:
                    qualitySelectorValue = QUALITYSELECTORENUM.BASIC;
                    break;
            }
        }

        // Writes the matching level into GameDirector.gameDirector.quality. A value outside 0–4
        // falls to default, so the label shows very high and quality becomes 4.
        switch (qualitySelectorValue)
        {
            case QUALITYSELECTORENUM.BASIC:
                qualityDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("QUALITY_VERY_LOW");
                GameDirector.gameDirector.quality = 0;
                break;
            case QUALITYSELECTORENUM.LOW:
                qualityDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("QUALITY_LOW");
                GameDirector.gameDirector.quality = 1;
                break;
            case QUALITYSELECTORENUM.REGULAR:
                qualityDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("QUALITY_MEDIUM");
                GameDirector.gameDirector.quality = 2;
                break;
            case QUALITYSELECTORENUM.BETTER:
                qualityDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("QUALITY_HIGH");
                GameDirector.gameDirector.quality = 3;
                break;
            case QUALITYSELECTORENUM.BEST:
            default:
                qualityDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("QUALITY_VERY_HIGH");
                GameDirector.gameDirector.quality = 4;
                break;
        }
    }

    /// <summary>
    /// A click steps the value DEFAULT → ICONS_ONLY → CARS_ONLY → PROFILE_ONLY and wraps to
    /// DEFAULT. The result is then restricted by the current quality level. Only the label is set
    /// here.
    /// </summary>
    void CarDisplaySelect(bool updateOverride = false)
    {

        if (updateOverride == false)
        {
            switch (carDisplaySelectorValue)
            {
                case CARDISPLAYSELECTORENUM.DEFAULT:
                    carDisplaySelectorValue = CARDISPLAYSELECTORENUM.ICONS_ONLY;
                    break;
                case CARDISPLAYSELECTORENUM.ICONS_ONLY:
                    carDisplaySelectorValue = CARDISPLAYSELECTORENUM.CARS_ONLY;
                    break;
                case CARDISPLAYSELECTORENUM.CARS_ONLY:
                    carDisplaySelectorValue = CARDISPLAYSELECTORENUM.PROFILE_ONLY;
                    break;
                case CARDISPLAYSELECTORENUM.PROFILE_ONLY:
                    carDisplaySelectorValue = CARDISPLAYSELECTORENUM.DEFAULT;
                    break;

            }
        }

        if (GameDirector.gameDirector.quality == 0)
        {
            //in this case always  just display icons, CARS_ONLY or PROFILE_ONLY
            carDisplaySelectorValue = CARDISPLAYSELECTORENUM.ICONS_ONLY;
        }

        // At quality 1 the profile view is skipped. A click from CARS_ONLY lands on PROFILE_ONLY
        // and is turned into DEFAULT.
        if (GameDirector.gameDirector.quality == 1 && carDisplaySelectorValue == CARDISPLAYSELECTORENUM.PROFILE_ONLY)
        {
            carDisplaySelectorValue = CARDISPLAYSELECTORENUM.DEFAULT;
        }
        
        // A value outside 0–3 matches no case and leaves the label unchanged.
        switch (carDisplaySelectorValue)
        {
            case CARDISPLAYSELECTORENUM.DEFAULT:
                carDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("CAR_DISPLAY_ICON_CAR");
                break;
            case CARDISPLAYSELECTORENUM.ICONS_ONLY:
                carDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("CAR_DISPLAY_ICON");
                break;
            case CARDISPLAYSELECTORENUM.CARS_ONLY:
                carDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("CAR_DISPLAY_CAR");
                break;
            case CARDISPLAYSELECTORENUM.PROFILE_ONLY:
                carDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("CAR_DISPLAY_PROFILE");
                break;

        }
    }

    /// <summary>
    /// A click steps the value number → position → driver initials and wraps to number. The
    /// matching viewer display method is then called, so viewer must be set before this runs.
    /// </summary>
    void CarIconSelect(bool updateOverride = false)
    {
        if (updateOverride == false)
        {
            switch (carIconSelectorValue)
            {
                case CARICONSELECTORENUM.CAR_NUMBER:
                    carIconSelectorValue = CARICONSELECTORENUM.CAR_POSITION;
                    break;
                case CARICONSELECTORENUM.CAR_POSITION:
                    carIconSelectorValue = CARICONSELECTORENUM.CAR_DRIVER_INITIALS;
                    break;
                case CARICONSELECTORENUM.CAR_DRIVER_INITIALS:
                    carIconSelectorValue = CARICONSELECTORENUM.CAR_NUMBER;
                    break;
            }
        }

        switch (carIconSelectorValue)
        {
            case CARICONSELECTORENUM.CAR_NUMBER:
                carIconSelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("CAR_ICON_CAR_NUMBER");
                viewer.displayCarNumber();
                break;
            case CARICONSELECTORENUM.CAR_POSITION:
                carIconSelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("CAR_ICON_CAR_POSITION");
                viewer.displayCarPosition();
                break;
            case CARICONSELECTORENUM.CAR_DRIVER_INITIALS:
                carIconSelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("CAR_ICON_DRIVER");
                viewer.displayCarDriverInitials();
                break;
        }
    }

    void TimingDisplaySelect(bool updateOverride = false)
    {
        if (updateOverride == false)
        {
            switch (timingDisplaySelectorValue)
            {
                case TIMINGDISPLAYSELECTORENUM.ON:
                    timingDisplaySelectorValue = TIMINGDISPLAYSELECTORENUM.OFF;
                    break;
                case TIMINGDISPLAYSELECTORENUM.OFF:
                    timingDisplaySelectorValue = TIMINGDISPLAYSELECTORENUM.ON;
                    break;

            }
        }

        // ON shows the small timing table and OFF hides it, through GUIContainer.hideSmallTable.
        switch (timingDisplaySelectorValue)
        {
            case TIMINGDISPLAYSELECTORENUM.ON:
                timingDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("SETTINGS_ON");
                GUIContainer.hideSmallTable(false);
                break;

            case TIMINGDISPLAYSELECTORENUM.OFF:
                timingDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text = Translations._translate.getTranslation("SETTINGS_OFF");
                GUIContainer.hideSmallTable(true);
                break;
        }
    }

    public void updatePing(long ms)
    {
        pingEnum = PINGENUM.GOOD;
    }

    /// <summary>
    /// Clamps to 50–200, stores the result in GUIScale and shows it. On a handheld tablet the
    /// applied factor is multiplied by 1.7: for example 100 is shown as "100%" but GUIscale
    /// receives 1.7.
    /// </summary>
    public void setGUIScale(int scale)
    {
        if (scale < 50)
        {
            scale = 50;
        }
        else if (scale > 200)
        {
            scale = 200;
        }

        if (GameDirector.gameDirector.device == GameDirector.DEVICE.TABLET && GameDirector.gameDirector.isHandheld)
        {
            guiScaleText.text = scale.ToString() + "%";
            GUIScale = scale;
            scale = (int)(scale * 1.7);
            GUIContainer.GUIscale(scale / 100f);
        }
        else
        {
            GUIScale = scale;
            guiScaleText.text = GUIScale.ToString() + "%";
            GUIContainer.GUIscale(scale / 100f);
        }
    }

    /// <summary>
    /// Steps up by 10 and caps at 200; for example 195 becomes 200. It does not save, so
    /// saveSettings later sends index 6 if GUIScale differs from guiScaleSet.
    /// </summary>
    public void increaseGUIScale()
    {
        if (GUIScale <= 190)
        {
            GUIScale = GUIScale + 10;
        }
        else
        {
            GUIScale = 200;
        }
        guiScaleText.text = GUIScale.ToString() + "%";
        int scale = GUIScale;



        if (GameDirector.gameDirector.device == GameDirector.DEVICE.TABLET && GameDirector.gameDirector.isHandheld)
        {
            scale = (int)(GUIScale * 1.7);
        }

        GUIContainer.GUIscale(scale / 100f);


    }

    /// <summary>
    /// Steps down by 10 and floors at 50; for example 55 becomes 50. The same 1.7 factor is applied
    /// on handheld tablets.
    /// </summary>
    public void decreaseGUIScale()
    {
        if (GUIScale >= 60)
        {
            GUIScale = GUIScale - 10;
        }
        else
        {
            GUIScale = 50;
        }
        guiScaleText.text = GUIScale.ToString() + "%";
        int scale = GUIScale;
        if (GameDirector.gameDirector.device == GameDirector.DEVICE.TABLET && GameDirector.gameDirector.isHandheld)
        {
            scale = (int)(GUIScale * 1.7);
        }

        GUIContainer.GUIscale(scale / 100f);
    }

    /// <summary>
    /// Switches between the hotkey help and the settings list, using keysContainer's activeSelf to
    /// decide which one to show.
    /// </summary>
    private void swapContainers()
    {
        if (keysContainer.activeSelf)
        {
            RenderActive.Hide(keysContainer);
            RenderActive.Show(settingsContainer);
        }
        else
        {
            RenderActive.Show(keysContainer);
            RenderActive.Hide(settingsContainer);
        }
    }

    /// <summary>
    /// Always returns to the settings list with the hotkey help hidden, whichever was showing
    /// before.
    /// </summary>
    public void showContainer()
    {
        RenderActive.Hide(keysContainer);
        RenderActive.Show(settingsContainer);
    }
}
