/*
 * Auto-repeats a fuel plus or minus button while it is held. isDown starts the repeat, Update
 * steps the fuel through strategy_relay at a shrinking interval, and isUp stops it and sends the
 * final amount.
 */
using UnityEngine;
using UnityEngine.UI;



public class FuelProgressInput : MonoBehaviour
{

    public StrategyRelay strategy_relay;

    public bool is_minus;

    float timePassed = 0;
    public bool is_down = false;
    int heldDownCount;

    float originalKeyDelay = 0.25f;


    public void isDown()
    {
        heldDownCount = 0;
        is_down = true;
    }

    public void isUp()
    {
        heldDownCount = 0;
        is_down = false;
        strategy_relay.sendFuelAmount();
    }

    void Update()
    {
        timePassed += Time.deltaTime;
        if (timePassed > 1)
        {
            timePassed = 1;
        }

        
        float keyDelay = originalKeyDelay;
        // The delay shortens the longer the hold lasts: 0.25 s at first, 0.125 s after 5 steps,
        // 0.0625 s after 10 and about 0.031 s after 20.
        if (heldDownCount > 20)
        {
            keyDelay = originalKeyDelay / 8;
        }
        else if (heldDownCount > 10)
        {
            keyDelay = originalKeyDelay / 4;
        }
        else if (heldDownCount > 5)
        {
            keyDelay = originalKeyDelay / 2;
        }

        // slider with arrows.
        if (timePassed >= keyDelay)
        {
            if (is_down)
            {
                timePassed = 0;
                if (is_minus)
                {
                    // Repetition ends itself at the limits, 0 going down and 120 going up, through
                    // isUp, which also sends the amount.
                    if(strategy_relay.sendFuelMinus() <= 0)
                    {
                        isUp();
                    }
                }
                else
                {
                    if (strategy_relay.sendFuelPlus() >= 120)
                    {
                        isUp();
                    }
                }
                heldDownCount += 1;
            }
        }
    }

}
