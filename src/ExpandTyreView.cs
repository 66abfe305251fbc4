/*
 * Shows one tyre marker in a row of sibling markers, colouring its image by a stint's tyre
 * compound and showing the tyre age as text. Each marker's position comes from its sibling index.
 * Hovering writes the hovered index into every marker under the same parent, and exiting resets it
 * to -1. Once activate has run, Update lays the marker out again every frame.
 */
using static Strategy;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RectTransformExtensions;

public class ExpandTyreView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    public UnityEngine.UI.Text tyreLabel;
    public UnityEngine.UI.Text tyreAge;
    public UnityEngine.UI.Image tyreImage;

    /// <summary>
    /// -1 means no marker is hovered; otherwise this is the sibling index of the hovered marker,
    /// written by whichever marker the pointer entered.
    /// </summary>
    public int selectedIndex = -1;
    public int stintId;

    public int tyreType = -1;
    public int tyreAgeInt = -1;

    Stint tyreStint;
    private bool active;

    void Awake()
    {
        int pos = transform.GetSiblingIndex();

        // Markers sit 10 apart, so index 0 lands at -8 and index 3 at 22. At a width of 20, each
        // marker overlaps the next by half.
        int posx = 1 + 1 + (pos - 1) * 10;

        RectTransform size = this.gameObject.GetComponent<RectTransform>();
        size.SetLeftTopPosition(new Vector2(posx, 11));
        size.SetHeight(20);
        size.SetWidth(20);
    }

    public void attachStint(Stint stint)
    {
        tyreStint = stint;
        stintId = stint.getNumber();
    }

    public void activate()
    {
        // The guard makes RenderActive.ShowUpdate run at most once, however often activate is
        // called.
        if (active) return;
        active = true;
        RenderActive.ShowUpdate(this.gameObject);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The parent's GetComponentsInChildren includes this marker too, so every marker in the
        // row gets the same index.
        ExpandTyreView[] views = this.transform.parent.GetComponentsInChildren<ExpandTyreView>();
        foreach (ExpandTyreView view in views)
        {
            view.selectedIndex = this.transform.GetSiblingIndex();
        }
    }

    // Update is called once per frame
    public void Update()
    {

        // tyreType and tyreAgeInt are refreshed even before activation; only the layout and the
        // display below wait for activate.
        if (tyreStint != null)
        {
            tyreAgeInt = tyreStint.getTyreAge();
            tyreType = tyreStint.getTyreType();
        }

        if (!active) return;

        // Markers after the hovered one move 10 further right. With marker 2 hovered, marker 4
        // moves from 32 to 42, so the hovered marker is no longer half covered by the next one.
        if(this.transform.GetSiblingIndex() > selectedIndex && selectedIndex != -1)
        {
            int pos = this.transform.GetSiblingIndex();

            int posx = 1 + 1 + (pos - 1) * 10 + 10;
            RectTransform size = this.gameObject.GetComponent<RectTransform>();
            size.SetLeftTopPosition(new Vector2(posx, 11));
            size.SetHeight(20);
            size.SetWidth(20);
        }
        else
        {
            int pos = this.transform.GetSiblingIndex();

            int posx = 1 + 1 + (pos - 1) * 10;
            RectTransform size = this.gameObject.GetComponent<RectTransform>();
            size.SetLeftTopPosition(new Vector2(posx, 11));
            size.SetHeight(20);
            size.SetWidth(20);
        }

        if (tyreStint != null)
        {
            setTyreCompound(tyreStint.getTyreType());
            tyreAge.text = tyreStint.getTyreAge().ToString();
        }
    }

    public void setTyreCompound(int tyreCompound)
    {
        // Compounds 1 to 5 each get their own colour; any other value, including -1, takes the
        // default.
        switch (tyreCompound)
        {
            case 1:
                tyreImage.color = new Color32(214, 94, 86, 255);
                break;
            case 2:
                tyreImage.color = new Color32(217, 195, 98, 255);
                break;
            case 3:
                tyreImage.color = new Color32(217, 217, 217, 255);
                break;
            case 4:
                tyreImage.color = new Color32(217, 143, 65, 255);
                break;
            case 5:
                tyreImage.color = new Color32(118, 166, 99, 255);
                break;
            default:
                tyreImage.color = new Color32(54, 126, 179, 255);
                break;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ExpandTyreView[] views = this.transform.parent.GetComponentsInChildren<ExpandTyreView>();
        foreach (ExpandTyreView view in views)
        {
            view.selectedIndex = -1;
        }
    }
}
