using UnityEngine;

/// <summary>
/// Holds the cursor state that the GUI sets: default, pointer, or an open or closed hand while the
/// map is dragged.
/// </summary>
public class MouseUI : MonoBehaviour
{
    public enum MouseState
    {
        DEFAULT,
        POINTER,
        HAND_OPEN,
        HAND_CLOSED
    }

    public MouseState currentMouseState = MouseState.DEFAULT;
}
