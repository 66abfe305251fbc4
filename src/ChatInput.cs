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



    /// <summary>
    /// On handheld devices the field is not refocused, so the on-screen keyboard can close.
    /// </summary>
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
        // Any Enter release sends, even if the input is empty or another field has focus.
        if (Input.GetKeyUp("enter") || Input.GetKeyUp("return") )
        {
            submitMessage();
        }
    }
}
