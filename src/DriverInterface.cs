using UnityEngine;
using UnityEngine.UI;

public class DriverInterface : MonoBehaviour
{
    public int id = -1;
    public int carId = -1;
    public bool pushUpdate;
    public Slider[] pushPanel;
    public Image[] boostAmount;

    public bool isSet() { return false; }
    public bool isIdSet() { return false; }
    public void setCar(int carId) { }
    public void setFollow() { }
    public void show() { }
    public void updatePush() { }
    public void updateDriverImagePanel() { }
    public void setDriver2(bool portrait) { }
}
