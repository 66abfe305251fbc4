// Stand-in for the device's share sheet, not its code: the request is recorded and logged, as
// there is no share target here.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public static NativeShare instance;

    public int shareRequests { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public void ShareScreenshot()
    {
        shareRequests++;
        Debug.Log("ShareScreenshot: no share target here");
    }
}
