using UnityEngine;

/// <summary>
/// Set on the spheres OldTrack makes: the object whose children are the spline points, and the
/// seconds one lap along them takes.
/// </summary>
public class SplineController : MonoBehaviour
{
    public GameObject SplineRoot;
    public float Duration;
}
