using UnityEngine;

public class FollowCar : MonoBehaviour
{
    public Transform m_car_to_follow;
    public bool manualZoom;
    public float manualZoomLevel, targetZoomLevel, maxZoomLevel;
    public Vector3 targetPosition;

    public void updateMaxZoomLevel() { }
}
