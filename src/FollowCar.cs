using UnityEngine;

/// <summary>
/// The camera above the track: it moves toward the car it follows, or toward targetPosition when
/// it follows none, keeping its height, and eases its zoom toward targetZoomLevel. The zoom level
/// is the camera's half height in world units, from 100 up to maxZoomLevel, which the loaded
/// track sets.
/// </summary>
public class FollowCar : MonoBehaviour
{
    public Transform m_car_to_follow;
    public Vector3 targetPosition;

    public bool manualZoom;
    public float manualZoomLevel = 500;
    public float targetZoomLevel = 500;
    public float maxZoomLevel = 1000;

    private const float minZoomLevel = 100;
    private const float speed = 5;

    void Update()
    {
        targetZoomLevel = Mathf.Clamp(targetZoomLevel, minZoomLevel, maxZoomLevel);
        manualZoomLevel = Mathf.Clamp(Mathf.Lerp(manualZoomLevel, targetZoomLevel, Time.deltaTime * speed), minZoomLevel, maxZoomLevel);
        GetComponent<Camera>().orthographicSize = manualZoomLevel;

        Vector3 goal = m_car_to_follow != null ? m_car_to_follow.position : targetPosition;
        goal.y = transform.position.y;
        transform.position = Vector3.Lerp(transform.position, goal, Time.deltaTime * speed);
    }

    /// <summary>
    /// The widest zoom shows the whole main racing line at the track's scale.
    /// </summary>
    public void updateMaxZoomLevel()
    {
        Track track = GameObject.Find("Viewer/Track").GetComponent<TrackObject>().m_track;
        RacingLine line = track.getRacingLine(0);
        double size = System.Math.Max(line.maxX - line.minX, line.maxY - line.minY);
        maxZoomLevel = Mathf.Max(minZoomLevel, (float)size * track.trackScale / 2);
    }
}
