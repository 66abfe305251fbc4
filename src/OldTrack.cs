/*
 * Holds race and track settings and builds a track in the scene from an XML resource. loadOldTrack
 * reads the points of the first line element and creates an empty GameObject for each one under
 * TRACK_PATH. It then shifts and rotates that parent by the file's position data, so every point
 * moves with it. Finally it spawns car spheres that follow those points through SplineController,
 * and the camera follows the first sphere. setViewer must be called before setTotalLaps,
 * updateLapCounter or loadOldTrack, because each of them looks up children of go_viewer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Globalization;

public class OldTrack
{
    public string name = string.Empty;

    private int id;

    public int totalLaps;

    public int currentLap;

    private Dictionary<int, RacingLine> racingLines = new Dictionary<int, RacingLine>();

    private Dictionary<int, Car> cars = new Dictionary<int, Car>();
    private Dictionary<int, Team> teams = new Dictionary<int, Team>();

    private Dictionary<int, Progress> gridPositions = new Dictionary<int, Progress>();
    private Dictionary<int, Progress> pitPositions = new Dictionary<int, Progress>();

    private Progress startLine = new Progress(0.0);
    private Progress finishLine = new Progress(0.0);

    private TrackBenchmark trackBenchmark;
    private Vector2 backgroundCoords = new Vector2(-500f, -500f);
    private float backgroundScale = 3f;

    private float scale = 1f;

    private bool drawRoad = true;
    private bool textured = true;
    private bool drawConvexHull;

    private Progress drsStart = new Progress(0.0);

    private Progress drsEnd = new Progress(0.0);

    private bool drsStartSet;

    private bool drsEndSet;
    private Vector2 drsStartPoint = new Vector2();
    private Vector2 drsEndPoint = new Vector2();

    public bool positioning;


    /// <summary>
    /// Coordinate within track
    /// </summary>
    public Vector2 trackCoords = new Vector2();

    public float trackScale = 1f;

    public float trackRadians = 0f;

    public float lengthKm = 1f;

    public GameObject start_node;
    public GameObject finish_node;
    public GameObject drs_start_node;
    public GameObject drs_finish_node;
    public GameObject s2_node;
    public GameObject s3_node;


    public GameObject pit_join_node;
    public GameObject pit_limit_start_node;
    public GameObject pit_limit_end_node;
    public GameObject pit_sf_line_node;
    public GameObject pit_exit_node;

    public GameObject go_viewer;

    /// <summary>
    /// Without an id, the track uses 0, and its TrackBenchmark is built with that same 0.
    /// </summary>
    public OldTrack()
    {
        this.id = 0;
        trackBenchmark = new TrackBenchmark(0);
    }

    public OldTrack(int id)
    {
        this.id = id;
        trackBenchmark = new TrackBenchmark(id);
    }

    public void setViewer(GameObject viewer)
    {
        go_viewer = viewer;
    }

    public void setTotalLaps(int totalLaps)
    {
        this.totalLaps = totalLaps;
        // Redraws the label immediately, so the new total appears without waiting for a lap
        // change.
        updateLapCounter();
    }

    public void updateLapCounter()
    {
        GameObject lapCounter = go_viewer.transform.FindChild("Canvas/HEADER_PANEL/BG_LAP_COUNTER/LAP_COUNTER").gameObject;
        // The label is the upper-cased LAP_COUNTER translation, a space, then current/total; lap 3
        // of 71 ends in "3/71".
        lapCounter.GetComponent<Text>().text = Translations._translate.getTranslation("LAP_COUNTER").ToUpper() + " " + currentLap.ToString() + "/" + totalLaps.ToString();
    }

    /// <summary>
    /// Match a known node in the track path to a spline object.
    /// </summary>
    /// <param name="find_vec"></param>
    /// <param name="track_path"></param>
    /// <returns></returns>
    private GameObject matchNode(Vector3 find_vec, Transform track_path)
    {
        // GetComponentsInChildren includes track_path's own Transform and, by default, only active
        // objects.
        List<Component> compList = new List<Component>(track_path.GetComponentsInChildren(typeof(Transform)));

        List<Transform> trans_list = compList.ConvertAll<Transform>(delegate (Component c)
        {
            return (Transform)c;
        });

        foreach (Transform child in trans_list)
        {
            // Skips the TRACK_PATH root so that only its point nodes can match.
            if (child.name == "TRACK_PATH")
            {
                continue;
            }
            // Unity's Vector3 equality allows a tiny tolerance, so only a node at essentially the
            // same world position matches. The first match in hierarchy order is returned, and
            // null if there is none.
            if (child.position == find_vec)
            {
                return child.gameObject;
            }
        }
        return null;
    }


    public void normalise()
    {

    }

    public void loadOldTrack(int trackID)
    {
        TextAsset asset = (TextAsset)Resources.Load("tracks/data/brazil", typeof(TextAsset));
        XmlDocument data = new XmlDocument();
        data.LoadXml(asset.text);

        // Found line format group, extract the positions.
        XmlNodeList lineFormats = data.GetElementsByTagName("line");
        // Only the first line element is read; a file without one throws here.
        XmlNodeList linePoints = lineFormats[0].ChildNodes;

        // Extract global track positioning, shift and rotation.
        XmlNode position = data.SelectSingleNode("/track/position");
        XmlNode trackParameters = data.SelectSingleNode("/track");

        // The line's width and depth are its max minus min bounds attributes.
        float trackWidth = float.Parse(lineFormats[0].Attributes["maxx"].Value, CultureInfo.InvariantCulture) - float.Parse(lineFormats[0].Attributes["minx"].Value, CultureInfo.InvariantCulture);
        float trackDepth = float.Parse(lineFormats[0].Attributes["maxy"].Value, CultureInfo.InvariantCulture) - float.Parse(lineFormats[0].Attributes["miny"].Value, CultureInfo.InvariantCulture);

        // Parsing with the invariant culture keeps "." as the decimal separator whatever the
        // machine's locale.
        float x_shift = float.Parse(position.Attributes["x"].Value, CultureInfo.InvariantCulture);
        float y_shift = float.Parse(position.Attributes["y"].Value, CultureInfo.InvariantCulture);
        float scale = float.Parse(position.Attributes["scale"].Value, CultureInfo.InvariantCulture);
        float radians = float.Parse(position.Attributes["radians"].Value, CultureInfo.InvariantCulture);


        // Find GameObject we need
        GameObject track = go_viewer.transform.Find("Track").gameObject;
        Transform trackPath = track.transform.Find("TRACK_PATH");


        // Add each of the nodes
        int i = 0;

        float unit_to_add = 131.8317f;

        float kmPerPointless = float.Parse(trackParameters.Attributes["lengthKm"].Value, CultureInfo.InvariantCulture) / 100f;
        float pointlessTrackLength = kmPerPointless / unit_to_add;

        foreach (XmlNode node in linePoints)
        {

            GameObject point = new GameObject();
            point.transform.parent = trackPath;
            // The file's y becomes world z, so every point lies on the plane y = 0. Points get
            // world positions before TRACK_PATH is moved, so the shift and rotation below carry
            // all of them along.
            point.transform.position = new Vector3(float.Parse(node.Attributes["x"].Value, CultureInfo.InvariantCulture), 0, float.Parse(node.Attributes["y"].Value, CultureInfo.InvariantCulture));
            i++;

        }

        float newLengthKm = float.Parse(trackParameters.Attributes["lengthKm"].Value, CultureInfo.InvariantCulture);

        // Bring pointless track into line with world coordinates.
        trackPath.position = new Vector3(x_shift, 0, y_shift);
        // The rotation turns about the up axis through TRACK_PATH's shifted position, with radians
        // converted to degrees; 1.5708 radians turns the path by about 90 degrees.
        trackPath.Rotate(Vector3.up, Mathf.Rad2Deg * radians);

        // Add the cars
        Transform cars = track.transform.Find("CARS");

        // Every call adds 24 more spheres under CARS.
        for (int j = 0; j < 24; j++)
        {
            GameObject carSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            carSphere.transform.parent = cars; // This seems to set the hierarchy of objects.

            carSphere.AddComponent<SplineController>();
            SplineController splineController = carSphere.GetComponent<SplineController>();
            splineController.SplineRoot = trackPath.gameObject; // Splinecontroller requires a gameobject that contains spline points in it's children
            // Each sphere gets its own random duration between 50 and 100, so the cars spread out
            // along the path.
            splineController.Duration = UnityEngine.Random.Range(50.0f, 100.0f); // How long will this car take to complete the track?

            carSphere.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);

            if (j == 0)
            {
                // Follow the first car seems to work.
                Transform camera = go_viewer.transform.Find("Camera");
                camera.GetComponent<FollowCar>().m_car_to_follow = carSphere.transform;
            }
        }
    }
}
