using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests : Scene
{
    GoToLink loginScene(Server.WebSite site, string user, string password)
    {
        GameDirector director = new GameObject("GAME_DIRECTOR").AddComponent<GameDirector>();
        director.gameObject.AddComponent<Translations>().loadTranslations("en");
        director.web_server = site.address;
        GameObject form = new GameObject("LOGIN");
        // The form is wired while inactive and activated only afterwards, so whatever GoToLink
        // does on activation finds its username, password and output already set.
        form.SetActive(false);
        GoToLink link = form.AddComponent<GoToLink>();
        link.link = "https://" + site.address + "/login";
        link.username = form.AddComponent<InputField>();
        link.password = new GameObject("PASSWORD").AddComponent<InputField>();
        link.output = form.AddComponent<Text>();
        form.SetActive(true);
        link.username.text = user;
        link.password.text = password;
        return link;
    }

    [Fact]
    public void AKnownAccountStoresAProfileWhoseRaceCanBeBooted()
    {
        Server.RaceServer race = startRace();
        Server.WebSite site = startSite(race);
        GoToLink link = loginScene(site, "bruno", "spa");

        link.login();
        Assert.True(PlayerLoop.RunUntil(() => link.output.text != ""));
        Assert.Equal("Added new profile -> Click to join race", link.output.text);
        // The stored logins are waited for separately from the output text, through updatedLogins.
        Assert.True(PlayerLoop.RunUntil(() => GameDirector.gameDirector.updatedLogins));
        Assert.Single(GameDirector.gameDirector.storedLogins);
        Assert.Equal("bruno", GameDirector.gameDirector.storedLogins[0].profileName);
        Assert.Equal(1002, GameDirector.gameDirector.storedLogins[0].u1);

        // loadRace(0) looks up the race of the first stored login; raceID stays -1 until the
        // lookup ends, and 9, 5 and the port are those of the server startRace made.
        GameDirector.gameDirector.StartCoroutine(GameDirector.gameDirector.loadRace(0));
        Assert.True(PlayerLoop.RunUntil(() => GameDirector.gameDirector.raceID != -1));
        Assert.Equal(9, GameDirector.gameDirector.raceID);
        Assert.Equal(5, GameDirector.gameDirector.trackID);
        Assert.Equal(race.port, GameDirector.gameDirector.port);
    }

    [Fact]
    public void AWrongPasswordStoresNothingAndTheRightOneThenLogsIn()
    {
        Server.WebSite site = startSite(startRace());
        GoToLink link = loginScene(site, "bruno", "monza");

        link.login();
        Assert.True(PlayerLoop.RunUntil(() => link.output.text != ""));
        Assert.Equal("Login failed. Wrong username/password", link.output.text);
        // After a failed login storedLogins is still null, not an empty list, and the same link
        // can then log in again.
        Assert.Null(GameDirector.gameDirector.storedLogins);

        link.password.text = "spa";
        link.login();
        Assert.True(PlayerLoop.RunUntil(() => link.output.text == "Added new profile -> Click to join race"));
        Assert.True(PlayerLoop.RunUntil(() => GameDirector.gameDirector.storedLogins != null));
    }

    [Fact]
    public void ARaceLookupThatFailsEndsWithItsError()
    {
        Server.WebSite site = startSite(startRace());
        GoToLink link = loginScene(site, "bruno", "spa");
        link.login();
        Assert.True(PlayerLoop.RunUntil(() => GameDirector.gameDirector.storedLogins != null));
        GameDirector director = GameDirector.gameDirector;
        director.raceID = 3;
        // With a race id already set and the site stopped, the lookup must fail; waiting for idle
        // as well as for an output means no coroutine is still running when raceID is checked to
        // be -1 again.
        site.Stop();

        director.StartCoroutine(director.loadRace(0));
        Assert.True(PlayerLoop.RunUntil(() => director.output != string.Empty && PlayerLoop.idle));
        Assert.Equal(-1, director.raceID);
    }
}

public class TrackDownloadTests : Scene
{
    [Fact]
    public void TheTrackIsDownloadedLoadedAndTheRaceTakenIntoIt()
    {
        Server.RaceServer race = startRace();
        Server.WebSite site = startSite(race);
        RaceView view = new RaceView();
        view.director.cdn_server = site.content;
        Image picture = new GameObject("PICTURE").AddComponent<Image>();
        view.ui.driver1.driverImage = picture;
        view.join(race.port, race.raceId, race.trackId, 1001);
        // The site made its track file in this process; a client starts with no tracks.
        view.viewer.track_object.m_trackManager.resetTracks();

        // Each distinct sprite the picture holds during both waits is kept, so a second, different
        // sprite would show up as a second entry.
        System.Collections.Generic.HashSet<Sprite> pictures = new System.Collections.Generic.HashSet<Sprite>();
        Assert.True(PlayerLoop.RunUntil(() =>
        {
            if (picture.sprite != null) pictures.Add(picture.sprite);
            return view.viewer.track_object.m_track.getCars().Count == 6;
        }));
        Track track = view.viewer.track_object.m_track;
        Assert.True(track.loaded);
        Assert.Equal(5, track.getId());
        Assert.Equal(1f, track.getLengthKm());
        // The racing line's length comes to 1000, to zero decimals, in line with the file's 1 km.
        Assert.Equal(1000, track.getRacingLine(0).getLength(), 0);
        Assert.Equal(6, track.getGridPositions().Count);
        Assert.Equal(2, race.connections);

        Assert.True(PlayerLoop.RunUntil(() =>
        {
            if (picture.sprite != null) pictures.Add(picture.sprite);
            return !view.splash.activeSelf;
        }));
        Assert.Equal(256, track.getTeam(1).profileImage.width);
        // The fade ran once, so the driver's picture was set once.
        Assert.Single(pictures);
    }

    [Fact]
    public void AMissingTrackFileLeavesTheTrackUnloaded()
    {
        Server.RaceServer race = startRace();
        // The site serves files made for a server on track 6 while the client asks for track 5, so
        // the track file it needs is missing.
        Server.WebSite site = startSite(new Server.RaceServer(0, 9, 6));
        RaceView view = new RaceView();
        view.director.cdn_server = site.content;
        view.join(race.port, race.raceId, race.trackId, 1001);
        view.viewer.track_object.m_trackManager.resetTracks();

        Assert.True(PlayerLoop.RunUntil(() => view.loader.queuedTrackObjects.Count == 1 && view.loader.queuedTrackObjects[0].isFinished));
        // One more frame lets the loader handle the finished request before its error and the
        // track's loaded flag are read.
        PlayerLoop.Frame();
        Assert.NotNull(view.loader.queuedTrackObjects[0].error);
        Assert.False(TrackManager.getTrack(5).loaded);
        Assert.Equal(1, race.connections);
    }
}
