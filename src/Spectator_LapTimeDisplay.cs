/*
 * Mirrors rows of the lap-time board into three compact slots showing the spectated driver and the
 * cars around them. Update rebuilds the slots only when ViewerManager's spectatorDriverID changes.
 * It picks a leader, last-place or centred layout from the positions service, then stores a window
 * offset in currentActiveSlot. UpButton and DownButton move that window along the board, recopy
 * rows through Copy, move the highlight tint and make a car's CarInterface follow. Copy finds a
 * driver's row at board child index position minus one, so board child order has to match race
 * order.
 */
using UnityEngine;
using UnityEngine.UI;

public class Spectator_LapTimeDisplay : MonoBehaviour 
{
	public GameObject lapContainer_firstSlot;
	public GameObject lapContainer_secondSlot;
	public GameObject lapContainer_thirdSlot;
	
	public GameObject[] lapContainer_Slots;

	public ViewerManager viewerManager;

	/// <summary>
	/// The spectatorDriverID the slots were last built for; Update returns early while the current
	/// ID still equals it.
	/// </summary>
	private int previousDriverID = 0;
	/// <summary>
	/// Window offset: the top slot shows board child currentActiveSlot-1, which is race position
	/// currentActiveSlot, and the other two slots show the next two positions. It is kept within
	/// -1..30 by the buttons.
	/// </summary>
	private int currentActiveSlot = -1;

	private void Update () 
	{
		if(viewerManager == null)
		{
			// Searched each frame until found; the empty-first-place check below runs only on the
			// frame the viewer is found.
			viewerManager = GameObject.Find("Viewer").GetComponent<ViewerManager>();
			if(viewerManager != null)
			{
				// getDriverAtPosition returns -1 for an empty position, so with no leader yet
				// nothing is built.
				if(viewerManager.uiContainer.positions.getDriverAtPosition( 1 ) == -1)
				{
					return;
				}
			}
		}

        if(previousDriverID == viewerManager.spectatorDriverID)
        {
            return;
        }
	
		// With spectatorDriverID -1 and a leader in position 1, the slots show positions 1 to 3,
		// blanking any position that is empty.
		if(viewerManager.uiContainer.positions.isLeader(viewerManager.uiContainer.positions.getDriverAtPosition(1)) && viewerManager.spectatorDriverID == -1)
		{
			Copy(lapContainer_firstSlot, viewerManager.uiContainer.positions.getDriverAtPosition( 1 ),  0);
			if(viewerManager.uiContainer.positions.getDriverAtPosition( 2 ) != -1)
			{
				Copy(lapContainer_secondSlot, viewerManager.uiContainer.positions.getDriverAtPosition( 2 ), 1);
			}
			else
			{
				Empty(lapContainer_secondSlot);
			}
			if(viewerManager.uiContainer.positions.getDriverAtPosition( 3 ) != -1)
			{
				Copy(lapContainer_thirdSlot, viewerManager.uiContainer.positions.getDriverAtPosition( 3 ), 2);
			}
			else
			{
				Empty(lapContainer_thirdSlot);
			}
		}

		else if(viewerManager.uiContainer.positions.isLeader(viewerManager.spectatorDriverID ))
		{
			Copy(lapContainer_firstSlot, viewerManager.spectatorDriverID, 0);
			if(viewerManager.uiContainer.positions.getDriverAtPosition( 2 ) != -1)
			{
				Copy(lapContainer_secondSlot, viewerManager.uiContainer.positions.getDriverAtPosition( 2 ), 1);
			}
			else
			{
				Empty(lapContainer_secondSlot);
			}
			if(viewerManager.uiContainer.positions.getDriverAtPosition( 3 ) != -1)
			{
				Copy(lapContainer_thirdSlot, viewerManager.uiContainer.positions.getDriverAtPosition( 3 ), 2);
			}
			else
			{
				Empty(lapContainer_thirdSlot);
			}
		}

		else if(viewerManager.uiContainer.positions.isLast(viewerManager.spectatorDriverID  , false))
		{
			// Example: a last car at position 2 gives 0, so it shows position 1, then itself, and
			// the third slot is blanked. At position 8 it gives 6, so the top slot gets position 6
			// and the block below adds 7 and 8.
			if(viewerManager.uiContainer.positions.getPositionOfDriver( viewerManager.spectatorDriverID ) - 2 > 0)
			{
				Copy(lapContainer_firstSlot,viewerManager.uiContainer.positions.getDriverAtPosition( viewerManager.uiContainer.positions.getPositionOfDriver( viewerManager.spectatorDriverID  )-2) , 0);
			}
			else if(viewerManager.uiContainer.positions.getPositionOfDriver( viewerManager.spectatorDriverID ) - 2 == 0)
			{
				Copy(lapContainer_firstSlot, viewerManager.uiContainer.positions.getDriverAtPosition( viewerManager.uiContainer.positions.getPositionOfDriver( viewerManager.spectatorDriverID  )-1 ),  0);
				Copy(lapContainer_secondSlot, viewerManager.spectatorDriverID, 1);
				Empty(lapContainer_thirdSlot);
			}
			// Second place filled the slots above, so these are for a last car further back.
			if(viewerManager.uiContainer.positions.getPositionOfDriver( viewerManager.spectatorDriverID ) - 2 > 0)
			{
				Copy(lapContainer_secondSlot, viewerManager.uiContainer.positions.getDriverAtPosition( viewerManager.uiContainer.positions.getPositionOfDriver( viewerManager.spectatorDriverID  )-1 ), 1);
				Copy(lapContainer_thirdSlot,  viewerManager.spectatorDriverID, 2);
			}

		}
		else 
		{
            // Middle of the field: the car ahead, the spectated car, then the car behind.
            int posOfDriver = viewerManager.uiContainer.positions.getPositionOfDriver(viewerManager.spectatorDriverID);
			Copy(lapContainer_firstSlot, viewerManager.uiContainer.positions.getDriverAtPosition( posOfDriver-1 ),  0);
			Copy(lapContainer_secondSlot,  viewerManager.spectatorDriverID, 1);
			Copy(lapContainer_thirdSlot, viewerManager.uiContainer.positions.getDriverAtPosition( posOfDriver+1),  2);
		}
		previousDriverID = viewerManager.spectatorDriverID;


		int spectatorPos = viewerManager.uiContainer.positions.getPositionOfDriver( viewerManager.spectatorDriverID  );
		// Example: spectated position 5 gives 3, so the next DownButton press moves to 4 and shows
		// positions 4, 5 and 6.
		currentActiveSlot = spectatorPos-2;

		
	}
	
	private void Copy(GameObject s, int id, int activeSlot)
	{
		// Only the first element of each TimeRow label array is copied; pitsLabel and sectors_text
		// are single labels.
		TimeRow row = viewerManager.uiContainer.laptime_board.transform.GetChild( viewerManager.uiContainer.positions.getPositionOfDriver( id ) -1).GetComponent<TimeRow>();

		s.GetComponent<LapContentContainer>().pos.text = row.positionLabel[0].text;
		s.GetComponent<LapContentContainer>().driverName.text = row.nameLabel[0].text;
		s.GetComponent<LapContentContainer>().teamColor.sprite = row.driverColor[0].sprite;
		s.GetComponent<LapContentContainer>().teamColor.color = row.driverColor[0].color;
		s.GetComponent<LapContentContainer>().tyre.color = row.tyreImage[0].color ;
		s.GetComponent<LapContentContainer>().tyreTxt.text =row.tyreLabel[0].text;
		s.GetComponent<LapContentContainer>().pits.text = row.pitsLabel.text;
		s.GetComponent<LapContentContainer>().lastLap.text = row.timeLabel[0].text;
		s.GetComponent<LapContentContainer>().lastLap.color = row.timeLabel[0].color;
		s.GetComponent<LapContentContainer>().gap.text = row.gapLabel[0].text;
        s.GetComponent<LapContentContainer>().sectors.text = row.sectors_text.text;

		// The spectated driver's slot gets the semi-transparent tint; every other slot gets alpha
		// 0, hiding its background.
		if(id == viewerManager.spectatorDriverID )
		{
            s.GetComponent<Image>().color =  new Color32(100,155,135,93);				
		}
		else
		{
            s.GetComponent<Image>().color =  new Color32(0,0,255,0);			
		}
	}

	/// <summary>
	/// Blanks a slot with dashes and clear colours; the team sprite and the slot's background tint
	/// are left as they were.
	/// </summary>
	private void Empty(GameObject s)
	{
		s.GetComponent<LapContentContainer>().pos.text = "--";
		s.GetComponent<LapContentContainer>().driverName.text = "--";
		s.GetComponent<LapContentContainer>().teamColor.color = Color.clear;
		s.GetComponent<LapContentContainer>().tyre.color = Color.clear;
		s.GetComponent<LapContentContainer>().tyreTxt.text = "--";
		s.GetComponent<LapContentContainer>().pits.text = "--";
		s.GetComponent<LapContentContainer>().lastLap.text = "--";
		s.GetComponent<LapContentContainer>().gap.text = "--";
        s.GetComponent<LapContentContainer>().sectors.text = "--";
	}
	
	public void UpButton()
	{
		// Moving up lowers the offset, toward position 1.
		currentActiveSlot--;

		

		if(currentActiveSlot < -1)
		{
			currentActiveSlot = -1;
		}


		// Rebuilds the window on positions currentActiveSlot to currentActiveSlot+2. It then tints
		// the third slot and follows that car, so the view walks up one car per press.
		if(currentActiveSlot > 0 && currentActiveSlot < 31)
		{
			TimeRow row = viewerManager.uiContainer.laptime_board.transform.GetChild( (currentActiveSlot -1) ).GetComponent<TimeRow>();
			int driverToBeViewed = row.getDriverId();
			Copy(lapContainer_firstSlot, driverToBeViewed, 0);

			TimeRow row2 = viewerManager.uiContainer.laptime_board.transform.GetChild( (currentActiveSlot + 1 ) -1).GetComponent<TimeRow>();
			int driverToBeViewed2 = row2.getDriverId();
			Copy(lapContainer_secondSlot, driverToBeViewed2, 1);

			TimeRow row3 = viewerManager.uiContainer.laptime_board.transform.GetChild( (currentActiveSlot +2 ) -1).GetComponent<TimeRow>();
			int driverToBeViewed3 = row3.getDriverId();
			Copy(lapContainer_thirdSlot, driverToBeViewed3, 2);

			lapContainer_firstSlot.GetComponent<Image>().color  = new Color32(0,0,255,0);
			lapContainer_thirdSlot.GetComponent<Image>().color  = new Color32(100,155,135,93);

			// Car objects are looked up by name: "DRIVERCAR" followed by the driver ID, under
			// m_car_objects.
			viewerManager.m_car_objects.transform.Find("DRIVERCAR" + driverToBeViewed3).gameObject.GetComponent<CarInterface>().followMeFunction();
			
		
		}
		// At 0 the slots are not recopied. The highlight moves to the second slot and the camera
		// follows board child 1, which is position 2.
		if( currentActiveSlot == 0)
		{
			TimeRow row3 = viewerManager.uiContainer.laptime_board.transform.GetChild( (currentActiveSlot +2 ) -1).GetComponent<TimeRow>();
			int driverToBeViewed3 = row3.getDriverId();
			lapContainer_secondSlot.GetComponent<Image>().color  = new Color32(100,155,135,93);
			lapContainer_thirdSlot.GetComponent<Image>().color  = new Color32(0,0,255,0);
			viewerManager.m_car_objects.transform.Find("DRIVERCAR" + driverToBeViewed3).gameObject.GetComponent<CarInterface>().followMeFunction();

		}
		// At -1 the highlight moves to the top slot and board child 0 is followed, the leader, so
		// repeated presses stop here.
		if(currentActiveSlot == -1)
		{
			TimeRow row3 = viewerManager.uiContainer.laptime_board.transform.GetChild( (currentActiveSlot +2 ) -1).GetComponent<TimeRow>();
			int driverToBeViewed3 = row3.getDriverId();
			lapContainer_secondSlot.GetComponent<Image>().color  = new Color32(0,0,255,0);
			lapContainer_firstSlot.GetComponent<Image>().color  = new Color32(100,155,135,93);
			viewerManager.m_car_objects.transform.Find("DRIVERCAR" + driverToBeViewed3).gameObject.GetComponent<CarInterface>().followMeFunction();
		}
		
	}	
	
	/// <summary>
	/// Moving down raises the offset toward the back of the field; it is capped at 30.
	/// </summary>
	public void DownButton()
	{
		currentActiveSlot++;

		if(currentActiveSlot > 30)
		{
			currentActiveSlot = 30;
		}
		
		// If the top slot holds the highlight tint, the highlight steps down to the second slot
		// before the window moves.
		if(lapContainer_firstSlot.GetComponent<Image>().color == new Color32(100,155,135,93))
		{
				lapContainer_firstSlot.GetComponent<Image>().color = new Color32(0,0,255,0);
				lapContainer_secondSlot.GetComponent<Image>().color = new Color32(100,155,135,93);
		}

		// From -1 to 0 only the camera moves, to position 2, and the slots are not recopied.
		if(currentActiveSlot == 0)
		{
			TimeRow row3 = viewerManager.uiContainer.laptime_board.transform.GetChild( (currentActiveSlot +2 ) -1).GetComponent<TimeRow>();
			int driverToBeViewed3 = row3.getDriverId();
			viewerManager.m_car_objects.transform.Find("DRIVERCAR" + driverToBeViewed3).gameObject.GetComponent<CarInterface>().followMeFunction();
			return;
		}
		// Same rebuild as UpButton: positions currentActiveSlot to currentActiveSlot+2 are shown
		// and the third, highlighted one is followed.
		if(currentActiveSlot > 0 && currentActiveSlot < 31)
		{
			TimeRow row = viewerManager.uiContainer.laptime_board.transform.GetChild( (currentActiveSlot -1) ).GetComponent<TimeRow>();
			int driverToBeViewed = row.getDriverId();
			Copy(lapContainer_firstSlot, driverToBeViewed, 0);

			TimeRow row2 = viewerManager.uiContainer.laptime_board.transform.GetChild( (currentActiveSlot + 1 ) -1).GetComponent<TimeRow>();
			int driverToBeViewed2 = row2.getDriverId();
			Copy(lapContainer_secondSlot, driverToBeViewed2, 1);

			TimeRow row3 = viewerManager.uiContainer.laptime_board.transform.GetChild( (currentActiveSlot +2 ) -1).GetComponent<TimeRow>();
			int driverToBeViewed3 = row3.getDriverId();
			Copy(lapContainer_thirdSlot, driverToBeViewed3, 2);

			lapContainer_firstSlot.GetComponent<Image>().color  = new Color32(0,0,255,0);
			lapContainer_thirdSlot.GetComponent<Image>().color  = new Color32(100,155,135,93);

			viewerManager.m_car_objects.transform.Find("DRIVERCAR" + driverToBeViewed3).gameObject.GetComponent<CarInterface>().followMeFunction();
			return;
		}
	}	
}
