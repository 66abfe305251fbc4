/*
 * Hosts a web page in a UniWebView that survives scene changes, and bridges the page's JavaScript
 * to native features. Awake publishes the static instance and starts the ads service. Start builds
 * the web view, wires its callbacks, adds two audio sources, injects JavaScript globals, loads the
 * page and registers with GameDirector. The page sends messages that OnReceivedMessage dispatches
 * by path: opening links, starting the race viewer, playing sounds, showing rewarded ads, Facebook
 * login, purchases, screenshots and stored login. Replies go back to the page as JavaScript calls
 * whose string values pass through EscapeJs.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.Advertisements;

public class obraNo_Site_Loader : MonoBehaviour
{

    /// <summary>
    /// foregroundSource plays non-looping effects and backgroundSource loops at half volume; the
    /// sfx message's loop flag chooses between them.
    /// </summary>
    AudioSource foregroundSource;
    AudioSource backgroundSource;

    /// <summary>
    /// These clips are set in the Inspector and picked by name in assignClip.
    /// </summary>
    public AudioClip bgmusic1;
    public AudioClip click1;
    public AudioClip click2;
    public AudioClip click3;
    public AudioClip click4;
    public AudioClip click5;
    public AudioClip future_click1;
    public AudioClip future_click2;
    public AudioClip future_click3;
    public AudioClip investment;
    public AudioClip swoosh;
    public AudioClip token;

    /// <summary>
    /// Set in Awake, so it points to the most recently awoken loader.
    /// </summary>
    public static obraNo_Site_Loader instance;

    /// <summary>
    /// Created in Start only when no web view is set yet.
    /// </summary>
    internal UniWebView _webView;
    private string _errorMessage;

    public GameObject viewer;
    public GameObject viewer_live;

    void Awake()
    {
        instance = this;
        // Keeping this object across scene loads keeps the web view, its callbacks and both audio
        // sources alive while other scenes load and unload.
        DontDestroyOnLoad(this.gameObject);
        // The ads service has to be initialized here before the showRewardedVideo branch can call
        // IsReady and Show.
        Advertisement.Initialize("UNITY_ADS_GAME_ID");
    }

    // Use this for initialization
    void Start()
    {
        // The callbacks are subscribed only when the component is created, so each handler is
        // attached once.
        if (_webView == null)
        {
            _webView = gameObject.AddComponent<UniWebView>();
            _webView.OnReceivedMessage += OnReceivedMessage;
            _webView.OnLoadComplete += OnLoadComplete;
            _webView.OnWebViewShouldClose += OnWebViewShouldClose;
            _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;

            _webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
        }

        // Both sources are added in Start before any sfx message can arrive, because assignClip
        // and fadeOut use them directly.
        foregroundSource = gameObject.AddComponent<AudioSource> ();
        foregroundSource.loop = false;

        backgroundSource = gameObject.AddComponent<AudioSource> ();
        backgroundSource.loop = true;
        backgroundSource.volume = 0.5f;

        // The cache is cleared and the globals are injected before Load so the page's scripts can
        // see them; with appVersion 3 the first script reads "var appVersion = 3;".
        _webView.url = "https://game-portal.example/app/uwv=1";
        _webView.CleanCache();
        _webView.AddJavaScript("var appVersion = "+GameDirector.gameDirector.appVersion.ToString()+";");
        _webView.AddJavaScript("var uniwebview = true; ");
        _webView.Load();
        _errorMessage = null;

        if (_errorMessage != null)
        {
            GUI.Label(new Rect(0, 0, Screen.width, 80), _errorMessage);
        }

        //Register this with the director.
        GameDirector.gameDirector.obranoSite = this;
    }


    /// <summary>
    /// jsonString is inserted raw as a JavaScript argument, so it must already be a valid
    /// expression such as a JSON object; nothing is sent before the web view exists.
    /// </summary>
    public void sendLocalProductDetails(string jsonString){
        if (_webView != null) {
            _webView.EvaluatingJavaScript ("initLocalisedProducts("+jsonString+");");
        }
    }

    void OnLoadBegin(UniWebView webView, string loadingUrl)
    {
        webView.AddJavaScript("var uniwebview = true;");
        webView.AddJavaScript("var appVersion = "+GameDirector.gameDirector.appVersion.ToString()+";");
    }

    /// <summary>
    /// On success the globals are set again, without var, on both sides of Show; on failure only
    /// the error text is kept and the view is not shown.
    /// </summary>
    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            webView.AddJavaScript("uniwebview = true;");
            webView.AddJavaScript("appVersion = "+GameDirector.gameDirector.appVersion.ToString()+";");
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            webView.AddJavaScript("uniwebview = true;");
            webView.AddJavaScript("appVersion = "+GameDirector.gameDirector.appVersion.ToString()+";");
        }
        else
        {
            _errorMessage = errorMessage;
        }
    }

    // hide 
    public void HideView()
    {
        // Uses the same transition arguments as ShowView, so hiding and showing mirror each other.
        _webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);

       
    }
    //show the webview and across into the game.
    public void ShowView(System.Action callback = null)
    {
        // Besides showing the page again, ShowView refreshes rendering on the director object and
        // unloads the SceneLoading scene if it is still loaded.
        _webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        RenderActive.ShowUpdate(GameDirector.gameDirector.gameObject);
		if (UnityEngine.SceneManagement.SceneManager.GetSceneByName ("SceneLoading").isLoaded) {
			UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync ("SceneLoading");
		}
    }

    /// <summary>
    /// Called when [received message].
    /// </summary>
    /// <param name="webView">The web view.</param>
    /// <param name="message">The message.</param>
    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        // Each path has its own if rather than else-if; because the paths are distinct strings, at
        // most one block runs for a message.
        if (string.Equals(message.path, "link"))
        {
            // A missing or empty url argument opens nothing.
            string url = message.args.ContainsKey("url") ? message.args["url"] : string.Empty;

            if (url != string.Empty)
            {
                Application.OpenURL(url);
            }
        }

       
        if (string.Equals(message.path, "viewer"))
        {
			// This branch reads arguments by direct index and int.Parse, so a missing key or a
			// non-numeric value throws and skips the assignments after it and the shouldStart
			// call.
			GameDirector.gameDirector.raceID = int.Parse (message.args ["raceID"]);
			GameDirector.gameDirector.trackID = int.Parse (message.args ["trackID"]);
			GameDirector.gameDirector.u1 = int.Parse (message.args ["u1"]);
			GameDirector.gameDirector.u2 = message.args ["u2"];
			GameDirector.gameDirector.race_server = message.args ["ip"];
			GameDirector.gameDirector.port = int.Parse (message.args ["port"]);
			GameDirector.gameDirector.language = message.args ["language"];
			// The callback stops both audio sources and hides the page; when it runs is decided by
			// GameDirector.shouldStart.
			GameDirector.gameDirector.shouldStart(new System.Action (delegate() {
				backgroundSource.Stop();
				foregroundSource.Stop();
				webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
			}));
        }
        if (string.Equals(message.path, "sfx"))
        {
            string fileName = message.args.ContainsKey("fileName") ? message.args["fileName"] : string.Empty;
            string action   = message.args.ContainsKey("action") ? message.args["action"] : string.Empty;
            string loop   = message.args.ContainsKey("loop") ? message.args["loop"] : string.Empty;
            // ms is parsed with float.Parse in the current culture, and a missing value gives 0.
            float total_ms = message.args.ContainsKey("ms") ? float.Parse(message.args["ms"]) : 0.0f;
            // A sound command needs both a file name and an action, or it is ignored.
            if (fileName != string.Empty && action != string.Empty)
            {

                // Only the exact string "1" selects the looping background source; any other
                // value, including a missing one, selects the foreground source.
                if(loop == "1"){
                    assignClip(backgroundSource,fileName);
                    if(action == "play"){
                        backgroundSource.Play();
                    }else if(action == "pause"){
                        backgroundSource.Pause();
                    }else if(action == "fadeOut"){
                        // The name-based StartCoroutine passes the array as fadeOut's single
                        // parameter; total_ms is boxed as a float, which matches the cast fadeOut
                        // makes, e.g. {backgroundSource, 1f}.
                        StartCoroutine("fadeOut",new object[]{backgroundSource,total_ms});
                    }
                }else{
                    assignClip(foregroundSource,fileName);
                    if(action == "play"){
                        foregroundSource.Play();
                    }else if(action == "pause"){
                        foregroundSource.Pause();
                    }else if(action == "fadeOut"){
                        StartCoroutine("fadeOut",new object[]{foregroundSource,total_ms});
                    }
                }



 
            }
        }

       
      
        if (string.Equals(message.path, "showRewardedVideo"))
        {

                        Advertisement.debugMode = true;
            // If no rewarded video is ready, nothing is shown and the page gets no reply.
            if (Advertisement.IsReady("rewardedVideo"))
            {
                // userId is read by direct index, so a message without it throws before anything
                // is shown; only a Finished result reports back to the page.
                var options = new ShowOptions { gamerSid = message.args["userId"], resultCallback = result =>
                    {
                        switch (result)
                        {
                            case ShowResult.Failed:
                                break;
                            case ShowResult.Skipped:
                                break;
                            case ShowResult.Finished:
                                // rewardType is escaped for the single-quoted literal, e.g. tok'en
                                // gives rewardVideoAd('tok\'en');
                                string jsString = "rewardVideoAd('"+EscapeJs(message.args["rewardType"])+"');";
                                webView.EvaluatingJavaScript(jsString);
                                break;
                            default:
                                break;
                        }
                    }};
    
                Advertisement.Show("rewardedVideo",options);
    
            }
        }
           
		if (string.Equals (message.path, "facebook")) {
			// Only the login action is handled; any other action is ignored, and a missing action
			// key throws.
			switch (message.args["action"]) {
				case "login":
					FbLoginScript.instance.FbLogginBtnClicked ();
					break;
			}	
		}
        if (string.Equals(message.path, "IAP"))
        {
            
                                // Packs 2 to 7 map to tokenPackID1 to tokenPackID6, one below the
                                // pack number, so "4" buys tokenPackID3; other numbers do nothing.
                                switch (int.Parse(message.args["tokenPack"]))
                {
                    case 2:
                        Purchaser.instance.BuyConsumable(Purchaser.instance.tokenPackID1);
                        break;
                    case 3:
                        Purchaser.instance.BuyConsumable(Purchaser.instance.tokenPackID2);
                        break;
                    case 4:
                        Purchaser.instance.BuyConsumable(Purchaser.instance.tokenPackID3);
                        break;
                    case 5:
                        Purchaser.instance.BuyConsumable(Purchaser.instance.tokenPackID4);
                        break;
                    case 6:
                        Purchaser.instance.BuyConsumable(Purchaser.instance.tokenPackID5);
                        break;
                    case 7:
                        Purchaser.instance.BuyConsumable(Purchaser.instance.tokenPackID6);
                        break;
                    default:
                        break;

                }
        }

        if (string.Equals(message.path, "localIAP"))
        {
            // The purchaser is checked for null here, while the IAP branch above uses it without a
            // check.
            if (Purchaser.instance != null) {
                Debug.Log(Purchaser.instance);
                Purchaser.instance.getLocalIAP();
            }
        }

		if (string.Equals (message.path, "screenshot")) {
			NativeShare.instance.ShareScreenshot();
		}

        if (string.Equals(message.path, "login"))
        {
            // A missing u1 becomes 0 and a missing u2 becomes empty.
            int playerId  = message.args.ContainsKey("u1") ? int.Parse(message.args["u1"]) : 0;
            string playerConfirm  = message.args.ContainsKey("u2") ? message.args["u2"] : string.Empty;

            // When neither credential is given, the page receives the credentials saved earlier;
            // otherwise the new ones are stored and written to disk at once by PlayerPrefs.Save.
            if(playerId ==0 && playerConfirm == ""){
                skipLoginCallBack();
            }else{
                PlayerPrefs.SetInt("u1",playerId);
                PlayerPrefs.SetString("u2",playerConfirm);
                PlayerPrefs.Save();
            }
           
        }
   }

    private void skipLoginCallBack(){
        // With stored u1 42 and u2 abc this sends cmsLogin({u1: '42', u2: 'abc'}); u1 is an int,
        // so only u2 needs escaping.
        string jsString = "cmsLogin({u1: '"+PlayerPrefs.GetInt("u1",0)+"', u2: '"+EscapeJs(PlayerPrefs.GetString("u2",string.Empty))+"'})";
            _webView.EvaluatingJavaScript(jsString);
    }

    // escape a value for use inside a single-quoted javascript string
    private static string EscapeJs(object value)
    {
        // Null becomes empty. Backslashes are doubled first so the backslashes added by the later
        // replacements are not doubled again: a\b becomes a\\b and it's becomes it\'s. Line breaks
        // become \r and \n so the literal does not end early.
        string text = value == null ? string.Empty : value.ToString();
        return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
    }

    /* facebook login */
    public void loginFacebook()
    {
        string platformName = "Facebook";
        // The platform name is a constant and is inserted unescaped; every field read from
        // FbLoginScript is escaped.
        string jsString = "cmsLogin({platform: '"+platformName+"', platformUserId: '"+EscapeJs(FbLoginScript.instance.PlayerID)+"', platformAccessToken: '"+EscapeJs(FbLoginScript.instance.FbAccessToken)+"', email: '"+EscapeJs(FbLoginScript.instance.PlayerEmail)+"', firstName: '"+EscapeJs(FbLoginScript.instance.PlayerFirstName)+"', lastName: '"+EscapeJs(FbLoginScript.instance.PlayerLastName)+"', timezone: '"+EscapeJs(FbLoginScript.instance.PlayerTimeZone)+"', language: '"+EscapeJs(FbLoginScript.instance.PlayerDeviceLanguage)+"'})";
        _webView.EvaluatingJavaScript(jsString);

    }

    public void iapCallBackToServer(string receiptID,string productID,string purchaseToken,string packageName,string payload)
    {
        // userId goes into the call inside quotes, so the page receives the string 'null', not a
        // JavaScript null.
        string userId = "null";
        string platform = string.Empty;
        
        // Only WindowsPlayer, IPhonePlayer and Android set a platform name; every other platform,
        // editors included, sends an empty platform.
        switch (Application.platform)
        {
            case RuntimePlatform.OSXDashboardPlayer:
                break;
            case RuntimePlatform.OSXEditor:
                break;
            case RuntimePlatform.OSXPlayer:
                break;
            case RuntimePlatform.WindowsPlayer:
                platform = "windows";
                break;
            case RuntimePlatform.WindowsEditor:
                break;

            case RuntimePlatform.IPhonePlayer:
                platform = "ios";
                break;


            case RuntimePlatform.Android:
                platform = "android";
                break;

            case RuntimePlatform.LinuxPlayer:
                break;

            case RuntimePlatform.LinuxEditor:
                break;

            case RuntimePlatform.WebGLPlayer:
                break;

            case RuntimePlatform.WSAPlayerX86:
                break;

            case RuntimePlatform.WSAPlayerX64:
                break;

            case RuntimePlatform.WSAPlayerARM:
                break;

            case RuntimePlatform.PSP2:
                break;

            case RuntimePlatform.PS4:
                break;

            case RuntimePlatform.PSM:
                break;

            case RuntimePlatform.XboxOne:
                break;

            case RuntimePlatform.SamsungTVPlayer:
                break;

            case RuntimePlatform.WiiU:
                break;

            case RuntimePlatform.tvOS:
                break;

            case RuntimePlatform.TizenPlayer:
                break;
        }
       string jsString = "iap({platform: '"+platform+"', payload: '"+EscapeJs(payload)+"', receiptId: '"+EscapeJs(receiptID)+"', productId: '"+EscapeJs(productID)+"', userId: '"+userId+"', purchaseToken: '"+EscapeJs(purchaseToken)+"', packageName: '"+EscapeJs(packageName)+"'})";
       _webView.EvaluatingJavaScript(jsString);
    }

    /// <summary>
    /// Hyphenated names from the page map to the underscored fields; an unknown name leaves the
    /// current clip in place, and the same source is returned.
    /// </summary>
    AudioSource assignClip(AudioSource source,string clip_string){
        switch (clip_string) {
            case "bgmusic1":
                source.clip = bgmusic1;
                break;
            case "click1":
                source.clip = click1;
                break;
            case "click2":
                source.clip = click2;
                break;
            case "click3":
                source.clip = click3;
                break;
            case "click4":
                source.clip = click4;
                break;
            case "click5":
                source.clip = click5;
                break;
            case  "future-click1":
                source.clip = future_click1;
                break;
            case  "future-click2":
                source.clip = future_click2;
                break;
            case "future-click3":
                source.clip = future_click3;
                break;
            case  "investment":
                source.clip = investment;
                break;
            case  "swoosh":
                source.clip = swoosh;
                break;
            case  "token":
                source.clip = token;
                break;
        }
        return source;
    }
        
    IEnumerator fadeOut(object[] parms)
        {

        AudioSource source = (AudioSource)parms[0];
        // The unboxing cast needs a boxed float exactly; a boxed int or double would throw here.
        float ms = (float)parms[1];
        float volume = source.volume;
        // The frame count is fixed from the first frame's deltaTime, e.g. ms 1 at deltaTime 0.02
        // gives 50 frames.
        int timesToLoop = (int)(ms/Time.deltaTime);
        int index = 0;
        while (index<timesToLoop)
        {
            //decrease the sound level
            source.volume = Mathf.Lerp(source.volume, 0, Time.deltaTime);
            yield return 0; //wait for a frame
            index++;
        }
        // Each step keeps (1 - deltaTime) of the volume, so it rarely reaches 0; the source is
        // stopped and then set back to its volume before the fade.
        source.Stop();
        source.volume = volume;
        yield return 1; //wait for a frame
    }

    public void ShowAlertInWebview(float time,bool first)
    {        
    }

    private void OnEvalJavaScriptFinished(UniWebView webView, string result)
    {
    }

    /// <summary>
    /// Always returns false, declining every close request from the web view.
    /// </summary>
    private bool OnWebViewShouldClose(UniWebView webView)
    {
        if (webView == _webView)
        {
        }
        return false;
    }

    private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {
        // Both orientations return zero insets on every edge.
        if (orientation == UniWebViewOrientation.Portrait)
        {
            return new UniWebViewEdgeInsets(0, 0, 0, 0);
        }
        return new UniWebViewEdgeInsets(0, 0, 0, 0);
    }
}
