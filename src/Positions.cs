using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps driver and position maps both ways and reorders the DRIVER_ rows under this transform to
/// match race order.
/// </summary>
public class Positions : MonoBehaviour
{
    public TimesPanel time_panel;

    private Dictionary<int, int> drvToPos = new Dictionary<int, int>();
    private Dictionary<int, int> posToDrv = new Dictionary<int, int>();
    private Dictionary<int, Transform> driverTransforms = new Dictionary<int, Transform>();

    public void setPosition(int driverId, int position)
    {
        // Removes the old entries so Add does not throw on a repeated driver; the driver's old
        // position is freed unless another driver has taken it since.
        if (drvToPos.ContainsKey(driverId))
        {
            int oldPosition = drvToPos[driverId];
            if (posToDrv.ContainsKey(oldPosition) && posToDrv[oldPosition] == driverId)
            {
                posToDrv.Remove(oldPosition);
            }
            drvToPos.Remove(driverId);
        }
        drvToPos.Add(driverId, position);
        if (posToDrv.ContainsKey(position))
        {
            posToDrv.Remove(position);
        }
        // Replacing a position drops the driver who held it only from posToDrv; drvToPos still
        // lists them.
        posToDrv.Add(position, driverId);
        UpdateUI();
    }

    private void UpdateUI()
    {
        // My intention here is to only update the objects we need to, as moving things within the viewport causes GUI to freeze.
        // Better to stay still, where possible.
        int lastDriverId = getLast(true);  // We need to know who's the last driver.

        int positionIndex = getPositionOfDriver(lastDriverId);  //  What place is the last driver. That's where we need to start updating the UI

        // Walks from last place up to 1; position p goes to sibling index p - 1.
        for (int i = positionIndex; i > 0; i--)
        { // Iterate down each driver of the times panel and rearrange it as appropriate.
            int driver = getDriverAtPosition(i);
            if (driver != -1)
            {
                if (driverTransforms.ContainsKey(driver))
                {
                    driverTransforms[driver].SetSiblingIndex(i - 1); // Arrange the transform objects within to the correct places.
                }
                else
                {
                    // The row must be named DRIVER_ plus the id; a missing row throws here.
                    Transform driverObjectTransform = this.transform.Find("DRIVER_" + driver);
                    driverObjectTransform.SetSiblingIndex(i - 1);
                    driverTransforms.Add(driver, driverObjectTransform);
                }
            }

        }

        time_panel.setDirty(); // Inform entire UI Stack to update thanks.

    }

    public int getPositionOfDriver(int driverId)
    {
        if (drvToPos.ContainsKey(driverId))
        {
            return drvToPos[driverId];
        }
        return -1;
    }

    public int getDriverAtPosition(int position)
    {
        if (posToDrv.ContainsKey(position))
        {
            return posToDrv[position];
        }
        return -1;
    }

    public bool hasDriver(int driverId)
    {
        return drvToPos.ContainsKey(driverId);
    }

    public bool hasPosition(int position)
    {
        return posToDrv.ContainsKey(position);
    }

    public bool isEmpty()
    {
        return drvToPos.Count == 0; // Better check for count than entry set.
    }

    public int getLeader()
    {
        if (posToDrv.ContainsKey(1))
        {
            return posToDrv[1];
        }

        // Without position 1, the lowest held position below 99 is used; 0 if there is none.
        int leadPos = 99;
        foreach (KeyValuePair<int, int> entry in posToDrv)
        {
            int position = entry.Key;
            if (position < leadPos) { leadPos = position; }
        }
        if (posToDrv.ContainsKey(leadPos))
        {
            return posToDrv[leadPos];
        }
        return 0;
    }

    public int getLast(bool includeRetirees)
    {
        // Highest held position, skipping retirees unless asked; 0 when none qualify.
        int lastPos = -1;
        foreach (KeyValuePair<int, int> entry in posToDrv)
        {
            int position = entry.Key;
            int driverId = entry.Value;
            if (includeRetirees || !time_panel.isRetired(driverId))
            {
                if (position > lastPos) { lastPos = position; }
            }
        }
        if (posToDrv.ContainsKey(lastPos))
        {
            return posToDrv[lastPos];
        }
        return 0;
    }

    public bool isLeader(int driverId)
    {
        if (!drvToPos.ContainsKey(driverId)) return false;
        return drvToPos[driverId] == 1;
    }

    public bool isLast(int driverId, bool includeRetirees)
    {
        if (!drvToPos.ContainsKey(driverId)) return false;
        int driverPos = drvToPos[driverId];
        foreach (KeyValuePair<int, int> entry in drvToPos)
        {
            int entryDriverId = entry.Key;
            int position = entry.Value;
            if (includeRetirees || !time_panel.isRetired(entryDriverId))
            {
                if (position > driverPos) return false;
            }
        }
        return true;
    }

    public int getDriverAhead(int driverId, bool includeRetirees)
    {
        // Leader, or a driver at position 1 or less, returns their own id.
        if (isLeader(driverId)) return driverId;
        int driverPos = drvToPos[driverId];
        if (driverPos <= 1) return driverId;
        int aheadPosition = driverPos - 1;
        if (!includeRetirees)
        {
            // Skips empty and retired places but stops at 1, so position 1 may be returned even if
            // retired.
            while (aheadPosition > 1 && (!posToDrv.ContainsKey(aheadPosition) || time_panel.isRetired(posToDrv[aheadPosition])))
            {
                aheadPosition--;
            }
        }
        if (!posToDrv.ContainsKey(aheadPosition)) return driverId;
        return posToDrv[aheadPosition];
    }

    public int getDriverBehind(int driverId, bool includeRetirees)
    {
        // The last driver gets their own id; so does an unknown driver, whom the lookup below
        // would not find.
        if (!drvToPos.ContainsKey(driverId) || isLast(driverId, includeRetirees)) return driverId;
        int driverPos = drvToPos[driverId];
        driverPos++;
        if (!includeRetirees)
        {
            while (posToDrv.ContainsKey(driverPos) && time_panel.isRetired(posToDrv[driverPos]))
            {
                driverPos++;
            }
        }
        if (posToDrv.ContainsKey(driverPos))
        {
            if (includeRetirees || !time_panel.isRetired(posToDrv[driverPos]))
            {
                int retDriverId = posToDrv[driverPos];
                if (includeRetirees || !time_panel.isRetired(retDriverId))
                {
                    return posToDrv[driverPos];
                }
            }

        }
        // Gap fallback: the lowest held position above driverPos below 99, otherwise the driver's
        // own id.
        int nextPos = 99;
        foreach (KeyValuePair<int, int> entry in posToDrv)
        {
            int position = entry.Key;
            int driver = entry.Value;
            if (includeRetirees || !time_panel.isRetired(driver))
            {
                if (position > driverPos && position < nextPos) { nextPos = position; }
            }
        }
        if (nextPos < 99)
        {
            return posToDrv[nextPos];
        }
        return driverId;
    }
}
