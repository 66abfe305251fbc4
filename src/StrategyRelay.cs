using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each relay edits one stint of one car. m_driver2 selects the strat2 panel instead of strat1 for
/// the car id, tyre and fuel state.
/// </summary>
public class StrategyRelay : MonoBehaviour
{
	public ViewerManager m_viewer;

	public bool m_driver2 = false;
	public bool fuelChanged = false;

	public int stint_id;

	public float fuelAmount;

	public Button plus;
	public Button minus;

	private void Awake()
	{
		// The scene needs an object named "Viewer" with a ViewerManager, or every later call
		// throws.
		m_viewer = GameObject.Find("Viewer").GetComponent<ViewerManager>();
	}

	private int getCarId()
	{
		int id = m_viewer.uiContainer.strat1.carId;
		if (m_driver2)
		{
			id = m_viewer.uiContainer.strat2.carId;
		}
		return id;
	}

	public void sendChangeTyre(int tyreChosen)
	{
		// A hidden relay sends nothing and changes no state.
		if (gameObject.activeSelf)
		{
            int carId = getCarId();
			Track t = m_viewer.m_track.GetComponent<TrackObject>().m_track;

			if (t != null)
			{
                Car c = t.getCar(carId);
                if (c != null)
                {
                    Strategy.Stint stint = c.getStrategy().getStint(stint_id);
                    
                    // STINT_INFO carries driver id, stint, tyre, fuel and 0. The fuel sent here is
                    // the stint's stored litres, not the amount being edited on the client.
                    m_viewer.m_Network.sendMessage(Network.message.STINT_INFO, new object[] { c.getDriver().getId(), stint_id, tyreChosen, stint.getFuelLitres(), 0 });

					if (!m_driver2)
					{
						m_viewer.uiContainer.strat1.changeTyre(stint_id, tyreChosen);
					}
					else
					{
						m_viewer.uiContainer.strat2.changeTyre(stint_id, tyreChosen);
					}
                }
            }
		}
	}

	public void sendPitIn()
	{
        if (gameObject.activeSelf)
        {
            int carId = getCarId();
            Track t = m_viewer.m_track.GetComponent<TrackObject>().m_track;

            if (t != null)
            {
                Car c = t.getCar(carId);
                // A car already in the pits cannot have its request toggled.
                if (c != null && !c.getStrategy().isInPits())
                {
                    //Toggle the pit request for this car
                    if (!c.goToPits)
                    {
                        // The local flag flips right after sending, so goToPits reflects the last
                        // request sent, not a server reply.
                        m_viewer.m_Network.sendMessage(Network.message.PIT_PLAN, new object[] { c.getDriver().getId(), true, true });
                        c.goToPits = !c.goToPits;
                    }
                    else
                    {
                        m_viewer.m_Network.sendMessage(Network.message.PIT_PLAN, new object[] { c.getDriver().getId(), false, true });
                        c.goToPits = !c.goToPits;
                    }
                }
            }
        }
	}

	//When the minus button is pressed
	public int sendFuelMinus()
	{
		//Make the flag true which will tell all relays to update their client state
		if (!m_driver2)
		{
			// The flag is set even when the relay is hidden.
			m_viewer.uiContainer.strat1.fuelChanged = true;
		}
		else 
		{
			m_viewer.uiContainer.strat2.fuelChanged = true;
		}

		// If the relay is hidden or the car is missing, litre stays 0, and that 0 is stored in
		// fuelAmount and returned.
		int litre = 0;

		if (gameObject.activeSelf)
		{
			int carId = getCarId();
			Track t = m_viewer.m_track.GetComponent<TrackObject>().m_track;

			if (t != null)
			{
				Car c = t.getCar(carId);
				if (c != null)
				{
					//Get the latest client state of the fuel amount
					if (!m_driver2)
					{
						litre = m_viewer.uiContainer.strat1.fuelAmount[stint_id];
					}
					else
					{
						litre = m_viewer.uiContainer.strat2.fuelAmount[stint_id];
					}

					//Subtract 1 then check that for validity
					litre = litre - 1;

					// Clamps at the floor, e.g. 0 - 1 = -1 becomes 0.
					if (litre <= 0)
					{
						litre = 0;
					}

					//Update the client state
					if (!m_driver2)
					{
						// Only the client state changes here; sendFuelAmount is what tells the
						// server.
						m_viewer.uiContainer.strat1.changeFuel(stint_id, litre);
					}
					else
					{
						m_viewer.uiContainer.strat2.changeFuel(stint_id, litre);
					}
				}
			}
		}

		fuelAmount = litre;
		return litre;
	}

	//When the server replies to this message, the line below is called to update the rest of the relay and everything that's needed
	public void sendFuelAmount()
	{
		int litre = 0;

		if (gameObject.activeSelf)
		{
			int carId = getCarId();
			Track t = m_viewer.m_track.GetComponent<TrackObject>().m_track;

			if (t != null)
			{
				Car c = t.getCar(carId);
				if (c != null)
				{
					Strategy.Stint stint = c.getStrategy().getStint(stint_id);
					//Gets the client state
					if (!m_driver2)
					{
						litre = m_viewer.uiContainer.strat1.fuelAmount[stint_id];
					}
					else
					{
						litre = m_viewer.uiContainer.strat2.fuelAmount[stint_id];
					}

					//Checks if the fuel amount is valid
					if (litre <= 0)
					{
						litre = 0;
					}

					// Fuel is kept within 0..120 inclusive, e.g. 125 becomes 120.
					if (litre >= 120)
					{
						litre = 120;
					}

					// The button lock only applies on mobile.
					if (GameDirector.gameDirector.isMobile)
					{
						DisablePlusMinusButtons(litre);
					}

					//Tells the server which tyre type is used, used to know if a tyre is valid
                    m_viewer.m_Network.sendMessage(Network.message.STINT_INFO, new object[] { c.getDriver().getId(), stint_id, stint.getTyreType(), litre, 0 });

                    //Updates the fuel number in the relay
					fuelAmount = litre;
				}
			}
		}
	}

    //When the plus button is pressed
    public int sendFuelPlus()
    {
        //Make the flag true which will tell all relays to update their client state
        if (!m_driver2)
        {
            m_viewer.uiContainer.strat1.fuelChanged = true;
        }
        else
        {
            m_viewer.uiContainer.strat2.fuelChanged = true;
        }

        int litre = 0;

        if (gameObject.activeSelf)
        {
            int carId = getCarId();
            Track t = m_viewer.m_track.GetComponent<TrackObject>().m_track;

            if (t != null)
            {
                Car c = t.getCar(carId);
                if (c != null)
                {
                    //Get the latest client state of the fuel amount
                    if (!m_driver2)
                    {
                        litre = m_viewer.uiContainer.strat1.fuelAmount[stint_id];
                    }
                    else
                    {
                        litre = m_viewer.uiContainer.strat2.fuelAmount[stint_id];
                    }
                    
                    //Add 1 then check that for validity
                    litre = litre + 1;

                    // Clamps at the ceiling, e.g. 120 + 1 = 121 becomes 120.
                    if (litre > 120)
                    {
                        litre = 120;
                    }

                    //Update the client state
                    if (!m_driver2)
                    {
                        m_viewer.uiContainer.strat1.changeFuel(stint_id, litre);
                    }
                    else
                    {
                        m_viewer.uiContainer.strat2.changeFuel(stint_id, litre);
                    }
                }
            }
        }

        fuelAmount = litre;
        return litre;
    }

	/// <summary>
	/// Disables whichever button would push fuel past the 0..120 range: at 0 minus is off, at 120
	/// plus is off.
	/// </summary>
	public void DisablePlusMinusButtons(int litre)
	{
		if (litre <= 0)
		{
			minus.interactable = false;
			plus.interactable = true;
		}
		else if (litre >= 120)
		{
			minus.interactable = true;
			plus.interactable = false;
		}
        else
        {
            minus.interactable = true;
            plus.interactable = true;
        }
	}
}
