/*
 * Manages the header buttons: resetButtons disables the selected button and re-enables the others,
 * and setDRSActive colours the DRS label green or red.
 */
using UnityEngine;
using UnityEngine.UI;


public class HeaderButtonController : MonoBehaviour
{

    public GameObject[] buttons;
    public Text drsActive;
    public ViewerManager viewerManager;

    public GameObject backButton;
    public GameObject backButtonText;

    void Awake()
    {
        // hide back button if not on mobile
        if (GameDirector.gameDirector.isHandheld == false && backButton != null)
        {
            RenderActive.Hide(backButton);
            RenderActive.Hide(backButtonText);
        }
    }

    public void resetButtons(GameObject selected_button)
    {
        foreach (GameObject b in buttons)
        {
            Selectable btn = b.GetComponent<Selectable>();
            if (btn != null)
            {
                // On mobile, buttons[2] is not re-enabled until driver1 is set, and it keeps
                // whatever state it had; every other button is re-enabled. The selected button is
                // then disabled, even if it was just enabled.
                if ((GameDirector.gameDirector.isMobile == false) || (viewerManager.uiContainer.driver1.isSet() == true) || (b != buttons[2])) { btn.interactable = true; }
                if (b.GetInstanceID() == selected_button.GetInstanceID()) { btn.interactable = false; }
            }
        }
    }

    public void setDRSActive(bool active)
    {
        if (!drsActive) { return; }
        if (active)
        {
            drsActive.color = new Color32(88, 140, 67, 255);
        }
        else
        {
            drsActive.color = new Color32(210,0,0,255);
        }
    }
}
