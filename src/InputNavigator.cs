/*
 * Makes the Tab key move selection to the Selectable below the current one, using the event system
 * captured in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputNavigator : MonoBehaviour
{

    EventSystem system;

    // Use this for initialization
    void Start()
    {
        system = EventSystem.current;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            GameObject selected = system.currentSelectedGameObject;
            if (selected == null || selected.GetComponent<Selectable>() == null) return;
            Selectable next = selected.GetComponent<Selectable>().FindSelectableOnDown();
            if (next != null)
            {
                InputField inputfield = next.GetComponent<InputField>();
                if (inputfield != null)
                    inputfield.OnPointerClick(new PointerEventData(system));  //if it's an input field, also set the text caret

                // Tab never selects a Button, so the current selection stays where it is. An input
                // field is sent a click first to place its caret, and is then selected.
                if (next.GetComponent<Button>() == null)
                {
                    system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
                }

            }

        }
    }
}
