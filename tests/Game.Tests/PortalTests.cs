using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// The portal page's messages, through the first scene as the player makes it.
/// </summary>
public class PortalTests : Scene
{
    readonly obraNo_Site_Loader site;
    readonly UniWebView page;

    public PortalTests()
    {
        site = Player.FirstScene.Create("localhost:1", "https://localhost:1/content/");
        // One frame lets the site's components wake, so the web view and audio sources exist
        // before the tests look them up.
        PlayerLoop.Frame();
        page = site.GetComponent<UniWebView>();
    }

    /// <summary>
    /// Read on each use; the tests rely on index 0 being the foreground sound and index 1 the
    /// background one.
    /// </summary>
    AudioSource[] sources { get { return site.GetComponents<AudioSource>(); } }

    [Fact]
    public void TheViewerMessageSetsTheRaceAndStartsTheViewer()
    {
        page.ReceiveMessage("uniwebview://viewer?raceID=4&trackID=2&u1=1001&u2=k1001&ip=127.0.0.1&port=7332&language=en");

        GameDirector director = GameDirector.gameDirector;
        // The array follows the message's order of ip, port, raceID, trackID, u1 and u2, then 0;
        // the port and ids arrive as ints, not strings.
        Assert.Equal(new object[] { "127.0.0.1", 7332, 4, 2, 1001, "k1001", 0 }, director.connectionSettings);
    }

    [Fact]
    public void LeavingTheViewerShowsThePortalAgain()
    {
        page.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
        GameDirector.gameDirector.gameObject.SetActive(false);
        GameObject splash = RaceView.makeSplash().gameObject;
        OBRANO.ViewerSceneLoader loader = splash.AddComponent<OBRANO.ViewerSceneLoader>();
        loader.pingValue = splash.GetComponent<LoadSceneObjects>().pingValue;
        splash.SetActive(true);

        // The hidden page and the deactivated director are what the unload is expected to restore.
        loader.UnloadSceneData();
        Assert.True(PlayerLoop.RunUntil(() => page.visible));
        Assert.True(GameDirector.gameDirector.gameObject.activeSelf);
    }

    [Fact]
    public void ALoginIsStoredAndHandedBackWhenThePageAsks()
    {
        page.ReceiveMessage("uniwebview://login?u1=1001&u2=it's");
        // Reloading the preferences between the two messages shows the login comes back from
        // stored data; the apostrophe returns escaped for the script.
        PlayerPrefs.Reload();
        page.ReceiveMessage("uniwebview://login");

        Assert.Equal("cmsLogin({u1: '1001', u2: 'it\\'s'})", page.evaluatedScripts.Last());
    }

    [Fact]
    public void ALinkOpensItsAddress()
    {
        StringWriter log = new StringWriter();
        // OpenURL is seen as a printed line, so console output is captured; standard output is
        // restored afterwards for later tests.
        System.Console.SetOut(log);
        page.ReceiveMessage("uniwebview://link?url=https%3A%2F%2Fexample.org%2Frules");
        page.ReceiveMessage("uniwebview://link?url=");
        System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });

        // Exactly one line is expected: the address is percent-decoded, and the message with no
        // address adds nothing.
        Assert.Equal("OpenURL: https://example.org/rules" + System.Environment.NewLine, log.ToString());
    }

    [Fact]
    public void PageSoundsPlayPauseAndFadeOut()
    {
        AudioSource foreground = sources[0], background = sources[1];
        page.ReceiveMessage("uniwebview://sfx?fileName=future-click2&action=play");
        // The hyphen in the file name becomes an underscore in the clip name.
        Assert.Equal("future_click2", foreground.clip.name);
        Assert.True(foreground.isPlaying);

        page.ReceiveMessage("uniwebview://sfx?fileName=bgmusic1&action=play&loop=1");
        // The pause with loop=1 acts on the background source even for an unknown file name,
        // leaving bgmusic1 loaded but stopped.
        page.ReceiveMessage("uniwebview://sfx?fileName=nosuch&action=pause&loop=1");
        Assert.Equal("bgmusic1", background.clip.name);
        Assert.False(background.isPlaying);

        page.ReceiveMessage("uniwebview://sfx?fileName=click1&action=fadeOut&ms=0.5");
        PlayerLoop.Frame();
        // After one frame of the 0.5 fade the volume has dropped but not yet to half; once idle
        // the source is stopped and its volume is back at 1.
        Assert.InRange(foreground.volume, 0.5f, 0.999f);
        Assert.True(PlayerLoop.RunUntil(() => PlayerLoop.idle));
        Assert.False(foreground.isPlaying);
        Assert.Equal(1, foreground.volume);
    }

    [Fact]
    public void ARewardComesOnlyForAFinishedAd()
    {
        page.ReceiveMessage("uniwebview://showRewardedVideo?userId=1001&rewardType=tokens");
        Advertisement.SetReadyForTest(ShowResult.Skipped);
        page.ReceiveMessage("uniwebview://showRewardedVideo?userId=1001&rewardType=tokens");
        // Neither the request made before an ad is ready nor a skipped ad reports a reward.
        Assert.DoesNotContain(page.evaluatedScripts, s => s.StartsWith("rewardVideoAd"));

        Advertisement.SetReadyForTest(ShowResult.Finished);
        page.ReceiveMessage("uniwebview://showRewardedVideo?userId=1001&rewardType=tokens");
        Assert.Equal("rewardVideoAd('tokens');", page.evaluatedScripts.Last());
    }

    [Fact]
    public void TokenPacksAreAskedOfTheStoreAndAPurchaseIsReportedToThePage()
    {
        Purchaser store = site.GetComponent<Purchaser>();
        page.ReceiveMessage("uniwebview://IAP?tokenPack=9");
        // Pack 9 requests nothing, while pack 7 requests the store's tokenPackID6.
        Assert.Null(store.lastRequested);
        page.ReceiveMessage("uniwebview://IAP?tokenPack=7");
        Assert.Equal(store.tokenPackID6, store.lastRequested);
        page.ReceiveMessage("uniwebview://localIAP");
        // Neither localized products nor a purchase are reported before a purchase completes.
        Assert.DoesNotContain(page.evaluatedScripts, s => s.StartsWith("initLocalisedProducts") || s.StartsWith("iap("));

        store.CompletePurchaseForTest(store.tokenPackID6, "r-1", "t-1");
        Assert.StartsWith("iap({platform: '', payload: '', receiptId: 'r-1', productId: 'tokenpack6', userId: 'null'", page.evaluatedScripts.Last());
    }

    [Fact]
    public void FacebookLoginHandsThePlayerToThePageOnlyWhenSignedIn()
    {
        page.ReceiveMessage("uniwebview://facebook?action=login");
        Assert.DoesNotContain(page.evaluatedScripts, s => s.StartsWith("cmsLogin"));

        // Signing in afterwards sends the login with no further message, with the apostrophe in
        // the last name escaped.
        site.GetComponent<FbLoginScript>().SignInForTest("77", "token", "a@b.c", "Ann", "O'Hara", "UTC", "en");
        Assert.Equal("cmsLogin({platform: 'Facebook', platformUserId: '77', platformAccessToken: 'token', email: 'a@b.c', firstName: 'Ann', lastName: 'O\\'Hara', timezone: 'UTC', language: 'en'})", page.evaluatedScripts.Last());
    }

    [Fact]
    public void AScreenshotIsSharedThroughTheShareSheet()
    {
        page.ReceiveMessage("uniwebview://screenshot");
        // One screenshot message makes one share request.
        Assert.Equal(1, site.GetComponent<NativeShare>().shareRequests);
    }
}
