using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The texts and images of one row of a mini lap display, set in the inspector.
/// </summary>
public class LapContentContainer : MonoBehaviour
{
    public Text pos, driverName, tyreTxt, pits, lastLap, gap, sectors;
    public Image teamColor, tyre;
}
