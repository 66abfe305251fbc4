/*
 * Builds in code the object tree the viewer looks up at run time: a game director with English
 * translations, an object pool of chat lines and timing rows, a landscape GUI with its panels, a
 * loading splash, and a viewer object with camera, weather effects, strategy panels and track.
 * Objects are kept inactive while their fields are wired, and each path is created or reused by
 * at, so later lookups by name find them. After construction, joinedTo and join connect a view to
 * a running race server and load that race's track.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The objects that the first scene, the ViewerData scene and the GUI prefab hold, reduced to what
/// the viewer's code looks up, on a landscape tablet. Fields are set before the objects wake, as
/// the scenes would set them.
/// </summary>
public class RaceView
{
    public readonly GameDirector director;
    public readonly GameObject viewerObject, splash, gui;
    public readonly ViewerManager viewer;
    public readonly NetworkMono network;
    public readonly UI_Container ui;
    public readonly LoadSceneObjects loader;
    public readonly FollowCar follow;

    /// <summary>
    /// Walks a slash-separated path from root, reusing a child with each part's name and creating
    /// missing ones, so repeated calls with one path return the same object; new children keep
    /// their local transform.
    /// </summary>
    public static GameObject at(GameObject root, string path)
    {
        Transform t = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform child = t.Find(part);
            if (child == null)
            {
                child = new GameObject(part).transform;
                child.SetParent(t, false);
            }
            t = child;
        }
        return t.gameObject;
    }

    /// <summary>
    /// A second call at the same path adds another component to the same object.
    /// </summary>
    static T add<T>(GameObject root, string path) where T : Component
    {
        return at(root, path).AddComponent<T>();
    }

    /// <summary>
    /// Stands in for a prefab instance: every text, image and object field of the component that
    /// is still empty gets a child of its own, named after the field.
    /// </summary>
    public static T prefab<T>(GameObject root) where T : Component
    {
        // Only public instance fields that are still null after AddComponent are filled, and
        // fields of any other type stay as they are.
        T component = root.AddComponent<T>();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.GetValue(component) != null) continue;
            if (field.FieldType == typeof(Text)) field.SetValue(component, add<Text>(root, field.Name));
            else if (field.FieldType == typeof(Text[])) field.SetValue(component, new[] { add<Text>(root, field.Name + "/0"), add<Text>(root, field.Name + "/1"), add<Text>(root, field.Name + "/2") });
            else if (field.FieldType == typeof(Image)) field.SetValue(component, add<Image>(root, field.Name));
            else if (field.FieldType == typeof(Image[])) field.SetValue(component, new[] { add<Image>(root, field.Name) });
            else if (field.FieldType == typeof(Button)) field.SetValue(component, add<Button>(root, field.Name));
            else if (field.FieldType == typeof(GameObject)) field.SetValue(component, at(root, field.Name));
            else if (field.FieldType == typeof(GameObject[])) field.SetValue(component, new[] { at(root, field.Name) });
        }
        return component;
    }

    public RaceView()
    {
        // The screen is set before anything wakes, so every component sees these values from its
        // start.
        Screen.width = 2048;
        Screen.height = 1536;
        Screen.dpi = 132;
        GameObject gameDirector = new GameObject("GAME_DIRECTOR");
        director = gameDirector.AddComponent<GameDirector>();
        gameDirector.AddComponent<Translations>().loadTranslations("en");

        GameObject pool = new GameObject("OBJECT_POOL");
        GameObject chatPool = at(pool, "CHAT_BASES");
        // Eight chat lines, each with a Text, an outlined CHAT_MANAGER text and a ChatMessage, are
        // placed under CHAT_BASES.
        for (int i = 0; i < 8; i++)
        {
            GameObject line = new GameObject("CHAT_BASE(Clone)");
            line.transform.SetParent(chatPool.transform, false);
            line.AddComponent<Text>();
            add<Text>(line, "CHAT_MANAGER").gameObject.AddComponent<Outline>();
            line.AddComponent<ChatMessage>();
        }
        GameObject rowPool = at(pool, "TIME_ROW");
        // Eight timing rows are built inactive, each with a Container holding an Image, and prefab
        // fills TimeRow's empty fields.
        for (int i = 0; i < 8; i++)
        {
            GameObject row = new GameObject("LAPTIME_BASE(Clone)");
            row.SetActive(false);
            row.transform.SetParent(rowPool.transform, false);
            at(row, "Container/LEADERBOARD");
            at(row, "Container").AddComponent<Image>();
            row.AddComponent<FixScrollRect>();
            prefab<TimeRow>(row);
        }
        at(pool, "TYRE_PANELS");
        GameObject guiPool = at(pool, "GUI/LANDSCAPE");

        gui = new GameObject("LANDSCAPE(Clone)");
        // The GUI stays inactive here, so UI_Container and the other GUI components do not wake in
        // this constructor; it sits under GUI/LANDSCAPE, the transform handed to the viewer as
        // guiLandscape.
        gui.SetActive(false);
        gui.transform.SetParent(guiPool.transform, false);
        ui = gui.AddComponent<UI_Container>();
        gui.AddComponent<AudioControl>();
        gui.AddComponent<CanvasScaler>();
        at(gui, "RECONNECT_PANEL").SetActive(false);
        ui.sensivityText = add<Text>(gui, "SENSITIVITY");
        ui.lap_counter = at(gui, "HEADER_PANEL/BG_LAP_COUNTER/LAP_COUNTER");
        ui.lap_counter.AddComponent<Text>();
        foreach (string path in new[] { "HEADER_PANEL/CHAT_BUTTON/CHAT_ALERT", "HEADER_PANEL/TEMP_VALUE", "HEADER_PANEL/WEATHER_ICON", "HEADER_PANEL/WATER_VALUE" })
        {
            add<Text>(gui, path);
        }
        add<Image>(gui, "HEADER_PANEL/WATER_PANEL/WATER_FULL");
        ui.ping = add<Text>(gui, "HEADER_PANEL/PING");
        ui.header = at(gui, "HEADER");
        HeaderButtonController header = ui.header.AddComponent<HeaderButtonController>();
        // The four buttons come in a fixed order: view, chat, strategy and settings.
        header.buttons = new GameObject[4];
        header.drsActive = add<Text>(ui.header, "DRS");
        string[] names = { "VIEW_BUTTON", "CHAT_BUTTON", "STRATEGY_BUTTON", "SETTINGS_BUTTON" };
        for (int i = 0; i < 4; i++)
        {
            header.buttons[i] = at(ui.header, names[i]);
            header.buttons[i].AddComponent<Button>();
        }
        at(ui.header, "SETTINGS_PLACE_BUTTON");
        ui.chat_panel = at(gui, "CHAT");
        at(ui.chat_panel, "CHAT_CONTAINER/CHAT_SCROLL");
        at(ui.chat_panel, "CHAT_CONTAINER").AddComponent<ScrollRect>();
        ui.allTutorials = new GameObject[0];
        ui.tutorialPanel = at(gui, "TUTORIAL");
        ui.commentary_panel = at(gui, "COMMENTARY");
        Text commentary = add<Text>(ui.commentary_panel, "COMMENTARY_VALUE");
        commentary.gameObject.AddComponent<CommentaryPanel>().text_object = commentary;
        ui.victory = at(gui, "VICTORY");
        add<Text>(ui.victory, "CONTAINER/RACE_FINISHED_BACK/RACE_FINISHED_TEXT");
        add<Image>(ui.victory, "CONTAINER/RACE_FINISHED_BACK").material = new Material(Shader.Find("UI/Gradient"));
        add<Image>(ui.victory, "CONTAINER/PLACE");
        add<Text>(ui.victory, "CONTAINER/OBJECTIVE_TEXT");
        add<Text>(ui.victory, "CONTAINER/OBJECTIVE_ICON");
        add<Text>(ui.victory, "CONTAINER/OBJECTIVE_YOU_GOT_AMOUNT_BACK/OBJECTIVE_YOU_GOT_AMOUNT");
        ui.laptime_container = at(gui, "LAPTIME_CONTAINER");
        at(ui.laptime_container, "ObjectiveLine");
        at(ui.laptime_container, "LAPTIMES").AddComponent<ScrollRect>();
        // Positions and TimesPanel share the LAPTIME_CONTENT object, whose children are the timing
        // rows, and Laptimes reads that same object as its content.
        ui.positions = add<Positions>(ui.laptime_container, "LAPTIMES/LAPTIME_CONTENT");
        ui.laptime_board = ui.positions.gameObject.AddComponent<TimesPanel>();
        ui.positions.gameObject.AddComponent<VerticalLayoutGroup>();
        ui.positions.time_panel = ui.laptime_board;
        ui.laptimes = ui.laptime_container.AddComponent<Laptimes>();
        ui.laptimes.laptime_content = ui.positions.gameObject;
        ui.strategy_panel = at(gui, "STRATEGY");
        ui.settings_panel = at(gui, "SETTINGS");
        SettingsPanel settings = prefab<SettingsPanel>(ui.settings_panel);
        settings.GUIContainer = ui;
        // Each settings selector button gets a VALUE text child.
        foreach (Button selector in new[] { settings.soundSelector, settings.carDisplaySelector, settings.carIconSelector, settings.timingDisplaySelector, settings.qualityDisplaySelector })
        {
            add<Text>(selector.gameObject, "VALUE");
        }
        ui.car_information = prefab<CarPanel>(at(gui, "CAR_INFORMATION"));
        ui.car_information.relay = add<StrategyRelay>(gui, "CAR_INFORMATION/RELAY");
        // After prefab fills the car panel, its pit-now text gets a Button and its tyre selection
        // panel gets six buttons, TYRE_0 to TYRE_5.
        ui.car_information.pitNowText.gameObject.AddComponent<Button>();
        for (int i = 0; i < 6; i++)
        {
            add<Button>(ui.car_information.tyreSelectionPanel, "TYRE_" + i);
        }
        ui.car_information_arrow = at(gui, "CAR_INFORMATION_ARROW");
        ui.view_drivers = new[] { at(gui, "VIEW_DRIVER_1"), at(gui, "VIEW_DRIVER_2") };
        ui.strategy_drivers = new[] { at(gui, "STRATEGY_DRIVER_1"), at(gui, "STRATEGY_DRIVER_2") };
        ui.driver1 = driverPanel(ui.view_drivers[0]);
        ui.driver2 = driverPanel(ui.view_drivers[1]);

        loader = makeSplash();
        splash = loader.gameObject;

        viewerObject = new GameObject("VIEWER");
        // The viewer object stays inactive until every field below is assigned, so ViewerManager,
        // NetworkMono and the camera components wake with them set.
        viewerObject.SetActive(false);
        viewer = viewerObject.AddComponent<ViewerManager>();
        network = viewerObject.AddComponent<NetworkMono>();
        GameObject cameraObject = at(viewerObject, "Camera");
        viewer.mainCamera = cameraObject.AddComponent<Camera>();
        follow = cameraObject.AddComponent<FollowCar>();
        cameraObject.AddComponent<VignetteAndChromaticAberration>();
        cameraObject.AddComponent<ColorWashEffect>();
        viewer.following = follow;
        viewer.LightRainFX = at(viewerObject, "LIGHT_RAIN");
        viewer.MedRainFX = at(viewerObject, "MEDIUM_RAIN");
        viewer.HeavyRainFX = at(viewerObject, "HEAVY_RAIN");
        viewer.Overcast = new WeatherOverlaySettings();
        viewer.LightRain = new WeatherOverlaySettings();
        viewer.MedRain = new WeatherOverlaySettings();
        viewer.HeavyRain = new WeatherOverlaySettings();
        viewer.guiLandscape = guiPool.transform;
        // Both strategy panels are filled by prefab and sit under the viewer object, not under the
        // GUI.
        ui.strat1 = prefab<StrategyInterface>(at(viewerObject, "STRATEGY_1"));
        ui.strat2 = prefab<StrategyInterface>(at(viewerObject, "STRATEGY_2"));
        GameObject track = at(viewerObject, "Track");
        track.AddComponent<TrackObject>();
        at(track, "CARS");
        at(track, "TRACK_PATH");
        at(track, "PIT_PATH");
        GameObject image = at(track, "TRACK_IMAGE");
        image.AddComponent<MeshRenderer>();
        image.AddComponent<Collider>();
        // TrackInput is wired to the same FollowCar and camera transform that the viewer uses.
        TrackInput input = image.AddComponent<TrackInput>();
        input.camera_follow = follow;
        input.viewer_manager = viewer;
        input.moveObject = cameraObject.transform;
        viewer.track_image = image.transform;

        // The splash is activated before the viewer object, so its components wake first.
        splash.SetActive(true);
        viewerObject.SetActive(true);
    }

    /// <summary>
    /// The Splash of the SceneLoading scene with its loading bar and texts, not yet awake.
    /// </summary>
    public static LoadSceneObjects makeSplash()
    {
        GameObject splash = new GameObject("Splash");
        // The splash is returned inactive, so a caller can add components such as
        // ViewerSceneLoader before it wakes.
        splash.SetActive(false);
        LoadSceneObjects loader = splash.AddComponent<LoadSceneObjects>();
        loader.loading_bar = add<Image>(splash, "LOADING_BAR");
        loader.loading_text = add<Text>(splash, "LOADING_TEXT");
        loader.loading_text_amount = add<Text>(splash, "LOADING_AMOUNT");
        loader.pingValue = add<Text>(splash, "PING");
        loader.connectionText = add<Text>(splash, "CONNECTION");
        loader.loading_flare = (RectTransform)at(splash, "FLARE").transform;
        loader.header = at(splash, "HEADER");
        return loader;
    }

    DriverInterface driverPanel(GameObject panel)
    {
        DriverInterface driver = add<DriverInterface>(panel, "DRIVER");
        // Both push sliders range up to 5.
        driver.pushPanel = new[] { add<Slider>(panel, "DRIVER/PUSH"), add<Slider>(panel, "DRIVER/PUSH_SMALL") };
        foreach (Slider slider in driver.pushPanel)
        {
            slider.maxValue = 5;
        }
        at(panel, "DRIVER/BOOST").AddComponent<Button>();
        driver.boostAmount = new[] { add<Image>(panel, "DRIVER/BOOST/AMOUNT") };
        return driver;
    }

    /// <summary>
    /// A view joined to the stand-in race as the user, with the race's track already loaded.
    /// </summary>
    public static RaceView joinedTo(Server.RaceServer server, int userId)
    {
        RaceView view = new RaceView();
        // join runs before the track load, which makes a track for server.trackId and loads it
        // from a local buffer.
        view.join(server.port, server.raceId, server.trackId, userId);
        view.viewer.track_object.m_trackManager.loadTrackFromLocalBuffer(Server.TrackMaker.file(Server.TrackMaker.make(server.trackId)));
        return view;
    }

    /// <summary>
    /// The page's viewer message has set the race; the splash starts the viewer, which connects.
    /// </summary>
    public void join(int port, int raceId, int trackId, int userId)
    {
        // These director fields carry what the viewer message would set; shouldStart runs after
        // them, and startApp comes last to start the viewer object through the splash.
        director.race_server = "127.0.0.1";
        director.port = port;
        director.raceID = raceId;
        director.trackID = trackId;
        director.u1 = userId;
        director.u2 = "key";
        director.shouldStart();
        loader.startApp(viewerObject);
    }
}
