/*
 * Keeps one persistent GameDirector that holds session state, runs login and race start-up, and
 * sets up the screen for phone or tablet. GetAsync's worker thread fills php_session, u1 and u2
 * from response cookies, while the loginComplete coroutine waits, stores them once in storedLogins
 * and resets the fields. loadRace copies a stored login back, and getRaceIDAndBoot fetches race,
 * track and port on another thread. When they arrive, shouldStart fills connectionSettings and
 * runs startViewerCallBack, or loads the login scene if anything is missing. Threads and
 * coroutines share state only through plain fields on the static gameDirector.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

using OBRANO;

public class GameDirector : MonoBehaviour
{
    public enum DEVICE
      {
          MOBILE,
          TABLET,
      }

    public GameDirector.DEVICE device;

    /// <summary>
    /// Static handle to the surviving instance, set in Awake and read by other scripts and by the
    /// worker threads.
    /// </summary>
    public static GameDirector gameDirector;
    public float OverrideTemp = 10;
    public bool overrideServerWeather = false;
    public float OverrideWetness = 0;
    public WeatherType OverrideWeatherEnum = WeatherType.Clear;


    public obraNo_Site_Loader obranoSite;

    CookieContainer cookieContainer;

    // for mobile
    public ViewerManager viewerManager;
    public bool isHandheld = true;
    public bool isMobile = false;
    public GameObject portraitSplash;
    public GameObject landscapeSplash;

    bool quitArmed;

    public int appVersion = 1;


    void Awake()
    {
        // The first instance survives scene loads; a later copy destroys its own GameObject,
        // though the rest of Awake still runs for it this frame.
        if (gameDirector == null)
        {
            DontDestroyOnLoad(gameObject);
            gameDirector = this;
        }
        else if (gameDirector != this)
        {
            Destroy(gameObject);
        }


        // A targetFrameRate of -1 uses the platform default, runInBackground keeps the app
        // updating while unfocused, and a sleepTimeout of -1 keeps the screen from sleeping.
        Application.targetFrameRate = -1;
        Application.runInBackground = true;
        Screen.sleepTimeout = -1;


        DetermineDevice();

        // isHandheld is forced true whatever the device; isMobile marks the phone layout, which
        // gets portrait orientation and its own splash.
        isHandheld = true;
        if (device == DEVICE.MOBILE)
        {
            RenderActive.Show(portraitSplash);
            isMobile = true;
            Screen.orientation = ScreenOrientation.Portrait;
        }
        else
        {
            RenderActive.Show(landscapeSplash);
            isMobile = false;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public void reset() {
    }

    // user credentials
    public int u1 = -1;
    public string u2 = "";

    // profile: for remembering setting & login between sessions
    public string profileName = "";

    public int raceID = -1;
    public int trackID = -1;
    public string php_session = "";

    // race server
    public string race_server = "live.racegame.example";
    public string web_server = "racegame.example";
    public string cdn_server = "https://storage.racegame.example/content/";


    public string language = "en";
    public int quality = 4;

    public int port = 7331;
    /// <summary>
    /// shouldStart fills the seven slots in a fixed order: race server, port, race id, track id,
    /// u1, u2 and 0.
    /// </summary>
    public object[] connectionSettings = new object[7];


    public string output = "";

    public void shouldStart(Action callback = null)
    {
        // All four values must be set, with -1 or empty meaning unset; otherwise the login scene
        // is loaded instead.
        if (u1 != -1 && u2 != string.Empty && raceID != -1 && trackID != -1)
        {
            connectionSettings[0] = race_server;
            connectionSettings[1] = port;
            connectionSettings[2] = raceID;
            connectionSettings[3] = trackID;
            connectionSettings[4] = u1;
            connectionSettings[5] = u2;
            connectionSettings[6] = 0;

            StartCoroutine(startViewerCallBack(callback));
        }
        else
        {
            getLogin();
        }
    }


    void startViewer()
    {

        // Without a Linker-tagged object, the site view is shown instead of the viewer.
        GameObject linkerObject = GameObject.FindWithTag("Linker");
        if (linkerObject != null)
        {

            Linker linker = linkerObject.GetComponent<Linker>();

            LoadSceneObjects sceneObjects = linker.splash.GetComponent<LoadSceneObjects>();

            Translations._translate.loadTranslations(language, false);

            RenderActive.ShowUpdate(linker.splash);
            RenderActive.ShowUpdate(linker.viewer);

            RenderActive.Show(linker.splash.GetComponent<LoadSceneObjects>().header);

            sceneObjects.startApp(linker.viewer);
        }
        else
        {
            obranoSite.ShowView(null);
        }
    }

    private IEnumerator startViewerCallBack(Action callback)
    {
        // The loading scene is added only if it is not already loaded, polling every 0.1 s until
        // it is done; the callback and the Splash loader run after that.
        if (!SceneManager.GetSceneByName("SceneLoading").isLoaded)
        {
            AsyncOperation ao = SceneManager.LoadSceneAsync("SceneLoading", LoadSceneMode.Additive);
            while (ao.isDone == false)
            {

                yield return new WaitForSeconds(0.1f);
            }
        }

        Translations translations = GetComponent<Translations>();
        if (translations != null)
        {
            translations.loadTranslations(language, true);
            translations.translateObjects();
        }


        if (callback != null)
        {
            callback();
        }

        GameObject splash = GameObject.Find("Splash");

        if (splash != null)
        {
            ViewerSceneLoader scene_loader = splash.GetComponent<ViewerSceneLoader>();
            if (scene_loader != null)
            {
                scene_loader.LoadSceneData();
            }
        }
    }

    public void getLogin()
    {
        SceneManager.LoadScene("login");
    }

    public void getRaceIDAndBoot()
    {
        Uri address = new Uri("https://" + web_server + "/race/testRace.php");

        // Create the web request  
        HttpWebRequest webRequest = WebRequest.Create(address) as HttpWebRequest;

        // Set type to GET  
        webRequest.Method = "GET";

        // A fresh cookie jar carries the session id and the two stored values as cookies on this
        // request.
        webRequest.CookieContainer = new CookieContainer();
        webRequest.CookieContainer.SetCookies(address, "PHPSESSID=" + php_session);
        webRequest.CookieContainer.SetCookies(address, "uc1=" + u1.ToString());
        webRequest.CookieContainer.SetCookies(address, "uc2=" + u2);

        // This runs on a worker thread, so it only writes plain fields and touches no Unity
        // objects. A web error leaves the ids at -1 and its message in output, which ends
        // loadRace's wait.
        new Thread(delegate ()
        {
            // get response
            HttpWebResponse response;
            try
            {
                response = webRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException e)
            {
                gameDirector.output = e.Message;
                return;
            }

            StreamReader sr = new StreamReader(response.GetResponseStream());

            string output = sr.ReadToEnd();

            // The reply is read as race id, track id and a server number, separated by commas; 0
            // maps to port 7331 and any other n to 7330 + n, so 2 gives 7332.
            string[] data = output.Split(',');

            gameDirector.raceID = int.Parse(data[0]);
            gameDirector.trackID = int.Parse(data[1]);
            if (int.Parse(data[2]) == 0)
            {
                gameDirector.port = 7331;
            }
            else
            {
                gameDirector.port = int.Parse(data[2]) + 7330;
            }

            response.GetResponseStream().Dispose();
        }).Start();
    }


    // Update is called once per frame
    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // The first Escape release only arms quitArmed, which stays set, so any later release
            // quits.
            if (!quitArmed)
            {
                quitArmed = true;
            }
            else
            {
                Application.Quit();
            }
        }
    }

    public void GetAsync(string uri, WWWForm form)
    {
        // Once a login has been stored, further login requests are ignored.
        if (updatedLogins)
        {
            return;
        }

        // loginComplete starts polling before the request goes out, so it is already waiting when
        // the worker thread writes the fields.
        StartCoroutine("loginComplete");


        cookieContainer = new CookieContainer();

        Uri address = new Uri(uri);

        // Create the web request  
        HttpWebRequest webRequest = WebRequest.Create(address) as HttpWebRequest;

        // Set type to POST  
        webRequest.Method = "POST";
        webRequest.CookieContainer = cookieContainer;

        webRequest.ContentType = "application/x-www-form-urlencoded";

        var data = form.data;

        // The form body is written on the calling thread; only the wait for the response moves to
        // the worker thread.
        webRequest.ContentLength = data.Length;
        using (var stream = webRequest.GetRequestStream())
        {
            stream.Write(data, 0, data.Length); //your data for post request
        }

        new Thread(delegate ()
        {
            HttpWebResponse response;

            try
            {
                response = webRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException e)
            {
                output = e.Message;
                return;
            }

            // Any cookie at all sets php_session from PHPSESSID; more than two count as success
            // and supply u1 and u2. output gets a message either way.
            if (response.Cookies != null && response.Cookies.Count > 0)
            {
                gameDirector.php_session = response.Cookies["PHPSESSID"].Value;
            }

            if (response.Cookies != null && response.Cookies.Count > 2)
            {
                gameDirector.u1 = int.Parse(response.Cookies["uc1"].Value);
                gameDirector.u2 = response.Cookies["uc2"].Value;
                output = "Added new profile -> Click to join race";
            }
            else
            {
                output = "Login failed. Wrong username/password";
            }

            cookieContainer.Add(response.Cookies);

            response.GetResponseStream().Dispose();
        }).Start();
    }

    public class LoginStore
    {
        public int u1 = -1;
        public string u2 = string.Empty;
        public string php_session = string.Empty;
        public CookieContainer cookies;
        public string profileName = string.Empty;

        public LoginStore(int u1, string u2, string php_session, string profileName, CookieContainer cookies)
        {
            this.u1 = u1;
            this.u2 = u2;
            this.php_session = php_session;
            this.profileName = profileName;
            this.cookies = cookies;
        }
    }

    public IEnumerator loginComplete()
    {
        // Waits a frame at a time until u1, u2 and php_session are all set, or until a login is
        // already stored; a failed request leaves them unset, so the wait goes on.
        while ((gameDirector.u1 == -1) || (gameDirector.u2 == string.Empty) || (gameDirector.php_session == string.Empty))
        {
            if (gameDirector.updatedLogins)
            {
                break;
            }
            yield return null;
        }

        // The live fields are cleared after storing, so the LoginStore holds the only copy until
        // loadRace copies it back.
        storeLogin(gameDirector.u1, gameDirector.u2, gameDirector.php_session, gameDirector.profileName, cookieContainer);

        gameDirector.u1 = -1;
        gameDirector.u2 = string.Empty;
        gameDirector.php_session = string.Empty;
    }


    // login: user info is collected after login
    public bool updatedLogins = false;
    public LoginStore[] storedLogins;
    public void storeLogin(int u1, string u2, string php_session, string profileName, CookieContainer cookies)
    {
        if (updatedLogins)
        {
            return;
        }

        // Each store grows the array by one, copying the old entries; updatedLogins then blocks
        // further stores and further GetAsync calls.
        if (storedLogins == null)
        {
            storedLogins = new LoginStore[1];
            storedLogins[0] = new LoginStore(u1, u2, php_session, profileName, cookies);
        }
        else
        {
            LoginStore[] oldLogins = storedLogins;
            storedLogins = new LoginStore[oldLogins.Length + 1];

            int index = 0;
            foreach (LoginStore login in oldLogins)
            {
                storedLogins[index] = oldLogins[index];
                index++;
            }

            storedLogins[index] = new LoginStore(u1, u2, php_session, profileName, cookies);
        }
        updatedLogins = true;
    }

    public IEnumerator loadRace(int index)
    {
        gameDirector.u1 = gameDirector.storedLogins[index].u1;
        gameDirector.u2 = gameDirector.storedLogins[index].u2;
        gameDirector.php_session = gameDirector.storedLogins[index].php_session;

        cookieContainer = gameDirector.storedLogins[index].cookies;

        // Resetting the ids, port and output here lets the loop below detect the worker thread's
        // answer; index must be a valid storedLogins entry.
        gameDirector.raceID = -1;
        gameDirector.trackID = -1;
        gameDirector.port = -1;
        gameDirector.output = string.Empty;
        getRaceIDAndBoot();

        // Waits on the worker thread in getRaceIDAndBoot to fill these in; when the request fails,
        // it leaves its error in output and the race is not started.
        while (gameDirector.raceID == -1 || gameDirector.port == -1 || gameDirector.trackID == -1)
        {
            if (gameDirector.output != string.Empty)
            {
                yield break;
            }
            yield return null;
        }

        shouldStart();

        yield return null;
    }

    public static float DeviceDiagonalSizeInInches()
    {
        // Dividing pixels by Screen.dpi gives inches: a 1080 x 1920 screen at 400 dpi is 2.7 x 4.8
        // in, about 5.5 in diagonal, so DetermineDevice picks MOBILE. A dpi of 0 makes the result
        // infinite, which counts as a tablet.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
        
        return diagonalInches;
    }

    public void DetermineDevice()
    {
        if (DeviceDiagonalSizeInInches() > 7.0f)
        {
            device = DEVICE.TABLET;
        }
        else
        {
            device = DEVICE.MOBILE;
        }
    }
}
