/*
 * Viewers join a live race server from the Scene base, drop and reconnect, restart and join again;
 * each step is awaited with PlayerLoop.RunUntil and checked in the view's objects, in the track it
 * built and in what sent records.
 */
using System.Linq;
using Network;
using UnityEngine;
using Xunit;

public class NetworkMonoTests : Scene
{
    /// <summary>
    /// Counts the recorded CONNECTION_INFO messages whose first int equals phase; the tests wait
    /// for the count of 3 to grow by one for each join.
    /// </summary>
    static int phases(Server.RaceServer server, int phase)
    {
        return sent(server, message.CONNECTION_INFO).Count(m => m.getInt() == phase);
    }

    [Fact]
    public void TheViewerJoinsTheRaceAndTakesItIn()
    {
        Server.RaceServer server = startRace();
        RaceView view = RaceView.joinedTo(server, 1002);
        // The overrides are set right after the join starts, so the weather taken in below reports
        // wetness 0.3 from the override while its temperature of 10 is not overridden.
        view.director.overrideServerWeather = true;
        view.director.OverrideWetness = 0.3f;

        Assert.True(PlayerLoop.RunUntil(() => phases(server, 3) == 1));
        MessageStruct hello = sent(server, message.CONNECTION_INFO).First();
        // The join's first message carries the manager id 1002 as its fourth int.
        Assert.Equal(new[] { 1, 9, 5, 1002 }, new[] { hello.getInt(), hello.getInt(), hello.getInt(), hello.getInt() });
        Track track = view.viewer.track_object.m_track;
        Assert.Equal(5, track.getId());
        Assert.Equal(3, track.getTeams().Count);
        Assert.Equal(6, track.getCars().Count);
        Assert.Equal("Driver 21", track.getCar(21).getName());
        Assert.Equal(1002, view.viewer.track_object.m_LocalManager.getId());
        // Manager 1002's cars 21 and 22 fill driver1 then driver2 and are marked local.
        Assert.Equal(21, view.ui.driver1.id);
        Assert.Equal(22, view.ui.driver2.id);
        Assert.True(track.getCar(22).isLocal());
        Assert.Equal(new[] { 10f, 0.3f }, new[] { view.viewer.weather.getCurrentWeatherSummary().temperatureC, view.viewer.weather.getCurrentWeatherSummary().trackWetness });

        Assert.True(PlayerLoop.RunUntil(() => track.getCar(11).getRaceProgress() > 0 && view.ui.ping.text == "A"));
        // The leader's lap follows the cars' positions in the server's tick, so it may come a frame later.
        Assert.True(PlayerLoop.RunUntil(() => view.ui.lap_counter.GetComponent<UnityEngine.UI.Text>().text == "LAP 1/10"));
    }

    [Fact]
    public void ADroppedLinkShowsTheReconnectPanelAndReconnectingTakesTheRaceAgain()
    {
        Server.RaceServer server = startRace();
        RaceView view = RaceView.joinedTo(server, 1001);
        Assert.True(PlayerLoop.RunUntil(() => phases(server, 3) == 1));
        Assert.False(view.viewer.reconnect_panel.activeSelf);

        // Dropping the server's clients brings up the reconnect panel.
        server.DropClients();
        Assert.True(PlayerLoop.RunUntil(() => view.viewer.reconnect_panel.activeSelf));

        view.network.tryReconnect(1, true);
        // A second connection and a second count of 3 mark the rejoin; six cars afterwards show
        // the race was not added twice.
        Assert.True(PlayerLoop.RunUntil(() => server.connections == 2 && phases(server, 3) == 2));
        Assert.Equal(6, view.viewer.track_object.m_track.getCars().Count);
    }

    [Fact]
    public void ASecondViewerTakesItsRaceOnTheCachedTrack()
    {
        Server.RaceServer server = startRace();
        RaceView first = RaceView.joinedTo(server, 1001);
        Assert.True(PlayerLoop.RunUntil(() => !first.splash.activeSelf));
        // Restarting removes the viewer object before the second view is built.
        first.ui.restartApp();
        Assert.True(first.viewerObject == null);
        // The rest of the first scene goes too, so the second view builds its own.
        Object.Destroy(first.director.gameObject);
        Object.Destroy(first.splash);
        Object.Destroy(GameObject.Find("OBJECT_POOL"));

        // The second view must lay out all six laptime rows and give driver1 car 21 again.
        RaceView second = new RaceView();
        second.join(server.port, server.raceId, server.trackId, 1002);
        Assert.True(PlayerLoop.RunUntil(() => !second.splash.activeSelf));
        Assert.Equal(6, second.ui.laptime_board.rows.Count);
        Assert.Equal(21, second.ui.driver1.id);
    }

    [Fact]
    public void RestartingAfterADropShowsTheSplashAndLeavesIt()
    {
        Server.RaceServer server = startRace();
        RaceView view = RaceView.joinedTo(server, 1001);
        Assert.True(PlayerLoop.RunUntil(() => !view.splash.activeSelf));
        server.DropClients();
        Assert.True(PlayerLoop.RunUntil(() => view.viewer.reconnect_panel.activeSelf));
        // The log is captured only from the restart on, and the 120 frames let it run out before
        // the splash is checked and the log must be empty.
        System.IO.StringWriter log = captureLog();

        view.ui.restartApp();
        for (int i = 0; i < 120; i++) PlayerLoop.Frame();
        Assert.True(view.viewerObject == null);
        Assert.True(view.splash.activeSelf);
        Assert.Equal("", log.ToString());
    }
}
