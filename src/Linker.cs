using UnityEngine;

/// <summary>
/// Tagged "Linker": links the splash and the viewer roots for GameDirector.startViewer.
/// </summary>
public class Linker : MonoBehaviour
{
    public GameObject splash;
    public GameObject viewer;
}
