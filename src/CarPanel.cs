using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarPanel : MonoBehaviour {
    public Car car_class; //Car class is used to gather info to display on HUD

    //
    //vartious carbody parts
    //
    public Image car_body;
    public Image car_frontwing;
    public Image car_rearwing;
    public Image[] car_tyres;

    public Text[] gears; //current gear text of HUD
    public Image throttle_image; //throttle bar of HUD
    public Image brake_image; //brake bar of HUD
    public Image drs_image; //drs light image of HUD

    public Text speed; //text for speed

    public Text tyre_value; //text for tyre condition of HUD
    public Text engine_value; //text for engine condition of HUD
    public Text car_value;  //text for chassis condition of HUD

    //
    //text labels of conditions of each part of the car
    //
    public Text tyre_text;
    public Text engine_text; 
    public Text car_text;

    //
    //values for car wear and use per lap
    //
    public Text tyre_wear_value; 
    public Text fuel_use_value;
    public Text car_wear_value;
    public bool updatingTyres = false; //stops tyre selection from changing while pitting

    public Image kers_image; //KERS filling bar of HUD
    public GameObject tyreSelectionPanel;

    public int times = 0; //how many times tyres have been updated
    bool car_pit_last = false;

    public Text pitNowText;
    public Text pitStopIn;
    public Text fuelAmount;
    public Text driverName;
    public Text teamName;
    public Image teamColor;
    public Text driverNumber;

    public StrategyRelay relay;
    public int lastStint = 0;

    bool fuelUpdatedFirstTime = false;

    Car.DrivingMode last_driving_mode = Car.DrivingMode.CAR_READY;

    //change target car
    public void changeCarClass(Car carclass) {
        car_class = carclass;
    }

    //when tyres are swapped this function is called. it increments the times variables so it can be used in the stopUpdating coroutine
    public void tyresUpdating() {
        updatingTyres = true;
        times++;
        // The coroutine is started by name so times can be passed in; each call records its own
        // count and compares it with times when the wait is over.
        StartCoroutine("stopUpdating", times);
    }

    //allows the tyre selection to be changed from manually selected to what the strategy wants after 1 second, which waits for the tyre change to be completed.
    IEnumerator stopUpdating(int times_sent) {
        yield return new WaitForSeconds(1.0f);
        // Only the most recent call clears the flag: an older coroutine sees a larger times and
        // does nothing, so several swaps in quick succession keep updatingTyres true until one
        // second after the last swap.
        if (times == times_sent)
        {
            updatingTyres = false;
        }
    }

    // Update is called once per frame
    void Update() {
        if (car_class == null) { //don't do anything if car class is empty
            return;
        }

        // Every part colour below uses 0.5 as the cut-off: above it is green, at or below it is
        // red.
        CarCondition condition = car_class.getCarCondition(); //car condition changes to the health for each car part

        //Colour for car body part depending on health
        if (car_frontwing != null) {
            
            if (condition.getFrontWingCondition() > 0.5f)
            {
                car_frontwing.color = new Color32(95, 153, 73, 255);
            }
            else
            {
                car_frontwing.color = new Color32(214, 94, 86, 255);
            }
        }

        if (car_rearwing != null)
        {
            
            if (condition.getRearWingCondition() > 0.5f)
            {
                car_rearwing.color = new Color32(95, 153, 73, 255);
            }
            else
            {
                car_rearwing.color = new Color32(214, 94, 86, 255);
            }
        }

        //Colour for car tyres
        if (condition.getTyreCondition() > 0.5f)
        {

            foreach (Image img in car_tyres)
            {
                img.color = new Color32(95, 153, 73, 255);
            }


        } else
        {
            foreach (Image img in car_tyres)
            {
                img.color = new Color32(214, 94, 86, 255);
            }
        }
 

        int gear = car_class.getGear(); //gear number from car class
        if (gears[0] != null) {
            // Shows the gears either side of the current one, so the first and last entries can go
            // below or above the real gear range.
            gears[0].text = (gear - 1).ToString(); //changes gear text to current gear
        }
        if (gears[1] != null)
        {
            gears[1].text = (gear).ToString();
        }
        if (gears[2] != null)
        {
            gears[2].text = (gear + 1).ToString();
        }

        //fill bars to show how much brake and throttle is being pressed
        brake_image.fillAmount = Mathf.Lerp(brake_image.fillAmount,car_class.getBrakePressure(), Time.deltaTime*2);
        throttle_image.fillAmount = Mathf.Lerp(throttle_image.fillAmount, car_class.getThrottleAmount(), Time.deltaTime * 2);

        if (kers_image != null)
        {
            kers_image.fillAmount = car_class.getKersFraction();
        }
        if (car_class.drsActivated == true) {
            drs_image.color = new Color32(71, 76, 89, 255);
        }
        else {
            drs_image.color = new Color32(71, 76, 89, 76);
        }

        // 0.2777778 is metres per second per km/h, so a speed of 50 shows as 180.
        speed.text = Mathf.Ceil(car_class.getSpeed() / 0.2777778f).ToString(); //display speed

        //if tyre value exists, display it as percentage
        if (tyre_value != null) {
            // Format "#" prints an empty string for zero, so a fully worn part shows just "%".
            tyre_value.text = (condition.getTyreCondition() * 100).ToString("#") + "%";
            //colours value green or red depending on the percentage number
            if (condition.getTyreCondition() > 0.5f)
            {
                tyre_value.color = new Color32(95, 153, 73, 255);
                tyre_text.color = new Color32(95, 153, 73, 255);
            }
            else
            {
                tyre_value.color = new Color32(214, 94, 86, 255);
                tyre_text.color = new Color32(214, 94, 86, 255);

            }
        }

        //all the same as above for each of the car conditions
        if (engine_value != null)
        {
            engine_value.text = (condition.getEngineCondition() * 100).ToString("#") + "%";
            if (condition.getEngineCondition() > 0.5f)
            {
                engine_value.color = new Color32(95, 153, 73, 255);
                engine_text.color = new Color32(95, 153, 73, 255);
            }
            else
            {
                engine_value.color = new Color32(214, 94, 86, 255);
                engine_text.color = new Color32(214, 94, 86, 255);

            }
        } if (car_value != null)
        {
            car_value.text = (condition.getInternalsCondition() * 100).ToString("#") + "%";
            if (condition.getInternalsCondition() > 0.5f)
            {
                car_value.color = new Color32(95, 153, 73, 255);
                car_text.color = new Color32(95, 153, 73, 255);
            }
            else
            {
                car_value.color = new Color32(214, 94, 86, 255);
                car_text.color = new Color32(214, 94, 86, 255);

            }
        }

        // driverNumber alone guards the driver, team and colour fields, so they must be assigned
        // together.
        if (driverNumber != null) {
            driverNumber.text = car_class.getPlace().ToString();
            driverName.text = car_class.getDriver().getName();
            teamName.text = car_class.getTeam().getName();
            teamColor.color = car_class.getTeam().getColor32();
        }

        // tyre_wear_value alone guards the whole strategy block, which also needs relay,
        // fuelAmount, pitStopIn and pitNowText.
        if (tyre_wear_value != null) {
            // Per-lap values are fractions scaled to percent with one decimal, so -0.025 shows as
            // -2.5.
            tyre_wear_value.text = (car_class.tyreConditionPerLap * 100).ToString("F1");
            fuel_use_value.text = car_class.fuelPerLap.ToString("F1");
            car_wear_value.text = (car_class.healthPerLap * 100).ToString("F1");

            Strategy.Stint newstint = car_class.getStrategy().getNextStint();
            relay.stint_id = car_class.getStrategy().getNextStintNum();
            int curr_stint = relay.stint_id;

            //if the tyres are updating, don't swap the tyre for it unless the stint has changed anyway
            if (updatingTyres == false || curr_stint != lastStint)
            {
                changeTyre(newstint.getTyreType());
            }

            // Planned fuel is copied from the next stint only when the stint changes and the
            // player has not edited the amount, so a manual value survives.
            if (relay.fuelChanged == false && curr_stint != lastStint) {
                relay.fuelAmount = newstint.getFuelLitres();
            }

            // This label is written only on the first update; later changes to relay.fuelAmount
            // must refresh it elsewhere.
            if (fuelUpdatedFirstTime == false) {
                fuelUpdatedFirstTime = true;
                fuelAmount.text = "<color=\"#5f9949\">" + relay.fuelAmount.ToString("F0") + "</color> (" + estimateLapsLeft().ToString("F1") + " " + Translations._translate.getTranslation("LAPS_TEXT") + ")";
            }

            string tempText = Translations._translate.getTranslation("PITSTOP_IN_TEXT");
            string lapsText = "{LAPS}";

            // The translated text is expected to contain {LAPS}; the colour tag opened in the
            // replacement is closed by the tag appended after the text.
            pitStopIn.text = System.Text.RegularExpressions.Regex.Replace(tempText + "</color>", lapsText, "<color=#477337FF>" + currentLapsLeft().ToString("F1"));

            Button[] buts = pitNowText.gameObject.GetComponentsInParent<Button>(true);
            // Takes the nearest Button above the pit text, inactive ones included; it fails if
            // there is none.
            Button but = buts[0];

            // Acts only on a change of mode, so the button is disabled once when entering or
            // leaving the pit and not on every frame.
            if (car_class.getDrivingMode() != last_driving_mode) {
                if (car_class.getDrivingMode() == Car.DrivingMode.CAR_ENTERINGPIT || car_class.getDrivingMode() == Car.DrivingMode.CAR_EXITINGPIT) {
                    pitNowText.text = "<color=#FFFFFF>Pit In </color>";
                    but.interactable = false;
                }

                last_driving_mode = car_class.getDrivingMode();
            }

            //set text for pit button if it has been pressed or not
            //this changes it to what it would display in the future if it has been pressed, rather than pressing it temporarily, as this would change the pit stops position
            if (car_class.goToPits != car_pit_last) {
                if (car_class.goToPits) {
                    pitNowText.text = Translations._translate.getTranslation("PIT_NOW_TEXT_CANCEL");
                } else {
                    pitNowText.text = Translations._translate.getTranslation("PIT_NOW_TEXT_PITNOW");
                    but.interactable = true;
                }
                car_pit_last = car_class.goToPits;
            }
            lastStint = curr_stint;
        }
    }

    //gets the current laps left depending on the current HUD look
    float currentLapsLeft() {
        Track t = GameObject.Find("Viewer").GetComponent<ViewerManager>().m_track.GetComponent<TrackObject>().m_track;
        if (t != null && car_class != null)
        {
            float fuellitres = car_class.getFuelLitres();
            float fuelperlap = car_class.fuelPerLap >= 0f ? 0.3f : -car_class.fuelPerLap;
            // fuelPerLap is negated because fuel use is held as a negative change per lap. With 50
            // litres and -2.5 per lap this gives 20 laps. As in estimateLapsLeft, a rate of zero
            // or more is taken as 0.3 litres per lap.
            float lapsleft = fuellitres / (fuelperlap != 0f ? fuelperlap : 0.1f);

            return lapsleft;
        }
        return 0;
    }

    //gets the current laps left of strategy (if the fuel amount was changed, it estimates more laps than usual)
    public float estimateLapsLeft()
    {
        Track t = GameObject.Find("Viewer").GetComponent<ViewerManager>().m_track.GetComponent<TrackObject>().m_track;
        if (t != null)
        {
            // The strategy is read before the null check on car_class below, so that check does
            // not guard this line.
            Strategy.Stint s = car_class.getStrategy().getNextStint();
            if (car_class != null && s != null)
            {
                // A relay amount of exactly zero counts as not set, and the stint's own planned
                // fuel is used instead.
                float fuellitres = relay.fuelAmount == 0f ? s.getFuelLitres() : relay.fuelAmount;
                // A rate of zero or more (no fuel used yet, or a gain) is replaced by 0.3 litres
                // per lap, so 60 planned litres estimate 200 laps rather than a negative or
                // infinite number.
                float fuelperlap = car_class.fuelPerLap >= 0f ? 0.3f : -car_class.fuelPerLap;
                float lapsleft = fuellitres / (fuelperlap != 0f ? fuelperlap : 0.1f);

                return lapsleft;
            }
        }
        return 0;
    }

    //change the selected tyre of the tyre selection panels depending on the current selection
    public void changeTyre(int tyreChosen) {
        // Expects at least six child buttons; child a stands for tyre type a + 1, and the chosen
        // one is disabled to mark it as selected.
        for (int a = 0; a <= 5; a++)
        {
            Button tyre = tyreSelectionPanel.transform.GetChild(a).gameObject.GetComponent<Button>();
            if (tyreChosen == a + 1)
            {
                tyre.interactable = false;
            }
            else
            {
                tyre.interactable = true;
            }
        }

    }
}
