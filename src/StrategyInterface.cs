/*
 * Drives one driver's strategy panel. It builds one UI slot per stint from a prefab, slides a
 * container so that one slot fills the visible parent, and keeps tyre buttons, fuel text and lap
 * estimates in step with the car's Strategy. The car is found on every call through the parent
 * ViewerManager's track using carId. Update refreshes the laps-left text each frame and switches
 * the pit-now button only when the car's driving mode or pit request changes. addStint must create
 * a stint's slot before changeFuel, changeTyre or updateStrategy touch that stint number, because
 * they index the per-stint dictionaries directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class StrategyInterface: MonoBehaviour 
{

    public int id;
    public int carId;
    /// <summary>
    /// stint_number is the stint the car is running; see_stint_id is the stint the user is looking
    /// at. seeStintId moves only the second, while set_stint_id moves both.
    /// </summary>
    public int stint_number = 1;
    public int see_stint_id = 1;
    public Dictionary<int, GameObject> stints;
    public Dictionary<int, Text> pitStopInText;
    public Dictionary<int, Text> nextStintStopInText;
    public Text pitNowText;
    public Dictionary<int, Text> tyreTypeText;
    public Dictionary<int, Text> tyreTypeDesc;
    public Dictionary<int, Text> fuelAmountText;
    public Text fuelAmountQSText;
    /// <summary>
    /// Planned litres per stint, kept as a number apart from the text. estimateLapsLeft reads it,
    /// so it must hold the stint's key before any estimate is drawn.
    /// </summary>
    public Dictionary<int, int> fuelAmount;
    public Dictionary<int, Transform> tyreSelectionPanel;
    public Dictionary<int, Text> tyre_info;
    public Dictionary<int, Transform> stint_text;
    public GameObject associatedPanel;
    public GameObject[] visualObjects;
    public GameObject[] blockerObjects;
    public GameObject sync;
    public Transform stint_container;
    public GameObject info_tyre_go;
    public GameObject info_lap_go;
    /// <summary>
    /// While true, Update stops overwriting the viewed stint's estimated-laps text each frame.
    /// </summary>
    public bool fuelChanged;

    public bool booted;

    /// <summary>
    /// These hold what was seen on the previous frame, so Update changes the pit-now button only
    /// when the driving mode or the pit request actually changes.
    /// </summary>
    public bool car_pit_last = false;
    public Car.DrivingMode last_driving_mode;

    public Button prev_stint;
    public Button next_stint;

    /// <summary>
    /// On mobile, prev/next navigation is mirrored into this other panel so both panels show the
    /// same stint number.
    /// </summary>
    public StrategyInterface anotherDriverStrat;

    /// <summary>
    /// The dictionaries are created here so that addStint can fill them. Both arrows start disabled
    /// and are only enabled later by seeStintId or set_stint_id, once the stint slots exist.
    /// </summary>
    public void Awake()
    {
        stints = new Dictionary<int, GameObject>();
        pitStopInText = new Dictionary<int, Text>();
        nextStintStopInText = new Dictionary<int, Text>();
        tyreTypeText = new Dictionary<int, Text>();
        tyreTypeDesc = new Dictionary<int, Text>();
        fuelAmountText = new Dictionary<int, Text>();
        tyre_info = new Dictionary<int, Text>();
        fuelAmount = new Dictionary<int, int>();
        tyreSelectionPanel = new Dictionary<int, Transform>();
        stint_text = new Dictionary<int, Transform>(); 

        prev_stint.interactable = false;
        next_stint.interactable = false;

        prev_stint.onClick.AddListener(() =>
        {
            prevStint();
        });

        next_stint.onClick.AddListener(() =>
        {
            nextStint();
        });
    }

    /// <summary>
    /// seeStintId ignores numbers with no slot, so pressing at either end changes nothing. The
    /// linked panel is moved first, and it ignores the number too if it lacks that stint.
    /// </summary>
    public void prevStint() {
        if (GameDirector.gameDirector.isMobile && anotherDriverStrat != null) {
            anotherDriverStrat.seeStintId(see_stint_id - 1);
        }    
        seeStintId(see_stint_id - 1);
    }

    public void nextStint() {
        if (GameDirector.gameDirector.isMobile && anotherDriverStrat != null)
        {
            anotherDriverStrat.seeStintId(see_stint_id + 1);
        }        
        seeStintId(see_stint_id + 1);
    }

    /// <summary>
    /// Scrolls the view to one stint without changing the running stint. With currentStint true,
    /// the argument is replaced by stint_number, which jumps back to the running stint.
    /// </summary>
    public void seeStintId(int stint_id,bool currentStint = false)
    {
        if (currentStint) {
            stint_id = stint_number;
        }
        if (stints.ContainsKey(stint_id))
        {
            int width;
            if (GameDirector.gameDirector.device == GameDirector.DEVICE.TABLET)
            {
                // Both device branches compute the same offsets. For example, with a parent 400
                // wide, 3 slots and stint 2, the left offset is -400 and the right offset is
                // (3-2)*400 = 400, so the container is 1200 wide and slot 2 sits over the parent.
                width = (stint_id - 1) * Mathf.RoundToInt(stint_container.parent.GetComponent<RectTransform>().rect.width);
                stint_container.GetComponent<RectTransform>().offsetMax = new Vector2((stint_container.transform.childCount - stint_id) * stint_container.parent.GetComponent<RectTransform>().rect.width, stint_container.GetComponent<RectTransform>().offsetMin.y);
            }
            else {
                width = (stint_id - 1) * Mathf.RoundToInt(stint_container.parent.GetComponent<RectTransform>().rect.width);
                stint_container.GetComponent<RectTransform>().offsetMax = new Vector2((stint_container.transform.childCount - stint_id) * stint_container.parent.GetComponent<RectTransform>().rect.width, stint_container.GetComponent<RectTransform>().offsetMin.y);
            }
            stint_container.GetComponent<RectTransform>().offsetMin = new Vector2(-width, stint_container.GetComponent<RectTransform>().offsetMin.y);
            
            see_stint_id = stint_id;

            if (stint_id == 1)
            {
                prev_stint.interactable = false;
            }
            else
            {
                prev_stint.interactable = true;
            }

            if (stints.ContainsKey(stint_id + 1))
            {
                next_stint.interactable = true;
            }
            else {
                next_stint.interactable = false;
            }

            // The first blocker object is shown with its Image enabled only while the user views a
            // stint earlier than the running one.
            if (see_stint_id < stint_number)
            {
                RenderActive.ShowUpdate(blockerObjects[0]);
                blockerObjects[0].GetComponent<Image>().enabled = true;
            }
            else
            {
                RenderActive.Hide(blockerObjects[0]);
                blockerObjects[0].GetComponent<Image>().enabled = false;
            }
            
            // The running stint shows its pit-stop countdown text in place of its "stint N" label;
            // every other stint shows the label.
            if (stint_id == stint_number)
            {
                RenderActive.Hide(stint_text[stint_id].gameObject);
                RenderActive.Show(pitStopInText[stint_id].gameObject);
                
            }
            else
            {
                RenderActive.Show(stint_text[stint_id].gameObject);
                RenderActive.Hide(pitStopInText[stint_id].gameObject);
            }
        }
    }

    /// <summary>
    /// Sets the running stint and scrolls to it, with the same offsets as seeStintId. It does
    /// nothing for a number that has no slot yet.
    /// </summary>
    public void set_stint_id(int stint_id)
    {
        if (stints.ContainsKey(stint_id))
        {
            stint_number = stint_id;
            see_stint_id = stint_id;
            int width;
            if (GameDirector.gameDirector.device == GameDirector.DEVICE.TABLET)
            {
                width = (stint_id - 1) * Mathf.RoundToInt(stint_container.parent.GetComponent<RectTransform>().rect.width);
                stint_container.GetComponent<RectTransform>().offsetMax = new Vector2((stint_container.transform.childCount - stint_id) * stint_container.parent.GetComponent<RectTransform>().rect.width, stint_container.GetComponent<RectTransform>().offsetMin.y);
            }
            else
            {
                width = (stint_id - 1) * Mathf.RoundToInt(stint_container.parent.GetComponent<RectTransform>().rect.width);
                stint_container.GetComponent<RectTransform>().offsetMax = new Vector2((stint_container.transform.childCount - stint_id) * stint_container.parent.GetComponent<RectTransform>().rect.width, stint_container.GetComponent<RectTransform>().offsetMin.y);
            }
            // Here the x position is set through anchoredPosition, whereas seeStintId sets it
            // through offsetMin.
            stint_container.GetComponent<RectTransform>().anchoredPosition = new Vector2(-width, stint_container.GetComponent<RectTransform>().offsetMin.y);

            if (stint_id == 1)
            {
                prev_stint.interactable = false;
            }
            else
            {
                prev_stint.interactable = true;
            }

            if (stints.ContainsKey(stint_id + 1))
            {
                next_stint.interactable = true;
            }
            else
            {
                next_stint.interactable = false;
            }

            if (stint_id == stint_number)
            {
                RenderActive.Hide(stint_text[stint_id].gameObject);
                RenderActive.Show(pitStopInText[stint_id].gameObject);

            }
            else
            {
                RenderActive.Show(stint_text[stint_id].gameObject);
                RenderActive.Hide(pitStopInText[stint_id].gameObject);
            }
        }
    }

    /// <summary>
    /// Builds a slot from the device's prefab, records references to its text and panel children by
    /// path, and parents it under stint_container. A number that already has a slot returns at
    /// once, so the later Add calls never meet a duplicate key through this path.
    /// </summary>
    public void addStint(int stint_id, Strategy.Stint stint, bool driver2)
    {
        if (stints.ContainsKey(stint_id))
        {
            return;
        }

        GameObject newStint;

        if (GameDirector.gameDirector.device == GameDirector.DEVICE.TABLET) {
            newStint = (GameObject)GameObject.Instantiate(Resources.Load("MOBILE_RESOURCES/STINT_CONTAINER_MOBILE"));
        }
        else {
            newStint = (GameObject)GameObject.Instantiate(Resources.Load("STINT_CONTAINER_WEB"));
        }

        newStint.name = "STINT_" + stint_id;
        var container = newStint.transform.Find("CONTAINER");
        pitStopInText.Add(stint_id, container.Find("PITSTOP_IN_TEXT").GetComponent<Text>());
        nextStintStopInText.Add(stint_id, container.Find("ESTIMATED_LAPS/ESTIMATED_LAPS").GetComponent<Text>());
        container.Find("ESTIMATED_LAPS").GetComponent<Text>().text = Translations._translate.getTranslation("ESTIMATED_LAPS");
        container.Find("FUEL_LITRES").GetComponent<Text>().text = Translations._translate.getTranslation("FUEL_LITRES");
        tyreTypeText.Add(stint_id, container.Find("TYRE_TYPE").GetComponent<Text>());
        tyreTypeDesc.Add(stint_id, container.Find("TYRE_TYPE_DESCRIPTION").GetComponent<Text>());
        tyreSelectionPanel.Add(stint_id, container.Find("TYRE_SELECTION_PANEL"));
        fuelAmountText.Add(stint_id, container.Find("FUEL_PANEL/FUEL_AMOUNT").GetComponent<Text>());


        // Every stint stores the same shared label, found under the container's parent rather than
        // inside the new slot.
        tyre_info.Add(stint_id, stint_container.parent.transform.Find("INFO_TYRE_LABEL").GetComponent<Text>());

        stint_text.Add(stint_id, container.Find("STINT_NUMBER"));
        Text stintLabel = stint_text[stint_id].GetComponent<Text>();
        stintLabel.text = Translations._translate.getTranslation("TYRE_STINT") + " " + stint_id;
        RenderActive.Show(stint_text[stint_id].gameObject);
        RenderActive.Hide(pitStopInText[stint_id].gameObject);
        
        StrategyRelay relay = newStint.GetComponent<StrategyRelay>();
        relay.m_driver2 = driver2;
        relay.stint_id = stint_id;

        // fuelAmount must hold the stint before changeFuel and changeTyre run, because both redraw
        // the estimate through estimateLapsLeft, which reads fuelAmount[stint_id].
        fuelAmount.Add(stint_id, stint.getFuelLitres());
        newStint.transform.SetParent(stint_container);
        newStint.transform.localScale = Vector3.one;
        stints.Add(stint_id, newStint);

        changeFuel(stint_id, stint.getFuelLitres());
        changeTyre(stint_id, stint.getTyreType());

        int actual_width = 0;

        // On tablet, the right offset is widened to the new child count so the new slot has room;
        // the web branch sets no offset here.
        if (GameDirector.gameDirector.device == GameDirector.DEVICE.TABLET)
        {
            actual_width = (stint_id - 1) * Mathf.RoundToInt(stint_container.parent.GetComponent<RectTransform>().rect.width); 
            stint_container.GetComponent<RectTransform>().offsetMax = new Vector2((stint_container.transform.childCount - stint_id) * stint_container.parent.GetComponent<RectTransform>().rect.width, stint_container.GetComponent<RectTransform>().offsetMin.y);
        }
        else
        {
            if (stint_id > 4)
            {
                actual_width = (stint_id - 1) * Mathf.RoundToInt(stint_container.parent.GetComponent<RectTransform>().rect.width);    
            }
        }
    }

    /// <summary>
    /// A carId of 0 or -1 means no car is attached.
    /// </summary>
    public bool isSet()
    {
        return carId != -1 && carId != 0;
    }

    /// <summary>
    /// With a car attached, the strategy widgets are shown and the blockers hidden; without one,
    /// the reverse. Both info tooltips are hidden either way.
    /// </summary>
    public void show()
    {
        if (isSet())
        {
            foreach (GameObject go in visualObjects)
            {
                RenderActive.ShowUpdate(go);
            }
            foreach (GameObject go in blockerObjects)
            {
                RenderActive.HideUpdate(go);
            }
        }
        else
        {
            foreach (GameObject go in visualObjects)
            {
                RenderActive.HideUpdate(go);
            }
            foreach (GameObject go in blockerObjects)
            {
                RenderActive.ShowUpdate(go);
            }
        }

        show_tyre_info(false);
        show_lap_info(false);

        RenderActive.ShowUpdate(associatedPanel);
    }

    public void disableSync() {
    }

    public void enableSync()
    {
    }

    /// <summary>
    /// Records the car's current driving mode, so Update does not react to the mode the car already
    /// had. It then loads the Strategy's next stint, whose slot must already exist through
    /// addStint, because updateStrategy indexes the text dictionaries by that number.
    /// </summary>
    public void setCar(int carID)
    {
        this.carId = carID;
        Track track = transform.parent.GetComponent<ViewerManager>().m_track.GetComponent<TrackObject>().m_track;

        Car car = track.getCar(carId);
        last_driving_mode = car.getDrivingMode();
        updateStrategy(car.getStrategy().getNextStintNum(), false);
    }

    public void updateDriverID(int driverId)
    {
        this.id = driverId;
    }

    /// <summary>
    /// With manual_update false, the slot's fuel and tyre are overwritten from the car's stored
    /// stint. With true, the user's edits on screen are kept and only the running stint is moved.
    /// set_stint_id runs even when the Strategy has no such stint, and does nothing if the slot is
    /// missing.
    /// </summary>
    public void updateStrategy(int stintNumber, bool manual_update)
    {
        Track track = transform.parent.GetComponent<ViewerManager>().m_track.GetComponent<TrackObject>().m_track;
        if (track != null)
        {
            Car car = track.getCar(carId);
            if (car != null)
            {
                Strategy strategy = car.getStrategy();
                if (strategy != null)
                {
                    Strategy.Stint stint = strategy.getStint(stintNumber);
                    if (stint != null && !manual_update)
                    {
                        fuelAmountText[stintNumber].text = "" + stint.getFuelLitres();
                        fuelAmount[stintNumber] = stint.getFuelLitres();
                        changeTyre(stintNumber, stint.getTyreType());
                        if (carPanel.gameObject.activeSelf)
                        {
                            fuelAmountQSText.text = "<color=\"#5f9949\">" + stint.getFuelLitres().ToString("F0") + "</color> (" + carPanel.estimateLapsLeft().ToString("F1") + " " + Translations._translate.getTranslation("LAPS_TEXT") + ")";
                        }
                    }
                    set_stint_id(stintNumber);
                }
            }
        }

    }

    /// <summary>
    /// Uses the fuel actually in the car, while estimateLapsLeft uses the litres planned for a
    /// stint.
    /// </summary>
    private float currentLapsLeft()
    {
        Track track = transform.parent.GetComponent<ViewerManager>().m_track.GetComponent<TrackObject>().m_track;
        if (track != null)
        {
            Car car = track.getCar(carId);
            if (car != null)
            {
                float fuelAmount = car.getFuelLitres();
                // fuelPerLap is negated, so consumption is stored as a negative number; as in
                // estimateLapsLeft, a zero or positive rate is taken as 0.3 litres per lap. Example:
                // 30 litres at -2.5 per lap gives 12.0 laps.
                float fuelPerLap = car.fuelPerLap >= 0 ? 0.3f : -car.fuelPerLap;
                float fuelPerLapNonZero = fuelPerLap != 0 ? fuelPerLap : 0.1f;
                float lapsLeft = fuelAmount / fuelPerLapNonZero;
                return lapsLeft;
            }
        }
        return 0;
    }

    /// <summary>
    /// Same rate rule as currentLapsLeft but applied to planned litres. For example, 45 planned
    /// litres at fuelPerLap -3 gives 15.0 laps, and at fuelPerLap 0 the 0.3 fallback gives 150.0.
    /// It returns 0 when track or car is missing or stint_number is 0, and throws if stintId has no
    /// fuelAmount entry.
    /// </summary>
    private float estimateLapsLeft(int stintId)
    {
        Track track = transform.parent.GetComponent<ViewerManager>().m_track.GetComponent<TrackObject>().m_track;
        if (track != null)
        {
            Car car = track.getCar(carId);
            if (car != null && stint_number != 0)
            {
                float fuelAmount = this.fuelAmount[stintId];
                float fuelPerLap = car.fuelPerLap >= 0 ? 0.3f : -car.fuelPerLap ;

                float fuelPerLapNonZero = fuelPerLap != 0 ? fuelPerLap : 0.1f;
                float lapsLeft = fuelAmount / fuelPerLapNonZero;
                return lapsLeft;
            }
        }
        return 0;
    }

    /// <summary>
    /// Child i of the stint's tyre panel stands for tyre type i + 1, so the six children cover
    /// types 1 to 6. The chosen one is made non-interactable to mark the selection, and the panel
    /// must have at least six children.
    /// </summary>
    public void changeTyre(int stintNumber, int tyreChosen)
    {
        for (int i = 0; i <= 5; i++)
        {
            Button go = tyreSelectionPanel[stintNumber].GetChild(i).gameObject.GetComponent<Button>();
            if (tyreChosen == i + 1)
            {
                go.interactable = false;
            }
            else
            {
                go.interactable = true;
            }
        }

        string info = string.Empty;
        string desc = string.Empty;

        // Types 0 and 1 both show the SS texts. A value outside 0 to 6 leaves both texts empty.
        switch (tyreChosen)
        {
            case 0:
                info=Translations._translate.getTranslation("INFO_TYRE_TEXT_SS");
                desc = Translations._translate.getTranslation("INFO_TYRE_DESC_SS");
                break;
            case 1:
                info = Translations._translate.getTranslation("INFO_TYRE_TEXT_SS");
                desc = Translations._translate.getTranslation("INFO_TYRE_DESC_SS");
                break;
            case 2:
                info = Translations._translate.getTranslation("INFO_TYRE_TEXT_S");
                desc = Translations._translate.getTranslation("INFO_TYRE_DESC_S");
                break;
            case 3:
                info = Translations._translate.getTranslation("INFO_TYRE_TEXT_M");
                desc = Translations._translate.getTranslation("INFO_TYRE_DESC_M");
                break;
            case 4:
                info = Translations._translate.getTranslation("INFO_TYRE_TEXT_H");
                desc = Translations._translate.getTranslation("INFO_TYRE_DESC_H");
                break;
            case 5:
                info = Translations._translate.getTranslation("INFO_TYRE_TEXT_I");
                desc = Translations._translate.getTranslation("INFO_TYRE_DESC_I");
                break;
            case 6:
                info = Translations._translate.getTranslation("INFO_TYRE_TEXT_W");
                desc = Translations._translate.getTranslation("INFO_TYRE_DESC_W");
                break;
        }

        // The estimated-laps text is redrawn here too, so a tyre change refreshes it.
        tyreTypeText[stintNumber].text = info;
        tyreTypeDesc[stintNumber].text = desc;
        nextStintStopInText[stintNumber].text = "" + estimateLapsLeft(stintNumber).ToString("F1");

    }

    /// <summary>
    /// Updates the shown and stored litres, then redraws the lap estimate. The quick-summary text
    /// is rewritten only while the car panel is active.
    /// </summary>
    public void changeFuel(int stintNumber, int fuelLitres)
    { 
        fuelAmountText[stintNumber].text = "" + fuelLitres;
        fuelAmount[stintNumber] = fuelLitres;
        nextStintStopInText[stintNumber].text = "" + estimateLapsLeft(stintNumber).ToString("F1");
        if (carPanel.gameObject.activeSelf)
        {
            fuelAmountQSText.text = "<color=\"#5f9949\">" + fuelLitres.ToString("F0") + "</color> (" + estimateLapsLeft(stintNumber).ToString("F1") + " " + Translations._translate.getTranslation("LAPS_TEXT") + ")";
        }
    }

    /// <summary>
    /// The tooltip is moved to the mouse position even when it is being hidden.
    /// </summary>
    public void show_tyre_info(bool show)
    {
        info_tyre_go.SetActive(show);
        info_tyre_go.transform.position = Input.mousePosition;
    }

    public void show_lap_info(bool show)
    {
        info_lap_go.SetActive(show);
        info_lap_go.transform.position = Input.mousePosition;
    }

    public CarPanel carPanel;

    /// <summary>
    /// Returns at once when carId is 0; a carId of -1 still goes on to the track lookup. Everything
    /// below runs only while the car, its Strategy and a stored stint for the viewed number all
    /// exist.
    /// </summary>
    private void Update()
    {
        if (carId == 0)
        {
            return;
        }

        Track track = transform.parent.GetComponent<ViewerManager>().m_track.GetComponent<TrackObject>().m_track;
        if (track != null)
        {
            Car car = track.getCar(carId);
            if (car != null && car.getStrategy() != null && car.getStrategy().getStint(see_stint_id) != null)
            {
                string pitStopText = Translations._translate.getTranslation("PITSTOP_IN_TEXT");
                string lapsPlaceholder = "{LAPS}";
                // The {LAPS} placeholder is replaced by an opening colour tag plus the car's
                // current laps left. The "</color>" appended to the translated text closes that
                // tag.
                pitStopInText[see_stint_id].text = Regex.Replace(pitStopText + "</color>", lapsPlaceholder, "<color=#477337FF>" + currentLapsLeft().ToString("F1"));
                if (!fuelChanged)
                {
                    nextStintStopInText[see_stint_id].text = "" + estimateLapsLeft(see_stint_id).ToString("F1");
                }

                // The search includes inactive objects and takes the first match, which is the
                // nearest Button at or above the pit-now text.
                Button[] pitNowButtons = pitNowText.transform.GetComponentsInParent<Button>(true);
                Button pitNowButton = pitNowButtons[0];

                // Entering or leaving the pit disables the button and shows the pit-in text. Other
                // mode changes only update last_driving_mode and leave the button as it was.
                if (car.getDrivingMode() != last_driving_mode)
                {
                    if (car.getDrivingMode() == Car.DrivingMode.CAR_ENTERINGPIT || car.getDrivingMode() == Car.DrivingMode.CAR_EXITINGPIT)
                    {
                        pitNowText.text = "<color=#000000>" + Translations._translate.getTranslation("PIT_NOW_TEXT_PITIN") + "</color>";
                        pitNowButton.interactable = false;
                    }
                    last_driving_mode = car.getDrivingMode();
                }

                // A new pit request shows the cancel text and a withdrawn request shows pit-now
                // text; both paths re-enable the button.
                if (car.goToPits != car_pit_last)
                {
                    if (car.goToPits)
                    {
                        pitNowText.text = Translations._translate.getTranslation("PIT_NOW_TEXT_CANCEL");
                        pitNowButton.interactable = true;
                    }
                    else
                    {
                        pitNowText.text = Translations._translate.getTranslation("PIT_NOW_TEXT_PITNOW");
                        pitNowButton.interactable = true;
                    }
                    car_pit_last = car.goToPits;
                }
            }
        }
    }
}
