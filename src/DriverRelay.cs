/*
 * Turns UI input for one of two driver panels into network messages through the viewer's
 * m_Network, and m_driver2 picks the car. The push, boost and pit-now handlers send the id of the
 * UI container's driver1 or driver2. sendPitIn instead uses the strat1 or strat2 carId, looks the
 * car up on the track and flips its goToPits flag. Every handler does nothing while the GameObject
 * is inactive.
 */
using UnityEngine;
using UnityEngine.UI;



public class DriverRelay : MonoBehaviour {

    public Slider m_slider;

    public bool m_driver2;

	void Awake () {
	    
	}
	
	int getDriverId() {
        int carId = GameDirector.gameDirector.viewerManager.uiContainer.driver1.id; // defaults to 1st driver
        if (m_driver2)
        {
            carId = GameDirector.gameDirector.viewerManager.uiContainer.driver2.id;
        }

        return carId;
    }

    public void sendDriverPush()
    {
        if (gameObject.activeSelf)
        {
            int carId = getDriverId();
            // The slider value is divided by 5 before sending, so 5 becomes 1; the float overload
            // scales its argument the same way.
            float value = m_slider.value / 5;
            GameDirector.gameDirector.viewerManager.m_Network.sendMessage(Network.message.DRIVER_PUSH, new object[] { carId, value });
        }
    }

    public void sendDriverPush(float value)
    {
        if (gameObject.activeSelf)
        {
            int carId = getDriverId();
            GameDirector.gameDirector.viewerManager.m_Network.sendMessage(Network.message.DRIVER_PUSH, new object[] { carId, value/5 });
        }
    }

    public void boostButtonActive()
    {
        if (gameObject.activeSelf)
        {
            int carId = getDriverId();
            // Boost on and off send the same KERS_ACTIVATE message, with the millisecond clock
            // turned into seconds and a true or false flag.
            GameDirector.gameDirector.viewerManager.m_Network.sendMessage(Network.message.KERS_ACTIVATE, new object[] { Helper.CurrentTimeMillisKERS()/1000f, carId, true });
        }
    }

    public void boostButtonDeactivate()
    {
        if (gameObject.activeSelf)
        {
            int carId = getDriverId();
            GameDirector.gameDirector.viewerManager.m_Network.sendMessage(Network.message.KERS_ACTIVATE, new object[] { Helper.CurrentTimeMillisKERS()/1000f, carId, false });
        }
    }

    public void pitInNow() {
        if (gameObject.activeSelf)
        {
            int carId = getDriverId();
            GameDirector.gameDirector.viewerManager.m_Network.sendMessage(Network.message.PIT, new object[] { carId });
        }
    }

    public void sendPitIn() {
        if (gameObject.activeSelf)
        {
            int carId = getCarId();
            Track track = GameDirector.gameDirector.viewerManager.m_track.GetComponent<TrackObject>().m_track;
            if (track != null)
            {
                Car car = track.getCar(carId);
                if (car != null)
                {
                    // No plan is sent while the car is already in the pits. Otherwise calls
                    // alternate: one sends PIT_PLAN with true and sets goToPits, the next sends
                    // false and clears it.
                    if (!car.getStrategy().isInPits())
                    {
                        if (!car.goToPits)
                        {
                            GameDirector.gameDirector.viewerManager.m_Network.sendMessage(Network.message.PIT_PLAN, new object[] { car.getDriver().getId(), true, true });
                            car.goToPits = !car.goToPits;
                        }
                        else
                        {
                            GameDirector.gameDirector.viewerManager.m_Network.sendMessage(Network.message.PIT_PLAN, new object[] { car.getDriver().getId(), false, true });
                            car.goToPits = !car.goToPits;
                        }
                    }
                }
            }
        }
    }

    int getCarId() {
        int carId = GameDirector.gameDirector.viewerManager.uiContainer.strat1.carId; // defaults to 1st driver
        if (m_driver2)
        {
            carId = GameDirector.gameDirector.viewerManager.uiContainer.strat2.carId;
        }
        return carId;
    }
}
