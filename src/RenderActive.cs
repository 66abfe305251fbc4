using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class used for rendering and setting active game objects to a show or hidden state.
/// </summary>
public static class RenderActive{
    /// <summary>
    /// Show the specified game object.
    /// </summary>
    /// <param name="go">Go.</param>
	public static void Show(this GameObject go){
        // Null is ignored, so callers can pass optional references.
        if (go != null)
            go.SetActive(true);
	}

    /// <summary>
    /// Hide the specified game object.
    /// </summary>
    /// <param name="go">Go.</param>
	public static void Hide(this GameObject go){
        if (go != null)
            go.SetActive(false);
	}

    /// <summary>
    /// Update the alpha of the canvas renders, and other rendering components
    /// associated with the given game object so that it appears shown.
    /// Also show all child game objects.
    /// </summary>
    /// <param name="go">Go.</param>
	public static void ShowUpdate(this GameObject go){
        // Unlike Show, this does not accept null. Only direct children are affected, and they are
        // only activated; their own renderers are left untouched.
        go.SetActive(true);
        CanvasRenderer cr = go.GetComponent<CanvasRenderer>();
        Renderer r = go.GetComponent<Renderer>();
        Image  i = go.GetComponent<Image>();
        for (int child = 0; child < go.transform.childCount; child++)
        {
            Show(go.transform.GetChild(child).gameObject);
        }
        if (cr != null)
        {
            cr.SetAlpha(1);
        }
        if (r!=null)
        {
            r.enabled = true;
        }
        if (i!=null)
        {
            i.enabled = true;
        }
	}

    /// <summary>
    /// Update the alpha of the canvas renders, and other rendering components
    /// associated with the given game object so that it appears hidden.
    /// Also hide all child game objects.
    /// </summary>
    /// <param name="go">Go.</param>
    public static void HideUpdate(this GameObject go){
        // The object itself stays active and is hidden through alpha and disabled components, so
        // its scripts keep running. Its direct children, however, are deactivated.
        go.SetActive(true);
        CanvasRenderer cr = go.GetComponent<CanvasRenderer>();
        Renderer r = go.GetComponent<Renderer>();
        Image  i = go.GetComponent<Image>();
        
        for (int child = 0; child < go.transform.childCount; child++)
        {
            Hide(go.transform.GetChild(child).gameObject);
        }
        if (cr != null)
        {
            cr.SetAlpha(0);
        }
        if (r!=null)
        {
            r.enabled = false;
        }
        if (i!=null)
        {
            i.enabled = false;
        }
    }
}
