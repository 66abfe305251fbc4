/*
 * Drives a collapsible tab strip: four tab buttons switch among content panels, and the strip is
 * either lowered with a description showing or raised with one panel showing. The selected tab is
 * marked by making its image fully transparent (alpha 0) while the others stay opaque, and that
 * alpha plus the open flag make up the whole selection state. On desktop, raising and lowering is
 * done by playing animator states. On mobile, Start measures the layout once, the click handlers
 * set targetPos, and Update eases the parent RectTransform toward it. On mobile each click is also
 * mirrored onto the paired container, so both strips open, close and select the same tab together.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarTabContainer : MonoBehaviour
{
    /// <summary>
    /// Each button's image alpha doubles as its selected flag. Any code that recolours these must
    /// keep 0 for the selected tab and 1 for the others, or the close-on-second-click test stops
    /// matching.
    /// </summary>
    public Button lap_tab;
    public Button car_tab;
    public Button strategy_tab;
    public Button radio_tab;

    /// <summary>
    /// Shown only while the strip is closed; every opening path hides it and every closing path
    /// shows it again.
    /// </summary>
    public GameObject button_description;

    /// <summary>
    /// Tab to panel mapping used by the handlers: lap_tab shows lap_panel, car_tab shows car_panel,
    /// strategy_tab shows push_panel and radio_tab shows strategy_panel. At most one is shown while
    /// open and none while closed.
    /// </summary>
    public GameObject lap_panel;
    public GameObject car_panel;
    public GameObject push_panel;
    public GameObject strategy_panel;

    /// <summary>
    /// Paired strip kept in step on mobile. It receives positions computed from this instance's
    /// loweredPos and height, not its own, and its parent is moved directly instead of eased.
    /// </summary>
    public CarTabContainer container_another_driver;

    /// <summary>
    /// True while the strip is raised with a panel showing. Together with the tab alphas it decides
    /// whether a click opens, switches or closes.
    /// </summary>
    public bool open;

    /// <summary>
    /// Used only off mobile, to play the raise and lower states.
    /// </summary>
    public Animator animator;

    /// <summary>
    /// Position Update eases the parent toward on mobile. The raised target is always loweredPos
    /// plus (0, height).
    /// </summary>
    public Vector2 targetPos;
    /// <summary>
    /// Closed position, computed in Start on mobile; otherwise it keeps whatever the inspector
    /// holds.
    /// </summary>
    public Vector2 loweredPos;

    /// <summary>
    /// Vertical distance between the closed and raised positions, set only in Start on mobile. It
    /// stays 0 elsewhere, so off mobile the raised and lowered targets are the same.
    /// </summary>
    private float height;

    /// <summary>
    /// Listeners are attached here so they exist before any click. Only this method guards against
    /// a missing GameDirector; Start, Update and the handlers dereference it directly.
    /// </summary>
    private void Awake()
    {
        // The lap tab gets a handler only on mobile. On desktop clicking it does nothing from this
        // class, and the other handlers leave lap_panel alone there.
        if (GameDirector.gameDirector != null && GameDirector.gameDirector.isMobile)
            lap_tab.onClick.AddListener(() => LapTabClick());
        car_tab.onClick.AddListener(() => CarTabClick());
        strategy_tab.onClick.AddListener(() => StrategyTabClick());
        radio_tab.onClick.AddListener(() => RadioTabClick());
    }

    /// <summary>
    /// Measures the layout once. Nothing recomputes height or loweredPos afterwards, so later size
    /// changes are not picked up.
    /// </summary>
    private void Start()
    {
        if (GameDirector.gameDirector.isMobile)
        {
            // Children are looked up by path name; if any of these objects is renamed or moved,
            // Find returns null and the chained GetComponent call throws.
            float contentContainerHeight = transform.Find("CONTENT_CONTAINER").GetComponent<RectTransform>().rect.height;
            float buttonDescriptionHeight = transform.Find("CONTENT_CONTAINER/BUTTON_DESCRIPTION").GetComponent<RectTransform>().rect.height;

            //first button container has a leftover gap, thats is used to make an animation wider
            float gapHeightMeasurement = transform.parent.Find("GAP_HEIGHT_FOR_ANIMATION_MEASUREMENT").GetComponent<RectTransform>().rect.height;

            // Height of this object's own RectTransform, the tab button row.
            float tabButtonHeight = transform.GetComponent<RectTransform>().rect.height;

            // The strip rises by the content area minus the description, so raising it uncovers
            // exactly the panel region.
            height = contentContainerHeight - buttonDescriptionHeight;

            // Worked example: content 400 and description 100 give a height of 300. With a gap of
            // 20 and a tab row of 60, loweredPos.y = 20 + 60 - 300 = -220, and the raised target
            // is -220 + 300 = 80, which equals gap plus tab row. The x of -0.5 is fixed and
            // applies to both positions.
            loweredPos = new Vector2(-0.5f, gapHeightMeasurement + tabButtonHeight - height);

            // Starts closed; Update eases from wherever the parent currently sits toward the
            // lowered position.
            targetPos = loweredPos;
        }
    }

    /// <summary>
    /// Mobile-only handler with the same three-way logic as the other tabs. When closed, it raises
    /// the strip and selects lap. When open with lap selected, it lowers the strip and clears every
    /// tab. When open with another tab selected, it switches to lap without moving. Unlike the
    /// others it never plays an animation.
    /// </summary>
    private void LapTabClick()
    {
        // The whole body is gated on mobile, which matches Awake wiring this listener only there.
        if (GameDirector.gameDirector.isMobile)
        {
            // open selects between closing or switching, and opening.
            if (open)
            {
                // Alpha 0 means lap is already selected, so this click closes the strip. Exact
                // float equality works because the handlers only ever write 0 or 1 to these
                // alphas.
                if (lap_tab.image.color.a == 0)
                {
                    // Only this strip's target changes, so it eases down in Update while the
                    // paired strip below is snapped into place.
                    targetPos = loweredPos;

                    RenderActive.ShowUpdate(button_description);

                    RenderActive.HideUpdate(lap_panel);
                    RenderActive.HideUpdate(car_panel);
                    RenderActive.HideUpdate(push_panel);
                    RenderActive.HideUpdate(strategy_panel);

                    lap_tab.image.color = new Color(1, 1, 1, 1);
                    car_tab.image.color = new Color(1, 1, 1, 1);
                    strategy_tab.image.color = new Color(1, 1, 1, 1);
                    radio_tab.image.color = new Color(1, 1, 1, 1);

                    open = false;

                    if (GameDirector.gameDirector.isMobile)
                    {
                        container_another_driver.targetPos = loweredPos;
                        // Writing anchoredPosition makes the paired strip jump while this one
                        // eases. Its targetPos is also set so that its own Update holds it there
                        // rather than pulling it back.
                        container_another_driver.transform.parent.GetComponent<RectTransform>().anchoredPosition = loweredPos;

                        RenderActive.ShowUpdate(container_another_driver.button_description);

                        RenderActive.HideUpdate(container_another_driver.lap_panel);
                        RenderActive.HideUpdate(container_another_driver.car_panel);
                        RenderActive.HideUpdate(container_another_driver.push_panel);
                        RenderActive.HideUpdate(container_another_driver.strategy_panel);

                        container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                        container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                        container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                        container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                        container_another_driver.open = false;
                    }
                }
                else
                {
                    // Switch branch: the strip is already raised, so targetPos is left alone and
                    // only the visible panel and the tab alphas change.
                    RenderActive.HideUpdate(button_description);
                    if (GameDirector.gameDirector.isMobile)
                    {
                        RenderActive.ShowUpdate(lap_panel);
                        lap_tab.image.color = new Color(1, 1, 1, 0);
                    }

                    RenderActive.HideUpdate(car_panel);
                    RenderActive.HideUpdate(push_panel);
                    RenderActive.HideUpdate(strategy_panel);

                    car_tab.image.color = new Color(1, 1, 1, 1);
                    strategy_tab.image.color = new Color(1, 1, 1, 1);
                    radio_tab.image.color = new Color(1, 1, 1, 1);

                    // The paired strip gets the same flag below, so its next click takes the
                    // matching branch.
                    open = true;

                    if (GameDirector.gameDirector.isMobile)
                    {
                        RenderActive.HideUpdate(container_another_driver.button_description);

                        RenderActive.ShowUpdate(container_another_driver.lap_panel);
                        RenderActive.HideUpdate(container_another_driver.car_panel);
                        RenderActive.HideUpdate(container_another_driver.push_panel);
                        RenderActive.HideUpdate(container_another_driver.strategy_panel);

                        container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 0);
                        container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                        container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                        container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                        container_another_driver.open = true;
                    }
                }
            }
            else
            {
                // Opening from closed: with the Start example, the target y is -220 + 300 = 80.
                targetPos = loweredPos + new Vector2(0, height);

                RenderActive.HideUpdate(button_description);
                if (GameDirector.gameDirector.isMobile)
                {
                    RenderActive.ShowUpdate(lap_panel);
                    lap_tab.image.color = new Color(1, 1, 1, 0);
                }
                RenderActive.HideUpdate(car_panel);
                RenderActive.HideUpdate(push_panel);
                RenderActive.HideUpdate(strategy_panel);

                car_tab.image.color = new Color(1, 1, 1, 1);
                strategy_tab.image.color = new Color(1, 1, 1, 1);
                radio_tab.image.color = new Color(1, 1, 1, 1);

                open = true;

                if (GameDirector.gameDirector.isMobile)
                {
                    container_another_driver.targetPos = loweredPos + new Vector2(0, height);

                    // The paired strip is snapped straight to the raised position, the same vector
                    // given to its targetPos.
                    container_another_driver.transform.parent.GetComponent<RectTransform>().anchoredPosition = loweredPos + new Vector2(0, height);

                    RenderActive.HideUpdate(container_another_driver.button_description);

                    RenderActive.ShowUpdate(container_another_driver.lap_panel);
                    RenderActive.HideUpdate(container_another_driver.car_panel);
                    RenderActive.HideUpdate(container_another_driver.push_panel);
                    RenderActive.HideUpdate(container_another_driver.strategy_panel);

                    container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 0);
                    container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                    container_another_driver.open = true;
                }
            }
        }
    }

    /// <summary>
    /// Same open, switch and close logic as the lap handler, but active on both platforms. Off
    /// mobile the animator moves the strip and lap_panel is never touched. On mobile targetPos
    /// drives the motion and the lap tab is reset along with the others.
    /// </summary>
    private void CarTabClick()
    {
        if (open)
        {
            // The car tab is already selected, so a second click closes the strip.
            if (car_tab.image.color.a == 0)
            {
                // Desktop plays the lowering state. targetPos is still set, but Update ignores it
                // off mobile.
                if (!GameDirector.gameDirector.isMobile)
                    animator.Play("HIGHER_LOWERED");
                targetPos = loweredPos;

                RenderActive.ShowUpdate(button_description);

                // lap_panel is only reset on mobile, the only platform where its tab is wired.
                if (GameDirector.gameDirector.isMobile)
                {
                    RenderActive.HideUpdate(lap_panel);
                    lap_tab.image.color = new Color(1, 1, 1, 1);
                }
                RenderActive.HideUpdate(car_panel);
                RenderActive.HideUpdate(push_panel);
                RenderActive.HideUpdate(strategy_panel);

                car_tab.image.color = new Color(1, 1, 1, 1);
                strategy_tab.image.color = new Color(1, 1, 1, 1);
                radio_tab.image.color = new Color(1, 1, 1, 1);

                open = false;

                if (GameDirector.gameDirector.isMobile)
                {
                    container_another_driver.targetPos = loweredPos;
                    container_another_driver.transform.parent.GetComponent<RectTransform>().anchoredPosition = loweredPos;

                    RenderActive.ShowUpdate(container_another_driver.button_description);

                    RenderActive.HideUpdate(container_another_driver.lap_panel);
                    RenderActive.HideUpdate(container_another_driver.car_panel);
                    RenderActive.HideUpdate(container_another_driver.push_panel);
                    RenderActive.HideUpdate(container_another_driver.strategy_panel);

                    container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                    container_another_driver.open = false;
                }
            }
            else
            {
                // Another tab is selected: the strip stays raised and the panels are swapped. No
                // animation plays because the strip is already up.
                RenderActive.HideUpdate(button_description);
                if (GameDirector.gameDirector.isMobile)
                {
                    RenderActive.HideUpdate(lap_panel);
                    lap_tab.image.color = new Color(1, 1, 1, 1);
                }
                RenderActive.ShowUpdate(car_panel);
                RenderActive.HideUpdate(push_panel);
                RenderActive.HideUpdate(strategy_panel);

                // Marks the car tab as selected so the next click on it takes the closing branch.
                car_tab.image.color = new Color(1, 1, 1, 0);
                strategy_tab.image.color = new Color(1, 1, 1, 1);
                radio_tab.image.color = new Color(1, 1, 1, 1);

                open = true;

                if (GameDirector.gameDirector.isMobile)
                {
                    // The paired strip shows the same car panel. Its position is left unchanged
                    // here, as it is for this strip.
                    RenderActive.HideUpdate(container_another_driver.button_description);

                    RenderActive.HideUpdate(container_another_driver.lap_panel);
                    RenderActive.ShowUpdate(container_another_driver.car_panel);
                    RenderActive.HideUpdate(container_another_driver.push_panel);
                    RenderActive.HideUpdate(container_another_driver.strategy_panel);

                    container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.car_tab.image.color = new Color(1, 1, 1, 0);
                    container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                    container_another_driver.open = true;
                }
            }
        }
        else
        {
            // The strip is closed: it is raised through the animator on desktop and through
            // targetPos on mobile.
            if (!GameDirector.gameDirector.isMobile)
                animator.Play("LOWERED_HIGHER");
            targetPos = loweredPos + new Vector2(0, height);

            RenderActive.HideUpdate(button_description);
            if (GameDirector.gameDirector.isMobile)
            {
                RenderActive.HideUpdate(lap_panel);
                lap_tab.image.color = new Color(1, 1, 1, 1);
            }
            RenderActive.ShowUpdate(car_panel);
            RenderActive.HideUpdate(push_panel);
            RenderActive.HideUpdate(strategy_panel);

            car_tab.image.color = new Color(1, 1, 1, 0);
            strategy_tab.image.color = new Color(1, 1, 1, 1);
            radio_tab.image.color = new Color(1, 1, 1, 1);

            open = true;

            // Mirroring happens only on mobile; on desktop the paired strip keeps its own state.
            if (GameDirector.gameDirector.isMobile)
            {
                container_another_driver.targetPos = loweredPos + new Vector2(0, height);
                container_another_driver.transform.parent.GetComponent<RectTransform>().anchoredPosition = loweredPos + new Vector2(0, height);

                RenderActive.HideUpdate(container_another_driver.button_description);

                RenderActive.HideUpdate(container_another_driver.lap_panel);
                RenderActive.ShowUpdate(container_another_driver.car_panel);
                RenderActive.HideUpdate(container_another_driver.push_panel);
                RenderActive.HideUpdate(container_another_driver.strategy_panel);

                container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                container_another_driver.car_tab.image.color = new Color(1, 1, 1, 0);
                container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                container_another_driver.open = true;
            }
        }
    }

    /// <summary>
    /// Mirrors CarTabClick step for step. The only difference is that this tab reveals push_panel
    /// and marks strategy_tab as selected.
    /// </summary>
    private void StrategyTabClick()
    {
        if (open)
        {
            // The strategy tab is currently selected, so this click lowers the strip and clears
            // every tab.
            if (strategy_tab.image.color.a == 0)
            {
                if (!GameDirector.gameDirector.isMobile)
                    animator.Play("HIGHER_LOWERED");
                targetPos = loweredPos;

                RenderActive.ShowUpdate(button_description);

                if (GameDirector.gameDirector.isMobile)
                {
                    RenderActive.HideUpdate(lap_panel);
                    lap_tab.image.color = new Color(1, 1, 1, 1);
                }
                RenderActive.HideUpdate(car_panel);
                RenderActive.HideUpdate(push_panel);
                RenderActive.HideUpdate(strategy_panel);

                car_tab.image.color = new Color(1, 1, 1, 1);
                strategy_tab.image.color = new Color(1, 1, 1, 1);
                radio_tab.image.color = new Color(1, 1, 1, 1);

                open = false;

                if (GameDirector.gameDirector.isMobile)
                {
                    container_another_driver.targetPos = loweredPos;
                    container_another_driver.transform.parent.GetComponent<RectTransform>().anchoredPosition = loweredPos;

                    RenderActive.ShowUpdate(container_another_driver.button_description);

                    RenderActive.HideUpdate(container_another_driver.lap_panel);
                    RenderActive.HideUpdate(container_another_driver.car_panel);
                    RenderActive.HideUpdate(container_another_driver.push_panel);
                    RenderActive.HideUpdate(container_another_driver.strategy_panel);

                    container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                    container_another_driver.open = false;
                }
            }
            else
            {
                RenderActive.HideUpdate(button_description);
                if (GameDirector.gameDirector.isMobile)
                {
                    RenderActive.HideUpdate(lap_panel);
                    lap_tab.image.color = new Color(1, 1, 1, 1);
                }
                RenderActive.HideUpdate(car_panel);
                // This tab's content is push_panel; strategy_panel belongs to the radio tab.
                RenderActive.ShowUpdate(push_panel);
                RenderActive.HideUpdate(strategy_panel);

                car_tab.image.color = new Color(1, 1, 1, 1);
                strategy_tab.image.color = new Color(1, 1, 1, 0);
                radio_tab.image.color = new Color(1, 1, 1, 1);

                open = true;

                if (GameDirector.gameDirector.isMobile)
                {
                    RenderActive.HideUpdate(container_another_driver.button_description);

                    RenderActive.HideUpdate(container_another_driver.lap_panel);
                    RenderActive.HideUpdate(container_another_driver.car_panel);
                    RenderActive.ShowUpdate(container_another_driver.push_panel);
                    RenderActive.HideUpdate(container_another_driver.strategy_panel);

                    container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 0);
                    container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                    container_another_driver.open = true;
                }
            }
        }
        else
        {
            if (!GameDirector.gameDirector.isMobile)
                animator.Play("LOWERED_HIGHER");
            targetPos = loweredPos + new Vector2(0, height);

            RenderActive.HideUpdate(button_description);
            if (GameDirector.gameDirector.isMobile)
            {
                RenderActive.HideUpdate(lap_panel);
                lap_tab.image.color = new Color(1, 1, 1, 1);
            }
            RenderActive.HideUpdate(car_panel);
            RenderActive.ShowUpdate(push_panel);
            RenderActive.HideUpdate(strategy_panel);

            car_tab.image.color = new Color(1, 1, 1, 1);
            // Alpha 0 records the selection that the next click on this tab checks.
            strategy_tab.image.color = new Color(1, 1, 1, 0);
            radio_tab.image.color = new Color(1, 1, 1, 1);

            open = true;

            if (GameDirector.gameDirector.isMobile)
            {
                container_another_driver.targetPos = loweredPos + new Vector2(0, height);
                container_another_driver.transform.parent.GetComponent<RectTransform>().anchoredPosition = loweredPos + new Vector2(0, height);

                RenderActive.HideUpdate(container_another_driver.button_description);

                RenderActive.HideUpdate(container_another_driver.lap_panel);
                RenderActive.HideUpdate(container_another_driver.car_panel);
                RenderActive.ShowUpdate(container_another_driver.push_panel);
                RenderActive.HideUpdate(container_another_driver.strategy_panel);

                container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 0);
                container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                container_another_driver.open = true;
            }
        }
    }

    /// <summary>
    /// Mirrors CarTabClick; this tab reveals strategy_panel and marks radio_tab as selected.
    /// </summary>
    private void RadioTabClick()
    {
        if (open)
        {
            // The radio tab is already selected, so the click closes the strip.
            if (radio_tab.image.color.a == 0)
            {
                if (!GameDirector.gameDirector.isMobile)
                    animator.Play("HIGHER_LOWERED");
                targetPos = loweredPos;

                RenderActive.ShowUpdate(button_description);

                if (GameDirector.gameDirector.isMobile)
                {
                    RenderActive.HideUpdate(lap_panel);
                    lap_tab.image.color = new Color(1, 1, 1, 1);
                }
                RenderActive.HideUpdate(car_panel);
                RenderActive.HideUpdate(push_panel);
                RenderActive.HideUpdate(strategy_panel);

                car_tab.image.color = new Color(1, 1, 1, 1);
                strategy_tab.image.color = new Color(1, 1, 1, 1);
                radio_tab.image.color = new Color(1, 1, 1, 1);

                open = false;

                if (GameDirector.gameDirector.isMobile)
                {
                    container_another_driver.targetPos = loweredPos;
                    container_another_driver.transform.parent.GetComponent<RectTransform>().anchoredPosition = loweredPos;

                    RenderActive.ShowUpdate(container_another_driver.button_description);

                    RenderActive.HideUpdate(container_another_driver.lap_panel);
                    RenderActive.HideUpdate(container_another_driver.car_panel);
                    RenderActive.HideUpdate(container_another_driver.push_panel);
                    RenderActive.HideUpdate(container_another_driver.strategy_panel);

                    container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 1);

                    container_another_driver.open = false;
                }
            }
            else
            {
                RenderActive.HideUpdate(button_description);
                if (GameDirector.gameDirector.isMobile)
                {
                    RenderActive.HideUpdate(lap_panel);
                    lap_tab.image.color = new Color(1, 1, 1, 1);
                }
                RenderActive.HideUpdate(car_panel);
                RenderActive.HideUpdate(push_panel);
                // The radio tab shows strategy_panel, not push_panel.
                RenderActive.ShowUpdate(strategy_panel);

                car_tab.image.color = new Color(1, 1, 1, 1);
                strategy_tab.image.color = new Color(1, 1, 1, 1);
                // Marks radio as selected so that a repeat click lowers the strip.
                radio_tab.image.color = new Color(1, 1, 1, 0);

                open = true;

                if (GameDirector.gameDirector.isMobile)
                {
                    RenderActive.HideUpdate(container_another_driver.button_description);

                    RenderActive.HideUpdate(container_another_driver.lap_panel);
                    RenderActive.HideUpdate(container_another_driver.car_panel);
                    RenderActive.HideUpdate(container_another_driver.push_panel);
                    RenderActive.ShowUpdate(container_another_driver.strategy_panel);

                    container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                    container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 0);

                    container_another_driver.open = true;
                }
            }
        }
        else
        {
            // Opening on the radio tab from closed: the animator raises the strip on desktop, and
            // targetPos does so on mobile.
            if (!GameDirector.gameDirector.isMobile)
                animator.Play("LOWERED_HIGHER");
            targetPos = loweredPos + new Vector2(0, height);

            RenderActive.HideUpdate(button_description);
            if (GameDirector.gameDirector.isMobile)
            {
                RenderActive.HideUpdate(lap_panel);
                lap_tab.image.color = new Color(1, 1, 1, 1);
            }
            RenderActive.HideUpdate(car_panel);
            RenderActive.HideUpdate(push_panel);
            RenderActive.ShowUpdate(strategy_panel);

            car_tab.image.color = new Color(1, 1, 1, 1);
            strategy_tab.image.color = new Color(1, 1, 1, 1);
            radio_tab.image.color = new Color(1, 1, 1, 0);

            open = true;

            if (GameDirector.gameDirector.isMobile)
            {
                container_another_driver.targetPos = loweredPos + new Vector2(0, height);
                container_another_driver.transform.parent.GetComponent<RectTransform>().anchoredPosition = loweredPos + new Vector2(0, height);

                RenderActive.HideUpdate(container_another_driver.button_description);

                RenderActive.HideUpdate(container_another_driver.lap_panel);
                RenderActive.HideUpdate(container_another_driver.car_panel);
                RenderActive.HideUpdate(container_another_driver.push_panel);
                RenderActive.ShowUpdate(container_another_driver.strategy_panel);

                container_another_driver.lap_tab.image.color = new Color(1, 1, 1, 1);
                container_another_driver.car_tab.image.color = new Color(1, 1, 1, 1);
                container_another_driver.strategy_tab.image.color = new Color(1, 1, 1, 1);
                container_another_driver.radio_tab.image.color = new Color(1, 1, 1, 0);

                container_another_driver.open = true;
            }
        }
    }

    /// <summary>
    /// On mobile only, each frame moves the parent by deltaTime * 10 of the remaining distance to
    /// targetPos. At 60 fps the factor is about 0.167, so roughly a sixth of the remaining gap is
    /// closed each frame. The motion slows as it nears the target and does not land on it exactly
    /// within a finite number of frames. If deltaTime exceeds 0.1, Vector2.Lerp clamps the factor
    /// to 1 and the parent lands on the target that frame.
    /// </summary>
    private void Update()
    {
        // The parent RectTransform is what moves, not this object, and it is looked up again every
        // frame.
        if (GameDirector.gameDirector.isMobile)
            transform.parent.GetComponent<RectTransform>().anchoredPosition =
                Vector2.Lerp(transform.parent.GetComponent<RectTransform>().anchoredPosition, targetPos, Time.deltaTime * 10);
    }
}
