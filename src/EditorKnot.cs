using UnityEngine;

/// <summary>
/// Marker of one knot of a racing line in the track editor: the knot and its two handles.
/// </summary>
public class EditorKnot : MonoBehaviour
{
    public int racing_line_id;
    public Vector3 invec, outvec;

    public void knotPosition(Vector3 p)
    {
        transform.position = p;
    }

    public void invecPosition(Vector3 p)
    {
        invec = p;
    }

    public void outvecPosition(Vector3 p)
    {
        outvec = p;
    }
}
