/*
 * Tests geometry on tracks built by the test server's TrackMaker and on hand-made curves: wrapping
 * of the lap position s, headings at Bezier ends and mid poses, a normalise and unnormalise round
 * trip, the turn applied to the track object, XML loading under a comma decimal culture, and pinch
 * zoom on the race view's follow camera.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The track's geometry and files: curves, poses along a line, its placement and its XML layout.
/// </summary>
public class TrackGeometryTests : Scene
{
    [Fact]
    public void PosesAlongALineWrapAndKeepTheirHeading()
    {
        // getPoseAtS returns the very same pose object for a wrapped s, so Assert.Same holds,
        // while the interpolated poses are compared by x to three places.
        RacingLine line = Server.TrackMaker.make(3).getRacingLine(0);
        // s wraps round the lap: -0.25 and 1.25 are the same places as 0.75 and 0.25.
        Assert.Same(line.getPoseAtS(0.75), line.getPoseAtS(-0.25));
        Assert.Equal(line.getInterpolatedPoseAtS(0.25).position.getX(), line.getInterpolatedPoseAtS(1.25).position.getX(), 3);

        // The square's first side runs along +x, so the pose at its end faces along it.
        Bezier side = new Bezier(new Knot(0, 0, 0, 0, 0, 0), new Knot(250, 0, 250, 0, 250, 0));
        Assert.Equal(0, side.getPoseByS(1, 10).angle, 3);
        // A curve running along +y instead gives a heading of pi/2.
        Bezier up = new Bezier(new Knot(0, 0, 0, 0, 0, 0), new Knot(0, 250, 0, 250, 0, 250));
        Assert.Equal(Mathf.PI / 2, up.getPoseByS(1, 10).angle, 3);

        // Halfway between two headings either side of pi is pi, not 0.
        Pose2D a = new Pose2D(new Point2D.Float(0, 0), 3.1f, 0), b = new Pose2D(new Point2D.Float(2, 0), -3.1f, 1);
        // Testing cos(angle)+1 near zero accepts both pi and -pi, which are the same heading; a
        // plain average of 3.1 and -3.1 would give 0, where cos is 1 and the sum is 2.
        Assert.Equal(0, Mathf.Cos(a.getMidPose(b).angle) + 1, 2);

        // With no linear term the default start still finds the root.
        Assert.Equal(2, NewtonMethod.cubicSolver(1, 0, 0, -8), 3);
    }

    [Fact]
    public void UnnormaliseGivesBackTheTrackThatNormaliseTook()
    {
        Track track = Server.TrackMaker.make(3);
        // Length and start line point get non-default values so that unnormalise has something to
        // restore.
        track.lengthKm = 3f;
        track.startLinePoint.setLocation(30, 40);
        Point2D knot = track.getRacingLine(0).knots[2].knot.clone();

        track.normalise();
        // Normalising must first move the knot, or the round trip below would pass without doing
        // anything.
        Assert.NotEqual(knot.getX(), track.getRacingLine(0).knots[2].knot.getX(), 1);
        track.unnormalise();

        Assert.Equal(knot.getX(), track.getRacingLine(0).knots[2].knot.getX(), 2);
        Assert.Equal(knot.getY(), track.getRacingLine(0).knots[2].knot.getY(), 2);
        Assert.Equal(30, track.startLinePoint.getX(), 2);
        Assert.Equal(40, track.startLinePoint.getY(), 2);
    }

    [Fact]
    public void TheTrackIsTurnedByItsAngleAndClearedOfEveryChild()
    {
        RaceView view = new RaceView();
        view.viewer.PreInit();
        TrackObject trackObject = view.viewer.track_object;
        Transform cars = trackObject.transform.Find("CARS");
        for (int i = 0; i < 2; i++) new GameObject("car " + i).transform.SetParent(cars, false);
        trackObject.m_trackManager.clearTracks();
        PlayerLoop.Frame();
        // The children are counted only after a frame, so removal that takes effect at frame end
        // still passes.
        Assert.Equal(0, cars.childCount);

        Track track = Server.TrackMaker.make(3);
        track.trackRadians = Mathf.PI / 2;
        track.create_objects(trackObject.gameObject);
        // A quarter turn in radians shows on CARS as 90 degrees about y.
        Assert.Equal(90, cars.eulerAngles.y, 1);
    }

    [Fact]
    public void AnXmlTrackReadsTheSameWhereTheDecimalMarkIsAComma()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE a comma is the decimal mark, so parsing '4.5' with the current culture would
        // not give 4.5; the finally block puts the culture back for the tests that follow.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            string xml = "<track name='t' lengthKm='4.5' drawLines='false'>"
                + "<line name='line0' closed='true' minx='0' maxx='100.5' miny='0' maxy='100.5'>"
                + "<knot x='0' y='0' z='0'/><invec x='0' y='0' z='0'/><outvec x='0' y='0' z='0'/>"
                + "<knot x='100.5' y='0' z='0'/><invec x='100.5' y='0' z='0'/><outvec x='100.5' y='0' z='0'/>"
                + "<knot x='100.5' y='100.5' z='0'/><invec x='100.5' y='100.5' z='0'/><outvec x='100.5' y='100.5' z='0'/>"
                + "</line><position x='1.5' y='2.5' scale='0.5' radians='0.25'/></track>";
            Track track = new Track(4);
            new TrackLoader().process(new TextAsset(Encoding.UTF8.GetBytes(xml)), track);

            Assert.Equal(4.5f, track.getLengthKm());
            Assert.Equal(0.25f, track.trackRadians);
            Assert.Equal(10.05, track.getRacingLine(0).knots[1].knot.getX(), 3);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void APinchZoomsOnlyWhileTwoFingersMove()
    {
        RaceView view = new RaceView();
        // The first frame runs with no touches; the next one sees two fingers moving apart by 10
        // each.
        PlayerLoop.Frame();
        Input.touches.Add(new Touch { position = new Vector2(100, 100), deltaPosition = new Vector2(-10, 0) });
        Input.touches.Add(new Touch { position = new Vector2(200, 100), deltaPosition = new Vector2(10, 0) });
        PlayerLoop.Frame();
        Input.touches.Clear();
        float zoom = view.follow.targetZoomLevel;
        Assert.NotEqual(500, zoom);
        for (int i = 0; i < 5; i++) PlayerLoop.Frame();
        // With the fingers lifted, five more frames leave the target zoom where the pinch put it.
        Assert.Equal(zoom, view.follow.targetZoomLevel);
    }
}
