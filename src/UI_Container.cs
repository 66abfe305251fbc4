/*
 * Runs the race viewer's on-screen interface from one MonoBehaviour. Awake resolves child widgets
 * by path, and the show methods switch between four tabbed screens: viewer, chat, strategy and
 * settings. The rest of the class forwards race data (laps, weather, lap and sector times,
 * positions, ping, chat) to the panels that display it. The current tab is held in m_screenShown;
 * each show method that runs to completion sets it and calls changeTabButtons, which highlights
 * the matching header button and resets the mobile camera. Chat lines are taken from a pool under
 * chatBasePool, and addChatMessage returns the oldest line to that pool once the list passes 50.
 * Scroll sensitivity is kept in currentSensitivity and divided down before it is handed to
 * viewerManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using RectTransformExtensions;

public class UI_Container : MonoBehaviour
{
    public GameObject commentary_panel;
    public GameObject[] view_drivers;
    public GameObject[] strategy_drivers;
    public GameObject[] strategy_strat;
    public GameObject[] swap_panel;
    public GameObject laptime_container;
    public Laptimes laptimes;
    public TimesPanel laptime_board;
    public Positions positions;
    public GameObject chat_panel;
    public GameObject temp_chat_panel;
    public GameObject strategy_panel;
    public GameObject settings_panel;
    public GameObject driver_point_view;
    public GameObject swap_point_view;
    public GameObject driver_point_strat;
    public GameObject swap_point_strat;
    public DriverInterface driver1;
    public DriverInterface driver2;
    public StrategyInterface strat1;
    public StrategyInterface strat2;
    public DriverPanelLapTimeDisplay lapDisplay1;
    public DriverPanelLapTimeDisplay lapDisplay2;

    public ViewerManager viewerManager;
    public GameObject victory;
    public GameObject header;

    public Text sensivityText;
    public MouseUI mouse;

    public bool chatHistoryShown;
    public GameObject chat_alert;
    public Transform chat_container;
    public GameObject lap_counter;
    public Transform strat_button;
    public Transform settings_button;
    public Transform settings_place_button;
    public GameObject temp;
    public Text ping;
    public GameObject icon;
    public GameObject water_value;
    public GameObject prob;
    public Transform chat_scroll;
    public GameObject commentary;
    public GameObject race_finished_back;
    public Image place_image;
    public Transform race_finished_text;
    public Transform objective_text;
    public Transform objective_icon;
    public Transform objective_yougot;

    public UnityEngine.UI.Button timing_leaderboard;
    public UnityEngine.UI.Button timing_sectors;
    public UnityEngine.UI.Button timing_tyres;

    public CarPanel car_information;
    public GameObject car_information_arrow;

    public GameObject tutorialPanel;
    public GameObject[] allTutorials;
    public GameObject skipTutorialPanel;

    public GameObject spectatorModeTimingPanel;

    /// <summary>
    /// The order of these values matches the header button indices 0 to 3 used in changeTabButtons
    /// and the cycle used by changeTab.
    /// </summary>
    public enum SCREENSHOWN 
    {
        VIEWER,
        CHAT,
        STRATEGY,
        SETTINGS,
    };
    /// <summary>
    /// The screen currently selected. changeTab reads it to pick the neighbouring screen, and
    /// changeTabButtons reads it to pick the header button.
    /// </summary>
    public SCREENSHOWN m_screenShown;

    /// <summary>
    /// User-facing scroll sensitivity. The increase and decrease buttons move it in steps of 5
    /// between 0 and 100; it is divided by 100 or 200 before reaching viewerManager.
    /// </summary>
    public float currentSensitivity = 25.0f;
    public float oldSensitivity = 25.0f;

    /// <summary>
    /// Parent of the idle chat line objects. getChatPoolObject takes from it, and addChatMessage
    /// puts the oldest line back into it.
    /// </summary>
    public Transform chatBasePool;

    /// <summary>
    /// Resets sensitivity to its default and caches widgets found by fixed hierarchy paths. header,
    /// chat_panel, commentary_panel and victory must already be assigned in the inspector. Any path
    /// that is not found makes Find return null, and the following .gameObject or GetComponent then
    /// throws a NullReferenceException.
    /// </summary>
    public void Awake()
    {
        currentSensitivity = 25.0f;
        sensivityText.text = "25";

        // The pool is looked up under the scene object OBJECT_POOL only when the inspector left it
        // empty.
        if (chatBasePool == null)
            chatBasePool = GameObject.Find("OBJECT_POOL").transform.Find("CHAT_BASES");
        
        chat_alert = transform.Find("HEADER_PANEL/CHAT_BUTTON/CHAT_ALERT").gameObject;
        chat_container = chat_panel.transform.Find("CHAT_CONTAINER");
        lap_counter = transform.FindChild("HEADER_PANEL/BG_LAP_COUNTER/LAP_COUNTER").gameObject;
        strat_button = header.transform.Find("STRATEGY_BUTTON");
        settings_button = header.transform.Find("SETTINGS_BUTTON");
        settings_place_button = header.transform.Find("SETTINGS_PLACE_BUTTON");
        temp = transform.FindChild("HEADER_PANEL/TEMP_VALUE").gameObject;
        icon = transform.FindChild("HEADER_PANEL/WEATHER_ICON").gameObject;
        water_value = transform.FindChild("HEADER_PANEL/WATER_VALUE").gameObject;
        prob = transform.FindChild("HEADER_PANEL/WATER_PANEL/WATER_FULL").gameObject;
        commentary = commentary_panel.transform.FindChild("COMMENTARY_VALUE").gameObject;
        chat_scroll = chat_panel.transform.Find("CHAT_CONTAINER/CHAT_SCROLL");
        race_finished_back = victory.transform.Find("CONTAINER/RACE_FINISHED_BACK").gameObject;
        place_image = victory.transform.Find("CONTAINER/PLACE").GetComponent<Image>();
        race_finished_text = race_finished_back.transform.Find("RACE_FINISHED_TEXT");
        objective_text = victory.transform.Find("CONTAINER/OBJECTIVE_TEXT");
        objective_icon = victory.transform.Find("CONTAINER/OBJECTIVE_ICON");
        objective_yougot = victory.transform.Find("CONTAINER/OBJECTIVE_YOU_GOT_AMOUNT_BACK/OBJECTIVE_YOU_GOT_AMOUNT");
}

    /// <summary>
    /// Runs after every Awake. It applies translations when a GAME_DIRECTOR with a Translations
    /// component exists, then shows the tutorial on the first launch only.
    /// </summary>
    void Start()
    {
        GameObject director = GameObject.Find("GAME_DIRECTOR");
        if (director != null)
        {
            Translations translate = director.GetComponent<Translations>();
            if (translate != null) translate.translateObjects();
        }
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install shows the tutorials.
        // The key is set to 1 straight away, so they are not shown automatically again.
        if (PlayerPrefs.GetInt("tutorialsShown") == 0)
        {
            ShowTutorials();
            PlayerPrefs.SetInt("tutorialsShown", 1);
        }
    }

    /// <summary>
    /// Advances the tutorial by one page. It finds the first active page, deactivates it, and
    /// activates the next page. From the last page it closes the tutorial and returns to the
    /// viewer. For example, with three pages and index 2 active, the panel closes. If no page is
    /// active, nothing changes.
    /// </summary>
    public void tutorialContinueBtnClicked()
    {
        int activePage = 0;
        for (int i = 0; i < allTutorials.Length; i++)
        {
            if (allTutorials[i].activeSelf == true)
            {
                activePage = i; 
                allTutorials[activePage].SetActive(false);
                if (activePage + 1 < allTutorials.Length)
                {
                    allTutorials[(activePage + 1)].SetActive(true);
                }
                else
                {
                    tutorialPanel.SetActive(false);
                    showView();
                }
                break;
            }
        }    
    }

    /// <summary>
    /// Only opens the confirmation panel. skipPanelTutorialYes or skipPanelTutorialNo decides the
    /// outcome.
    /// </summary>
    public void skipAllTutorials()
    {
        skipTutorialPanel.SetActive(true);
    }

    public void skipPanelTutorialYes()
    {
        skipTutorialPanel.SetActive(false);
        tutorialPanel.SetActive(false);
        showView();
    }

    public void skipPanelTutorialNo()
    {
        skipTutorialPanel.SetActive(false);
    }

    /// <summary>
    /// Restarts the tutorial at page 0 with every other page hidden. With an empty allTutorials
    /// array no page is shown, but the panel still opens. The screen state is set to VIEWER first
    /// so that changeTabButtons highlights the viewer button.
    /// </summary>
    public void ShowTutorials()
    {
        m_screenShown = SCREENSHOWN.VIEWER;
        for (int i = 0; i < allTutorials.Length; i++)
        {
            allTutorials[i].SetActive(false);
        }
        if (allTutorials.Length > 0) allTutorials[0].SetActive(true);
        if(settings_panel.activeSelf == true)
        {
            settings_panel.SetActive(false);
        }
        
        tutorialPanel.SetActive(true);
        changeTabButtons();
    }

    /// <summary>
    /// These four handlers only set the cursor state held by mouse.
    /// </summary>
    public void mouseDefault()
    {
        mouse.currentMouseState = MouseUI.MouseState.DEFAULT;
    }

    public void mousePointer()
    {
        mouse.currentMouseState = MouseUI.MouseState.POINTER;
    }

    public void mouseHandOpen()
    {
        mouse.currentMouseState = MouseUI.MouseState.HAND_OPEN;
    }

    public void mouseHandClosed()
    {
        mouse.currentMouseState = MouseUI.MouseState.HAND_CLOSED;
    }

    /// <summary>
    /// Cycles through the screens in the order VIEWER, CHAT, STRATEGY, SETTINGS, wrapping at both
    /// ends. go_right moves forward and false moves backward; for example, moving left from VIEWER
    /// opens SETTINGS.
    /// </summary>
    public void changeTab(bool go_right)
    {
        if (go_right)
        {
            switch (m_screenShown)
            {
                case SCREENSHOWN.VIEWER:
                    {
                        showChat();
                        break;
                    }
                case SCREENSHOWN.CHAT:
                    {
                        showStrategy();
                        break;
                    }
                case SCREENSHOWN.STRATEGY:
                    {
                        showSettings();
                        break;
                    }
                case SCREENSHOWN.SETTINGS:
                    {
                        showView();
                        break;
                    }
            }
        }
        else
        {
            switch (m_screenShown)
            {
                case SCREENSHOWN.VIEWER:
                    {
                        showSettings();
                        break;
                    }
                case SCREENSHOWN.CHAT:
                    {
                        showView();
                        break;
                    }
                case SCREENSHOWN.STRATEGY:
                    {
                        showChat();
                        break;
                    }
                case SCREENSHOWN.SETTINGS:
                    {
                        showStrategy();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Switches to the viewer screen and sets scroll sensitivity to currentSensitivity divided by
    /// 100, so the default 25 becomes 0.25.
    /// </summary>
    public void showView()
    {
        m_screenShown = SCREENSHOWN.VIEWER;
        viewerManager.setScrollSensitivity(currentSensitivity / 100.0f);
        if (!GameDirector.gameDirector.isMobile)
        {
            commentary_panel.ShowUpdate();
            // The loop runs once per view_drivers entry and indexes strategy_drivers with the same
            // counter. strategy_drivers must therefore have at least as many entries as
            // view_drivers.
            for (int i = 0; i < view_drivers.Length; i++)
            {
                driver1.show();
                driver2.show();
                strategy_drivers[i].HideUpdate();
                laptime_container.ShowUpdate();
            }
        }
        commentary_panel.ShowUpdate();
        chat_panel.HideUpdate();
        strategy_panel.HideUpdate();
        settings_panel.HideUpdate();
        changeTabButtons();
    }

    /// <summary>
    /// Brings shared UI state in line with m_screenShown. It must run after m_screenShown has been
    /// updated, because it picks the highlighted header button from it. Chat history is also marked
    /// hidden here on every tab change.
    /// </summary>
    public void changeTabButtons()
    {
        // On mobile the camera is reset to the full screen at zoom 500, undoing the half-screen
        // layout that showStrategy applies. The car information widgets reappear only while a car
        // is being followed.
        if (GameDirector.gameDirector.isMobile)
        {
            viewerManager.mainCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
            viewerManager.following.targetZoomLevel = 500;

            if (viewerManager.following.m_car_to_follow != null)
            {
                viewerManager.uiContainer.car_information.gameObject.Show();
                viewerManager.uiContainer.car_information_arrow.Show();
            }
        }

        GameObject lineObject = null;
        // On tablets the objective line is hidden when no local driver is set, or when the
        // driver's team objective place is 0. Otherwise it is left as it is. hideSmallTable
        // repeats the same check.
        if (GameDirector.gameDirector.device == GameDirector.DEVICE.TABLET)
        {
            if (!driver1.isSet())
            {
                lineObject = laptime_container.transform.Find("ObjectiveLine").gameObject;
                lineObject.Hide();
            }
            else
            {
                Team team = GameDirector.gameDirector.viewerManager.track_object.m_track.getCar(driver1.carId).getTeam();
                int placeTemp = team.getObjectivePlace();
                if (placeTemp == 0)
                {
                    lineObject = laptime_container.transform.Find("ObjectiveLine").gameObject;
                    lineObject.Hide();
                }
            }
        }
        chatHistoryShown = false;

        HeaderButtonController headerController = header.GetComponent<HeaderButtonController>();
        // The buttons array must hold at least four entries, indexed in enum order.
        switch (m_screenShown)
        {
            case SCREENSHOWN.VIEWER:
                headerController.resetButtons(headerController.buttons[0]);
                break;
            case SCREENSHOWN.CHAT:
                headerController.resetButtons(headerController.buttons[1]);
                break;
            case SCREENSHOWN.STRATEGY:
                headerController.resetButtons(headerController.buttons[2]);
                break;
            case SCREENSHOWN.SETTINGS:
                headerController.resetButtons(headerController.buttons[3]);
                break;
        }
    }

    /// <summary>
    /// Switches to the settings screen. The later HideUpdate on commentary_panel leaves the
    /// commentary hidden whatever the earlier non-mobile branch did.
    /// </summary>
    public void showSettings()
    {
        m_screenShown = SCREENSHOWN.SETTINGS;
        if (!GameDirector.gameDirector.isMobile)
        {
            commentary_panel.ShowUpdate();
            for (int i = 0; i < view_drivers.Length; i++)
            {
                view_drivers[i].HideUpdate();
                strategy_drivers[i].HideUpdate();
                laptime_container.HideUpdate();
            }
        }
        commentary_panel.HideUpdate();
        chat_panel.HideUpdate();
        strategy_panel.HideUpdate();
        settings_panel.ShowUpdate();
        settings_panel.GetComponent<SettingsPanel>().showContainer();
        changeTabButtons();
    }

    /// <summary>
    /// Works only on the viewer screen and flips the chat overlay between shown and hidden. The
    /// scroll view is first snapped to the bottom; a verticalNormalizedPosition of 0 is the bottom
    /// edge.
    /// </summary>
    public void toggleChatHistory()
    {
        if (m_screenShown != SCREENSHOWN.VIEWER)
        {
            return;
        }

        ScrollRect correctChat = chat_container.GetComponent<ScrollRect>();
        correctChat.verticalNormalizedPosition = 0.0f;

        if (chatHistoryShown)
        {
            chat_container.gameObject.HideUpdate();
        }
        else
        {
            chat_container.gameObject.ShowUpdate();
        }
        chatHistoryShown = !chatHistoryShown;
    }

    /// <summary>
    /// Switches to the chat screen and clears the unread alert. The scroll position is set to the
    /// bottom after the container is shown, so the newest messages are visible.
    /// </summary>
    public void showChat()
    {
        m_screenShown = SCREENSHOWN.CHAT;
        chat_alert.Hide();
        if (!GameDirector.gameDirector.isMobile)
        {
            commentary_panel.ShowUpdate();
            for (int i = 0; i < view_drivers.Length; i++)
            {
                driver1.show();
                driver2.show();
                strategy_drivers[i].HideUpdate();
                laptime_container.ShowUpdate();
            }
        }
        commentary_panel.ShowUpdate();
        ScrollRect correctChat = chat_container.GetComponent<ScrollRect>();
        chat_container.gameObject.ShowUpdate();

        chat_panel.ShowUpdate();
        strategy_panel.HideUpdate();
        settings_panel.HideUpdate();

        correctChat.verticalNormalizedPosition = 0.0f;

        changeTabButtons();
    }

    /// <summary>
    /// Switches to the strategy screen. m_screenShown is set before the check, so when neither
    /// local driver is set the method returns with the state already STRATEGY but without changing
    /// any panel.
    /// </summary>
    public void showStrategy()
    {
        m_screenShown = SCREENSHOWN.STRATEGY;
        bool isSet1 = driver1.isSet();
        bool isSet2 = driver2.isSet();
        if (!isSet1 && !isSet2)
        {
            return;
        }
        // Each set strategy panel is first moved to stint 0. On handheld devices it is then
        // returned to its current see_stint_id, read through viewerManager.uiContainer, with false
        // as the second argument.
        if (isSet1) strat1.seeStintId(0, true);
        if (isSet2) strat2.seeStintId(0, true);

        if (GameDirector.gameDirector.isHandheld && driver1.isSet())
        {
            if (driver2.isSet())
            {
                strat2.seeStintId(viewerManager.uiContainer.strat2.see_stint_id, false);
            }
            strat1.seeStintId(viewerManager.uiContainer.strat1.see_stint_id, false);
        }

        if (!GameDirector.gameDirector.isMobile)
        {
            commentary_panel.ShowUpdate();
            for (int i = 0; i < view_drivers.Length; i++)
            {
                view_drivers[i].HideUpdate();
            }
            // The second strategy column is shown only when driver 2 is set and is hidden
            // otherwise. The first column is shown only when driver 1 is set.
            if (isSet1)
            {
                strat1.show();
                strategy_drivers[0].ShowUpdate();
            }
            if (isSet2)
            {
                strat2.show();
                strategy_drivers[1].ShowUpdate();
            }
            else
            {
                strategy_drivers[1].Hide();
            }
            laptime_container.HideUpdate();
        }

        // Synchronisation between the two strategy panels is enabled only when both are set.
        if (!strat1.isSet() || !strat2.isSet())
        {
            strat1.disableSync();
        }
        else
        {
            strat1.enableSync();
        }

        chat_panel.HideUpdate();
        commentary_panel.HideUpdate();
        strategy_panel.ShowUpdate();
        settings_panel.HideUpdate();
        changeTabButtons();

        // On mobile the camera viewport starts at half the screen height with zoom 200, and the
        // car information widgets are hidden. changeTabButtons restores a full-screen camera on
        // the next tab change. SwapButton is called first when no car is being followed.
        if (GameDirector.gameDirector.isMobile)
        {
            if(viewerManager.following.m_car_to_follow == null)
            {
                viewerManager.SwapButton();
            }

            viewerManager.mainCamera.rect = new Rect(0.0f, 0.5f, 1.0f, 1.0f);
            viewerManager.following.targetZoomLevel = 200;
            viewerManager.uiContainer.car_information.gameObject.Hide();
            viewerManager.uiContainer.car_information_arrow.Hide();
        }
    }

    public void SwapButtonClick()
    {
        viewerManager.SwapButton();
    }

    /// <summary>
    /// The three timing tab handlers use interactable as the selection marker. The chosen tab
    /// becomes non-interactable and the other two interactable, so clicking the tab that is already
    /// selected does nothing. All three send their header key to the FixScrollRect on
    /// timing_leaderboard.
    /// </summary>
    public void showTimingLeaderboard()
    {
        if (timing_leaderboard.interactable)
        {
            timing_leaderboard.GetComponent<FixScrollRect>().clickedHeader("leader");
            timing_leaderboard.interactable = false;
            timing_sectors.interactable = true;
            timing_tyres.interactable = true;
        }
    }

    public void showTimingSectors()
    {
        if (timing_sectors.interactable)
        {
            timing_leaderboard.GetComponent<FixScrollRect>().clickedHeader("sector");
            timing_leaderboard.interactable = true;
            timing_sectors.interactable = false;
            timing_tyres.interactable = true;
        }
    }

    public void showTimingTyres()
    {
        if (timing_tyres.interactable)
        {
            timing_leaderboard.GetComponent<FixScrollRect>().clickedHeader("tyre");
            timing_leaderboard.interactable = true;
            timing_sectors.interactable = true;
            timing_tyres.interactable = false;
        }
    }

    /// <summary>
    /// Hands every setting to the SettingsPanel, then applies the sensitivity locally through
    /// setScrollSensitivitySetting, so sensitivity uses the divide-by-200 path.
    /// </summary>
    public void applySettings(int volume, bool soundBool, int carDisplay, int carIcon, bool timingScreen, int GUIScale, int sensitivity)
    {
        SettingsPanel settingsPanel = settings_panel.GetComponent<SettingsPanel>();
        settingsPanel.applySettings(volume, soundBool, carDisplay, carIcon, timingScreen, GUIScale, sensitivity);
        setScrollSensitivitySetting(sensitivity); 
    }

    /// <summary>
    /// Looks for a child named DRIVERCAR followed by the number under the car objects; for example,
    /// 7 gives DRIVERCAR7. If no such child exists, nothing happens. If it exists, its CarInterface
    /// starts following it.
    /// </summary>
    public void followDriverNumber(int driverNo)
    {
        if (viewerManager.m_car_objects.transform.Find("DRIVERCAR" + driverNo))
        {
            viewerManager.m_car_objects.transform.Find("DRIVERCAR" + driverNo).gameObject.GetComponent<CarInterface>().followMeFunction();
        }
    }

    /// <summary>
    /// Only 1 and 2 are handled, and only for drivers that are set. Any other number is ignored.
    /// </summary>
    public void followLocalDriver(int localDriverNo)
    {
        if (localDriverNo == 1 && driver1.isSet())
        {
            driver1.setFollow();
        }
        if (localDriverNo == 2 && driver2.isSet())
        {
            driver2.setFollow();
        }
    }

    /// <summary>
    /// The four tyre and lap info methods route 1 to strat1 and 2 to strat2. Other numbers do
    /// nothing.
    /// </summary>
    public void show_tyre_info(int localDriverNo)
    {
        if (localDriverNo == 1)
        {
            strat1.show_tyre_info(true);
        }
        if (localDriverNo == 2)
        {
            strat2.show_tyre_info(true);
        }
    }

    public void hide_tyre_info(int localDriverNo)
    {
        if (localDriverNo == 1)
        {
            strat1.show_tyre_info(false);
        }
        if (localDriverNo == 2)
        {
            strat2.show_tyre_info(false);
        }
    }

    public void show_lap_info(int localDriverNo)
    {
        if (localDriverNo == 1)
        {
            strat1.show_lap_info(true);
        }
        if (localDriverNo == 2)
        {
            strat2.show_lap_info(true);
        }
    }

    public void hide_lap_info(int localDriverNo)
    {
        if (localDriverNo == 1)
        {
            strat1.show_lap_info(false);
        }
        if (localDriverNo == 2)
        {
            strat2.show_lap_info(false);
        }
    }

    public void sendChat(string chat)
    {
        viewerManager.sendChat(chat);
    }

    /// <summary>
    /// Sets the lap time container width to 390 when shown or 0 when hidden, then applies the same
    /// tablet objective line rule as changeTabButtons.
    /// </summary>
    public void hideSmallTable(bool hide)
    {
        
        RectTransform expander = laptime_container.GetComponent<RectTransform>();
        if (!hide)
        {
            expander.SetWidth(390.0f);
        }  
        else
        {
            expander.SetWidth(0.0f);
        }

        GameObject lineObject = null;
        if (GameDirector.gameDirector.device == GameDirector.DEVICE.TABLET)
        {
            if (!driver1.isSet())
            {
                lineObject = laptime_container.transform.Find("ObjectiveLine").gameObject;
                lineObject.Hide();
            }
            else
            {
                Team team = GameDirector.gameDirector.viewerManager.track_object.m_track.getCar(driver1.carId).getTeam();
                int placeTemp = team.getObjectivePlace();
                if (placeTemp == 0)
                {
                    lineObject = laptime_container.transform.Find("ObjectiveLine").gameObject;
                    lineObject.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Reveals the strategy button. On non-mobile devices it also moves the settings button to the
    /// position of the SETTINGS_PLACE_BUTTON marker.
    /// </summary>
    public void enableStrat()
    {
        strat_button.gameObject.SetActive(true);
        if (!GameDirector.gameDirector.isMobile)
        {
            settings_button.position = settings_place_button.position;
        }
    }

    /// <summary>
    /// Writes the counter with lap 0. For example, a translation of "Lap" and 58 laps give "LAP
    /// 0/58". setCurrentLap builds the same format with the given lap.
    /// </summary>
    public void setTotalLaps(int totalLaps)
    {
        lap_counter.GetComponent<Text>().text = Translations._translate.getTranslation("LAP_COUNTER").ToUpper() + " " + "0" + "/" + totalLaps.ToString();
    }

    public void setCurrentLap(int currentLap, int totalLaps)
    {
        lap_counter.GetComponent<Text>().text = Translations._translate.getTranslation("LAP_COUNTER").ToUpper() + " " + currentLap.ToString() + "/" + totalLaps.ToString();
    }

    /// <summary>
    /// Shows the temperature with a " °C" suffix and puts weatherIcon directly into the icon Text.
    /// </summary>
    public void setCurrentWeather(float temperatureC, double probability, string weatherIcon)
    {
        temp.GetComponent<Text>().text = "" + temperatureC.ToString() + " °C";
        icon.GetComponent<Text>().text = weatherIcon;
    }

    /// <summary>
    /// Wetness is multiplied by 5 for the millimetre label and used unchanged as the fill amount.
    /// For example, 0.42 shows "2.1mm" and fills the bar to 0.42.
    /// </summary>
    public void setTrackWetness(float wetness)
    {
        float mmOfRain = (wetness * 5);
        water_value.GetComponent<Text>().text = "" + mmOfRain.ToString("F1") + "mm";
        prob.GetComponent<Image>().fillAmount = wetness;
    }

    public void addCommentary(string comment, int priority, int seconds)
    {
        commentary.GetComponent<CommentaryPanel>().pushCommentary(comment, priority, seconds);
    }

    public void addDriverTime(int driverId, int lapNum, int sector, double time)
    {
        laptimes.addTime(driverId, lapNum, sector, time);
    }

    public void setTime(int driverId, long ms)
    {
        laptime_board.setTime(driverId, ms);
    }

    public void setGapTime(int driverId, long ms)
    {
        laptime_board.setGapTime(driverId, ms);
    }

    public void setNumPits(int driverId, int pit_count)
    {
        laptime_board.setNumPits(driverId, pit_count);
    }

    public void setLeadTime(int driverId, long ms, int lappedCount)
    {
        laptime_board.setLeadTime(driverId, ms, lappedCount);
    }

    /// <summary>
    /// The best lap and best sector setters take seconds and pass whole milliseconds. The cast
    /// truncates, so 83.4567 becomes 83456.
    /// </summary>
    public void setBestLap(double bestLap)
    {
        laptime_board.setBestLap((long)(bestLap * 1000));
    }

    public void setBestS1(double bestS1)
    {
        laptime_board.setBestS1((long)(bestS1 * 1000));
    }

    public void setBestS2(double bestS2)
    {
        laptime_board.setBestS2((long)(bestS2 * 1000));
    }

    public void setBestS3(double bestS3)
    {
        laptime_board.setBestS3((long)(bestS3 * 1000));
    }

    /// <summary>
    /// The personal best setters use the same seconds-to-milliseconds truncation for a single
    /// driver.
    /// </summary>
    public void setPersonalBestLap(int driverId, double bestLap)
    {
        laptime_board.setPersonalBestLap(driverId, (long)(bestLap * 1000));
    }

    public void setPersonalBestS1(int driverId, double bestS1)
    {
        laptime_board.setPersonalBestS1(driverId, (long)(bestS1 * 1000));
    }

    public void setPersonalBestS2(int driverId, double bestS2)
    {
        laptime_board.setPersonalBestS2(driverId, (long)(bestS2 * 1000));
    }

    public void setPersonalBestS3(int driverId, double bestS3)
    {
        laptime_board.setPersonalBestS3(driverId, (long)(bestS3 * 1000));
    }

    /// <summary>
    /// Despite the parameter name, the value is multiplied by 1000 like the other setters, so 27.5
    /// is passed as 27500.
    /// </summary>
    public void setSectorTime(int driverId, int sector, double ms)
    {
        laptime_board.setSectorTime(driverId, sector, (long)(ms * 1000));
    }

    public void addDriverTimePanel(int driverId, string driverName, string teamName, int carNumber, Color32 teamColor)
    {
        laptime_board.addDriver(driverId, driverName, teamName, carNumber, teamColor);
    }

    public void setLocalDriverTimePanel(int driverId)
    {
        laptime_board.setLocalDriver(driverId);
    }

    public void setPositionTimePanel(int driverId, int gPos)
    {
        laptime_board.setPosition(driverId, gPos);
    }

    public void setLapDriverTimeRow(int driverId, int lap)
    {
        laptime_board.setLapNumber(driverId, lap);
    }

    /// <summary>
    /// Unlike the time panel methods, this updates the Positions component rather than
    /// laptime_board.
    /// </summary>
    public void setPositionTimePanelPositions(int driverId, int gPos)
    {
        positions.setPosition(driverId, gPos);
    }

    public void setTyreCompound(int driverID, int tyreCompound, int stint_number)
    {
        laptime_board.setTyreCompound(driverID, tyreCompound, stint_number);
    }

    public void alignTimePanel()
    {
    }

    public void retireDriverTimePanel(int driverId)
    {
        laptime_board.retire(driverId);
    }

    /// <summary>
    /// Maps the round-trip time to a letter and colour. Below 90 ms gives A, below 180 gives B,
    /// below 300 gives C, and anything else gives D. For example, 150 gives B and 300 gives D.
    /// </summary>
    public void updatePing(Int64 ms)
    {
        string class_letter = "D";
        Color32 class_color = new Color32(196, 33, 33, 255);
        if (ms < 90)
        {
            class_letter = "A";
            class_color = new Color32(65, 196, 33, 255);
        }
        else if (ms < 180)
        {
            class_letter = "B";
            class_color = new Color32(177, 196, 33, 255);
        }
        else if (ms < 300)
        {
            class_letter = "C";
            class_color = new Color32(196, 142, 33, 255);
        }
        ping.text = class_letter;
        ping.color = class_color;
    }

    /// <summary>
    /// Reuses the first idle object in the pool, or loads a new CHAT_BASE prefab from Resources
    /// when the pool is missing or empty. The object stays a child of the pool until the caller
    /// reparents it, so callers must move it out before asking again, or the same object comes
    /// back.
    /// </summary>
    public GameObject getChatPoolObject()
    {
        GameObject newChat = null;
        if (chatBasePool != null && chatBasePool.childCount > 0) { newChat = chatBasePool.GetChild(0).gameObject; }
        else { newChat = (GameObject)Instantiate(Resources.Load("CHAT_BASE")); }
        return newChat;
    }

    public void addChatMessage(Color32 managerColor, string managerName, string chatMessage)
    {
        // Builds a #RRGGBB rich text colour from the byte channels. For example, (255, 128, 0)
        // gives "#FF8000". Alpha is not used.
        string managerColorTemp = "#" + managerColor.r.ToString("X2") + managerColor.g.ToString("X2") + managerColor.b.ToString("X2");

        GameObject newChat = getChatPoolObject();

        ChatMessage chatMessageClass = newChat.GetComponent<ChatMessage>();
        Text managerText = chatMessageClass.chat_manager;
        managerText.text = "<color=" + managerColorTemp + ">" + managerName + "</color>";
        // The name is repeated in the body with a colour whose alpha pair is 00. It takes up space
        // in this Text but is not visible, while chat_manager shows the visible coloured name.
        newChat.GetComponent<Text>().text = "<color=#F2F2F200>" + managerName + "</color>" + "  " + chatMessage;
        Outline texOutline = managerText.GetComponent<Outline>();
        // The outline contrasts with the name colour: white when Helper.tooDark judges the colour
        // dark, black otherwise.
        if (Helper.tooDark((Color)managerColor))
        {
            texOutline.effectColor = new Color(1.0f, 1.0f, 1.0f);
        }
        else
        {
            texOutline.effectColor = new Color(0.0f, 0.0f, 0.0f);
        }

        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position.
        newChat.transform.SetParent(chat_scroll, false);
        newChat.SetActive(true);

        ScrollRect correctChat = chat_container.GetComponent<ScrollRect>();
        // StartCoroutine needs an active, enabled component, so the delayed scroll to the bottom
        // is skipped while this UI is inactive.
        if (this.isActiveAndEnabled)
        {
            StartCoroutine("downToBottomChat", correctChat);
        }

        // Moves one line per call, the oldest at index 0, back into the pool. With one message
        // added each time, the list stays at 50 lines.
        if (chat_scroll.childCount > 50)
        {
            chat_scroll.GetChild(0).gameObject.transform.SetParent(this.chatBasePool);
        }
    }

    private IEnumerator fadeChat(ChatMessage chatMessage)
    {
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(chatMessage.applyCountDown());
    }

    /// <summary>
    /// Waits 0.1 seconds, then scrolls the chat to the bottom.
    /// </summary>
    private IEnumerator downToBottomChat(ScrollRect scroller)
    {
        yield return new WaitForSeconds(0.1f);
        scroller.verticalNormalizedPosition = 0.0f;
    }

    /// <summary>
    /// Join and leave notices use the same pooled line and outline rule as chat messages, with the
    /// name prefixed by "* ". They set the scroll position at once instead of through the delayed
    /// coroutine.
    /// </summary>
    public void managerJoinMessage(Color32 managerColor, string managerName)
    {
        string joinString = " joined";
        string managerColorTemp = "#" + managerColor.r.ToString("X2") + managerColor.g.ToString("X2") + managerColor.b.ToString("X2");

        GameObject newChat = getChatPoolObject();

        ChatMessage chatMessageClass = newChat.GetComponent<ChatMessage>();
        Text managerText = chatMessageClass.chat_manager;
        managerText.text = "<color=" + managerColorTemp + ">* " + managerName + "</color>";

        Outline texOutline = managerText.GetComponent<Outline>();
        if (Helper.tooDark((Color)managerColor))
        {
            texOutline.effectColor = new Color(1.0f, 1.0f, 1.0f);
        }
        else
        {
            texOutline.effectColor = new Color(0.0f, 0.0f, 0.0f);
        }

        newChat.GetComponent<Text>().text = "<color=#F2F2F200>* " + managerName + "</color>" + "  " + joinString;
        newChat.transform.SetParent(chat_scroll, false);
        newChat.SetActive(true);
        ScrollRect correctChat = chat_container.GetComponent<ScrollRect>();
        correctChat.verticalNormalizedPosition = 0.0f;
    }

    public void managerLeftMessage(Color32 managerColor, string managerName)
    {
        string leftString = "left";
        string managerColorTemp = "#" + managerColor.r.ToString("X2") + managerColor.g.ToString("X2") + managerColor.b.ToString("X2");

        GameObject newChat = getChatPoolObject();

        ChatMessage chatMessageClass = newChat.GetComponent<ChatMessage>();
        Text managerText = chatMessageClass.chat_manager;
        managerText.text = "<color=" + managerColorTemp + ">* " + managerName + "</color>";
        newChat.GetComponent<Text>().text = "<color=#F2F2F200>* " + managerName + "</color>" + "  " + leftString;

        Outline texOutline = managerText.GetComponent<Outline>();
        if (Helper.tooDark((Color)managerColor))
        {
            texOutline.effectColor = new Color(1.0f, 1.0f, 1.0f);
        }
        else
        {
            texOutline.effectColor = new Color(0.0f, 0.0f, 0.0f);
        }

        newChat.transform.SetParent(chat_scroll, false);
        newChat.SetActive(true);
        ScrollRect correctChat = chat_container.GetComponent<ScrollRect>();
        correctChat.verticalNormalizedPosition = 0.0f;
    }

    /// <summary>
    /// Opens the victory panel and loads the place image from Resources by name. It tints the
    /// banner material from highestWin, fills the objective text, icon, colour and reward, and on
    /// mobile collapses each driver tab.
    /// </summary>
    public void showRaceFinish(string winImageString, string winString, int highestWin, bool objectiveComplete, string objectiveText, int objectiveReward)
    {
        victory.Show();
        
        Sprite sprite = Resources.Load<Sprite>(winImageString);
        place_image.overrideSprite = sprite;
        Material newMat = race_finished_back.GetComponent<Image>().material;
        // Places 1, 2 and 3 each get a gradient of 0.3 and their own colour. Any other value gets
        // no gradient and a plain grey colour.
        if (highestWin == 1)
        {
            newMat.SetFloat("_Gradient", 0.3f);
            newMat.SetColor("_Color", new Color32(191, 163, 96, 255));
        }
        else if (highestWin == 2)
        {
            newMat.SetFloat("_Gradient", 0.3f);
            newMat.SetColor("_Color", new Color32(166, 174, 178, 255));
        }
        else if (highestWin == 3)
        {
            newMat.SetFloat("_Gradient", 0.3f);
            newMat.SetColor("_Color", new Color32(204, 154, 122, 255));
        }
        else
        {
            newMat.SetFloat("_Gradient", 0.0f);
            newMat.SetColor("_Color", new Color32(209, 209, 209, 255));
        }
        race_finished_back.transform.Find("RACE_FINISHED_TEXT").GetComponent<Text>().text = winString;
        objective_text.GetComponent<Text>().text = objectiveText;
        // The icon glyph and its colour both follow objectiveComplete.
        objective_icon.GetComponent <Text>().text = objectiveComplete ? "\uF373" : "\uF12A";
        objective_icon.GetComponent<Text>().color = objectiveComplete ? new Color32(96, 153, 74, 255) : new Color32(215, 94, 86, 255);
        objective_yougot.GetComponent<Text>().text = currency(objectiveReward);

        // For each view_drivers entry, its first child's CarTabContainer is lowered and closed,
        // its sub-panels are hidden, and its tab images are reset to white.
        if (GameDirector.gameDirector.isMobile && driver1.isSet())
        {
            for (int i = 0; i < view_drivers.Length; i++)
            {
                CarTabContainer carContainer = view_drivers[i].transform.GetChild(0).GetComponent<CarTabContainer>();
                carContainer.targetPos = carContainer.loweredPos;
                carContainer.button_description.ShowUpdate();
                if (GameDirector.gameDirector.isMobile)
                {
                    carContainer.lap_panel.HideUpdate();
                }
                carContainer.car_panel.HideUpdate();
                carContainer.push_panel.HideUpdate();
                carContainer.strategy_panel.HideUpdate();
                carContainer.lap_tab.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                carContainer.car_tab.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                carContainer.strategy_tab.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                carContainer.radio_tab.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                carContainer.open = false;
            }
        }
    }

    /// <summary>
    /// Shortens an amount with integer division, which truncates. At 1,000,000 or more in size it
    /// shows millions with an "m"; for example, 1,500,000 gives "$1m". From 10,000 it shows
    /// thousands with a "k"; for example, 25,000 gives "$25k" and 999,999 gives "$999k". Smaller
    /// amounts appear in full, so 9,999 gives "$9999". Negative amounts keep their sign after the
    /// $, so -15,000 gives "$-15k".
    /// </summary>
    public string currency(int amount)
    {
        string letter = string.Empty;
        int forUnits = 0;
        if (amount >= 1000000 || amount <= -1000000)
        {
            amount /= 1000000;
            letter = "m";
            forUnits = 1;
        }
        else if (amount >= 10000 || amount <= -10000)
        {
            amount /= 1000;
            letter = "k";
        }
        return "$" + amount.ToString("D"+forUnits) + letter;
    }

    public void restartApp()
    {
        viewerManager.reconnect();
    }

    public void quitApp()
    {
        viewerManager.quitApplication();
    }

    /// <summary>
    /// Stores the value and passes it divided by 200, so 40 becomes 0.2. Values below 5 are snapped
    /// to 0, and the minimum of 0.01 is passed instead. The value is not clamped at 100.
    /// </summary>
    public void setScrollSensitivitySetting(int sensitivity)
    {
        currentSensitivity = sensitivity;
        viewerManager.setScrollSensitivity(currentSensitivity / 200.0f);
        sensivityText.text = currentSensitivity.ToString();

        if(currentSensitivity < 5f)
        {
            currentSensitivity = 0;
            viewerManager.setScrollSensitivity(0.01f);
            sensivityText.text = "0";
        }
    }

    public void increaseScrollSensitivity()
    {
        if(oldSensitivity == currentSensitivity)
        {
            oldSensitivity = currentSensitivity;
        }

        // Steps up by 5 while the value is at most 95; for example, 95 becomes 100 and passes 0.5.
        // From 96 or more it sets 100 and passes 1.
        if (currentSensitivity <= 95)
        {
            currentSensitivity = currentSensitivity + 5;
            viewerManager.setScrollSensitivity(currentSensitivity / 200.0f);
            sensivityText.text = currentSensitivity.ToString();
        }
        else
        {
            currentSensitivity = 100;
            viewerManager.setScrollSensitivity(1);
            sensivityText.text = "100";
        }
    }

    public void decreaseScrollSensitivity()
    {
        if (oldSensitivity == currentSensitivity)
        {
            oldSensitivity = currentSensitivity;
        }

        // Steps down by 5 and passes value divided by 200. The check below then turns anything
        // under 5 into 0 with the 0.01 minimum. For example, 5 becomes 0 and 0.01 is passed, and
        // 42 moves through 37 and 32 down to 2, then snaps to 0.
        if (currentSensitivity >= 5)
        {
            currentSensitivity = currentSensitivity - 5;
            viewerManager.setScrollSensitivity(currentSensitivity / 200.0f);
            sensivityText.text = currentSensitivity.ToString();
        }

        if (currentSensitivity < 5)
        {
            currentSensitivity = 0;
            viewerManager.setScrollSensitivity(0.01f);
            sensivityText.text = "0";
        }
    }

    /// <summary>
    /// Requires a CanvasScaler on this same GameObject; without one, GetComponent returns null and
    /// the assignment throws.
    /// </summary>
    public void GUIscale(float scale)
    {
        CanvasScaler scaler = gameObject.GetComponent<CanvasScaler>();
        scaler.scaleFactor = scale;
    }

    /// <summary>
    /// Passes the request to the ViewerSceneLoader singleton's UnloadSceneData.
    /// </summary>
    public void goBackToUniWebView()
    {
        OBRANO.ViewerSceneLoader.Instance.UnloadSceneData();
    }
}
