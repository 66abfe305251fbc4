/*
 * Driver panels and the push level are checked through RaceView, and FollowCar's camera on bare
 * GameObjects advanced frame by frame with PlayerLoop.
 */
using System.Linq;
using Network;
using UnityEngine;
using Xunit;

public class DriverInterfaceTests : Scene
{
    [Fact]
    public void LocalDriverIdsFillDriverOneFirstAndCarsMakeThePanelsSet()
    {
        RaceView view = new RaceView();
        view.viewer.PreInit();
        Assert.False(view.ui.driver1.isIdSet());
        Assert.False(view.ui.driver1.isSet());

        // The first id fills driver1 and the second driver2; an id alone leaves a panel unset
        // until setCar is called for it.
        view.viewer.setLocalDriverID(31);
        view.viewer.setLocalDriverID(32);
        Assert.Equal(31, view.ui.driver1.id);
        Assert.Equal(32, view.ui.driver2.id);
        Assert.False(view.ui.driver1.isSet());

        view.ui.driver1.setCar(31);
        Assert.True(view.ui.driver1.isSet());
        Assert.False(view.ui.driver2.isSet());
    }

    /// <summary>
    /// Where and Select both read the same message, so this relies on LINQ running the filter's
    /// getInt before the selector's getFloat for each element.
    /// </summary>
    static float[] pushesSent(Server.RaceServer server)
    {
        return sent(server, message.DRIVER_PUSH).Where(m => m.getInt() == 11).Select(m => m.getFloat()).ToArray();
    }

    [Fact]
    public void PushLevelStepsWithinZeroToFiveAndIsSentAsAFraction()
    {
        Server.RaceServer server = startRace();
        RaceView view = RaceView.joinedTo(server, 1001);
        Assert.True(PlayerLoop.RunUntil(() => view.ui.driver1.isSet()));
        PlayerLoop.Frame();
        // After one more frame the level starts at 3.
        Assert.Equal(3, view.ui.driver1.pushPanel[0].value);

        // Three steps up from 3 give 4, 5 and 5, the top holding at 5.
        view.viewer.changePushLevel(false, true);
        view.viewer.changePushLevel(false, true);
        view.viewer.changePushLevel(false, true);
        Assert.All(view.ui.driver1.pushPanel, panel => Assert.Equal(5, panel.value));
        for (int i = 0; i < 6; i++)
        {
            view.viewer.changePushLevel(false, false);
        }
        Assert.All(view.ui.driver1.pushPanel, panel => Assert.Equal(0, panel.value));

        Assert.True(PlayerLoop.RunUntil(() => pushesSent(server).Length == 9));
        // Nine calls send nine messages of level divided by 5: 4, 5, 5 then 4, 3, 2, 1, 0, 0
        // become 0.8, 1, 1, 0.8 to 0; a change at a limit is still sent.
        Assert.Equal(new[] { 0.8f, 1f, 1f, 0.8f, 0.6f, 0.4f, 0.2f, 0f, 0f }, pushesSent(server));
    }
}

public class FollowCarTests : Scene
{
    [Fact]
    public void TheCameraMovesTowardTheCarAndKeepsItsZoomWithinLimits()
    {
        GameObject cameraObject = new GameObject("Camera");
        cameraObject.transform.position = new Vector3(0, 100, 0);
        Camera camera = cameraObject.AddComponent<Camera>();
        FollowCar follow = cameraObject.AddComponent<FollowCar>();
        GameObject car = new GameObject("DRIVERCAR11");
        car.transform.position = new Vector3(200, 0, -80);
        // The camera starts at height 100 and the car lies at x 200, z -80; the target zoom of
        // 5000 is far past the widest limit of 400.
        follow.m_car_to_follow = car.transform;
        follow.maxZoomLevel = 400;
        follow.targetZoomLevel = 5000;

        for (int i = 0; i < 30; i++)
        {
            PlayerLoop.Frame();
        }
        Vector3 p = cameraObject.transform.position;
        // After 30 frames the camera has covered at least half the way to the car on x and z, its
        // height untouched, and the zoom is held within 100 to 400 and copied to the orthographic
        // size.
        Assert.InRange(p.x, 100, 200);
        Assert.InRange(p.z, -80, -40);
        Assert.Equal(100, p.y);
        Assert.InRange(follow.manualZoomLevel, 100, 400);
        Assert.Equal(follow.manualZoomLevel, camera.orthographicSize);

        // A target of 10 lies below the closest zoom, so after 200 frames the zoom settles at 100.
        follow.targetZoomLevel = 10;
        for (int i = 0; i < 200; i++)
        {
            PlayerLoop.Frame();
        }
        Assert.Equal(100, follow.manualZoomLevel, 1);
    }

    [Fact]
    public void TheWidestZoomFollowsTheTrackScale()
    {
        GameObject viewer = new GameObject("Viewer");
        TrackObject trackObject = RaceView.at(viewer, "Track").AddComponent<TrackObject>();
        FollowCar follow = RaceView.at(viewer, "Camera").AddComponent<FollowCar>();
        Track track = Server.TrackMaker.make(5);
        trackObject.setTrack(track);

        // The widest zoom is only recomputed when updateMaxZoomLevel is called: scale 2 gives 250
        // and scale 4 gives 500.
        track.trackScale = 2;
        follow.updateMaxZoomLevel();
        float wide = follow.maxZoomLevel;
        track.trackScale = 4;
        follow.updateMaxZoomLevel();

        Assert.Equal(250, wide);
        Assert.Equal(2 * wide, follow.maxZoomLevel);
    }
}
