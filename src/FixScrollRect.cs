/*
 * Lets an item inside a scroll view pass drag and scroll events to the enclosing ScrollRect. It
 * also tracks whether the pointer was dragging, so that header and row clicks can be ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FixScrollRect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{

    public ScrollRect MainScroll;
    /// <summary>
    /// Set by begin-drag, drag and scroll; cleared by pointer enter, pointer exit and end of drag.
    /// </summary>
    private bool dragging_happened = false;
    public TimesPanelHeader header; 

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging_happened = true;
        // If MainScroll is unassigned, drag and scroll events only update the flag and nothing
        // scrolls.
        if (MainScroll != null) { MainScroll.OnBeginDrag(eventData); }

    }
    /// <summary>
    ///  Call from interior if we need to update
    /// </summary>
    public void clickedHeader(string board){
        if (!dragging_happened) { 
            header.changeToPanel(board);
        }else {
            return;
        }
    }

    public void clickedMe()
    {
        if (!dragging_happened)
        {
            // Needs a TimeRow component on this same object.
            gameObject.GetComponent<TimeRow>().carSelected();
        }
        else
        {
            return;
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        dragging_happened = false;

    }
    public void OnPointerExit(PointerEventData eventData)
    {
        dragging_happened = false;

    }
    public void OnDrag(PointerEventData eventData)
    {
        dragging_happened = true;
        if (MainScroll != null) { MainScroll.OnDrag(eventData); }

    }
    public void OnEndDrag(PointerEventData eventData)
    {
        dragging_happened = false;
        if (MainScroll != null) { MainScroll.OnEndDrag(eventData); }

    }
    public void OnScroll(PointerEventData data)
    {
        dragging_happened = true;
        if (MainScroll != null) { MainScroll.OnScroll(data); }

    }
}
