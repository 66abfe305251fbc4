/*
 * Sends the typed text to the viewer's chat and clears the field, through the public submitMessage
 * or on an Enter or Return key release in Update. After sending, it refocuses the field unless the
 * device is handheld.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChatInput : MonoBehaviour
{
    public ViewerManager viewer;
    public InputField input;
    public InputField otherInput;

    private void Awake()
    {
        viewer = GameObject.Find("Viewer").GetComponent<ViewerManager>();
    }



    public void submitMessage()
    {
        viewer.sendChat(input.text);
        input.text = string.Empty;
        if(!GameDirector.gameDirector.isHandheld)
        {
            input.ActivateInputField();
        }
    }

    private void Update()
    {
        // An Enter release sends what was typed, unless the other field has focus.
        if ((Input.GetKeyUp("enter") || Input.GetKeyUp("return")) && input.text != string.Empty && !otherInput.isFocused)
        {
            submitMessage();
        }
    }
}
