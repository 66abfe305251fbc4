using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// This class handles the functionality of each new tab button for the current time panel.
/// </summary>

public class TimePanelHeadButton : MonoBehaviour, IPointerUpHandler
{
	/// <summary>
	/// Passed to the header as false when this button is released.
	/// </summary>

	public bool automatic_changes;

	/// <summary>
	/// The down arrow is held in this variable.
	/// </summary>

	public Text down_arrow;

    public string nextHeader = string.Empty;

	void Start(){
        gameObject.AddComponent<BoxCollider2D>();
    }

	/// <summary>
	/// Does nothing.
	/// </summary>
	/// <param name="newObject">New object to be shown.</param>

	public void changeViewable(string newObject){

	}

    /// <summary>
    /// Handles what to do when the mouse or finger is released.
    /// </summary>
    /// <param name="eventData">Pointer data.</param>

    public void OnPointerUp(PointerEventData eventData)
	{
		automatic_changes = false;
        // Searches this object and its ancestors; a TimesPanelHeader must exist there, or the next
        // line fails on null.
        TimesPanelHeader parent = gameObject.GetComponentInParent<TimesPanelHeader>();
        parent.changeViewable(name, nextHeader, automatic_changes);

		// Keep this glyph in step with FadeIn.
		down_arrow.text = "\uF21C";
	}

	/// <summary>
	/// Starts the FadeIn coroutine.
	/// </summary>

	void OnEnable(){
		// The coroutine is started by its name string, so renaming FadeIn breaks this call without
		// a compile error.
		StartCoroutine ("FadeIn");
	}

	/// <summary>
	/// Sets the down arrow icon if a next header is set.
	/// </summary>
	/// <returns>Waits one frame.</returns>

	IEnumerator FadeIn(){

		// A null nextHeader is not equal to string.Empty, so it still sets the glyph.
		if (nextHeader != string.Empty) {
			down_arrow.text = "\uF21C";
		}

		yield return null;
	}

	/// <summary>
	/// Waits 10 seconds.
	/// </summary>
	/// <returns>Wait for 10 seconds</returns>

	IEnumerator FadeOut(){
		yield return new WaitForSeconds (10.0f);
		yield return null;
	}
}
