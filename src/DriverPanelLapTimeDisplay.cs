/*
 * Mirrors three neighbouring rows of the lap-time board into three slots around one tracked
 * driver, who is driver1 or driver2 of the UI container depending on isDriver2. Until a
 * ViewerManager exists, Update looks for the object named Viewer, and reads the driver id when it
 * finds it. While driverID is -1, nothing is drawn. Each frame UpdateLaptimeDisplay picks the
 * positions that fill the slots, and Copy duplicates the labels, colours and sprites of the
 * matching board row, highlighting the tracked driver's slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriverPanelLapTimeDisplay : MonoBehaviour
{
    public GameObject lapContainer_firstSlot;
    public GameObject lapContainer_secondSlot;
    public GameObject lapContainer_thirdSlot;

    public bool isDriver2;

    public ViewerManager viewerManager;

    int driverID = -1;


    void Start()
    {

    }

    /// <summary>
    /// Reads the id fresh from the UI container and also caches it in driverID, which
    /// UpdateLaptimeDisplay and Copy compare against.
    /// </summary>
    public int GetDriverID()
    {
        if (isDriver2)
        {
            driverID = viewerManager.uiContainer.driver2.id;
        }
        else
        {
            driverID = viewerManager.uiContainer.driver1.id;
        }
        return driverID;
    }

    void Update()
    {
        if (viewerManager)
        {
            UpdateLaptimeDisplay();
        }
        else{
            GameObject viewer = GameObject.Find("Viewer");
            if (viewer)
            {
                viewerManager = viewer.GetComponent<ViewerManager>();
                GetDriverID();
            }
        }
    }

    public void UpdateLaptimeDisplay()
    {
        if (driverID != -1)
        {
            // A leader fills the top slot itself, with positions 2 and 3 below it;
            // getDriverAtPosition returning -1 marks an absent car, which is shown as dashes.
            if (viewerManager.uiContainer.positions.isLeader(driverID))
            {
                Copy(lapContainer_firstSlot, driverID);
                if (viewerManager.uiContainer.positions.getDriverAtPosition(2) != -1)
                {
                    Copy(lapContainer_secondSlot, viewerManager.uiContainer.positions.getDriverAtPosition(2));
                }
                else
                {
                    Empty(lapContainer_secondSlot);
                }
                if(viewerManager.uiContainer.positions.getDriverAtPosition(3) != -1)
                {
                    Copy(lapContainer_thirdSlot, viewerManager.uiContainer.positions.getDriverAtPosition(3));
                }
                else
                {
                    Empty(lapContainer_thirdSlot);
                }
            }
            else if (viewerManager.uiContainer.positions.isLast(driverID, false))
            {
                // With P the last driver's position, P > 2 puts the car at P-2 in the top slot
                // here, with P-1 and the driver below; P == 2 shows the leader, then the driver,
                // then an empty third slot.
                if (viewerManager.uiContainer.positions.getPositionOfDriver(driverID) - 2 > 0)
                {
                    Copy(lapContainer_firstSlot, viewerManager.uiContainer.positions.getDriverAtPosition(viewerManager.uiContainer.positions.getPositionOfDriver(driverID) - 2));
                }
                else if (viewerManager.uiContainer.positions.getPositionOfDriver(driverID) - 2 == 0)
                {
                    Copy(lapContainer_firstSlot, viewerManager.uiContainer.positions.getDriverAtPosition(viewerManager.uiContainer.positions.getPositionOfDriver(driverID) - 1));
                    Copy(lapContainer_secondSlot, driverID);
                    Empty(lapContainer_thirdSlot);
                }

                // Second and third place fill the slots as above, so these are for a last car
                // further back.
                if (viewerManager.uiContainer.positions.getPositionOfDriver(driverID) - 2 > 0)
                {
                    Copy(lapContainer_secondSlot, viewerManager.uiContainer.positions.getDriverAtPosition(viewerManager.uiContainer.positions.getPositionOfDriver(driverID) - 1));
                    Copy(lapContainer_thirdSlot, driverID);
                }
            }
            else
            {
                // A driver in the middle of the field sits in the centre slot, between the cars at
                // P-1 and P+1.
                Copy(lapContainer_firstSlot, viewerManager.uiContainer.positions.getDriverAtPosition(viewerManager.uiContainer.positions.getPositionOfDriver(driverID) - 1));
                Copy(lapContainer_secondSlot, driverID);
                Copy(lapContainer_thirdSlot, viewerManager.uiContainer.positions.getDriverAtPosition(viewerManager.uiContainer.positions.getPositionOfDriver(driverID) + 1));
            }
        }
    }

    void Copy(GameObject s, int id)
    {
        // The board's child at index P-1 is read as the row for position P; for a car in position
        // 4 the row used is child 3.
        TimeRow row = viewerManager.uiContainer.laptime_board.transform.GetChild(viewerManager.uiContainer.positions.getPositionOfDriver(id) - 1).GetComponent<TimeRow>();

        // Only the first element of each label array is copied; pitsLabel and sectors_text are
        // single labels.
        s.GetComponent<LapContentContainer>().pos.text = row.positionLabel[0].text;
        s.GetComponent<LapContentContainer>().driverName.text = row.nameLabel[0].text;

        s.GetComponent<LapContentContainer>().teamColor.sprite = row.driverColor[0].sprite;
        s.GetComponent<LapContentContainer>().teamColor.color = row.driverColor[0].color;

        s.GetComponent<LapContentContainer>().tyre.color = row.tyreImage[0].color;
        s.GetComponent<LapContentContainer>().tyreTxt.text = row.tyreLabel[0].text;

        s.GetComponent<LapContentContainer>().pits.text = row.pitsLabel.text;

        s.GetComponent<LapContentContainer>().lastLap.text = row.timeLabel[0].text;
        s.GetComponent<LapContentContainer>().lastLap.color = row.timeLabel[0].color;

        s.GetComponent<LapContentContainer>().gap.text = row.gapLabel[0].text;

        s.GetComponent<LapContentContainer>().sectors.text = row.sectors_text.text;

        s.GetComponent<Image>().color = new Color32(0, 0, 255, 0);

        // The tracked driver's slot gets a translucent tint and every other slot is made fully
        // transparent, so a slot that now shows another car loses the highlight.
        if(id == driverID)
        {
            s.GetComponent<Image>().color = new Color32(100, 155, 135, 93);
        }
        else
        {
            s.GetComponent<Image>().color = new Color32(0, 0, 255, 0);
        }
    }

    void Empty(GameObject s)
    {
        // Blanks every text to dashes and hides the team colour and tyre images by making them
        // clear, leaving their sprites in place.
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
}
