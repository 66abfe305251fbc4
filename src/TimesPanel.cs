/*
 * Keeps one TimeRow per driver id in a dictionary and forwards each per-driver update (times,
 * gaps, sectors, tyres, pits, retirement) to that row, silently ignoring ids it does not hold.
 * Rows come from the first child of a pool transform or, when the pool is empty, from the
 * LAPTIME_BASE resource. A position change fires an overtake or overtaken call on the row, moves
 * it and runs a duplicate-position check. Update then re-checks every frame and asks the network
 * for a refresh if duplicates last past the timeout. Session-best times live here and every row is
 * told when one improves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimesPanel : MonoBehaviour
{
	public Dictionary<int,TimeRow> rows = new Dictionary<int,TimeRow>();
	private float deployFraction = 1f;
	private bool deploy = true; //true = deploying / deployed; false = docking / docked
	private bool set = true; //true = already in correct state (deployed/docked); false = transition
	private float deployTime = 2f; //seconds
	/// <summary>
	/// Set from Helper.CurrentTimeMillis each time the deploy state actually flips, marking the
	/// start of the transition.
	/// </summary>
	private long deployStartMs;
	public bool detail;
	private bool debugLayout = false;
	/// <summary>
	/// True while two rows report the same position; the timer below runs from the moment it first
	/// became true.
	/// </summary>
	private bool invalid;
	private long invalidStartMs;
	/// <summary>
	/// Measured against Helper.CurrentTimeMillisKERS, the same clock used to set invalidStartMs, so
	/// both must keep using that clock.
	/// </summary>
	private long invalidTimeoutMs = 2000;

	public GameObject timerow_base;
	private bool handleAlign;

	/// <summary>
	/// Raised by setDirty and cleared by Update after it forces one layout rebuild.
	/// </summary>
	private bool _isDirty = false;

	public long overtakeHighlightDelayMs = 16000;
	private int inset = 3;

	public Transform timeRowPool;

	private GameObject MainViewer;

	//Best laptimes overall in the session
	public long bestLapMs = long.MaxValue;
	/// <summary>
	/// Each best starts at long.MaxValue, so the first time reported for it is always accepted.
	/// </summary>
	public long bestS1Ms = long.MaxValue;
	public long bestS2Ms = long.MaxValue;
	public long bestS3Ms = long.MaxValue;

	public bool hasDriver(int id)
	{
		return rows.ContainsKey(id);
	}

	public void Awake()
	{
		if (timeRowPool == null)
		{
			// Only runs when no pool was assigned in the Inspector.
			timeRowPool = GameObject.Find("OBJECT_POOL").transform.Find("TIME_ROW");	
		}

		MainViewer = GameObject.Find("Viewer");
	}

	/// <summary>
	/// The child is not detached here; addDriver reparents it under the panel, which takes it out
	/// of the pool so the next call returns a different child.
	/// </summary>
	public GameObject getPoolObject()
	{
		GameObject row = null;
		if (timeRowPool != null && timeRowPool.childCount > 0)
		{
			row =  timeRowPool.GetChild(0).gameObject;
		}
		else
		{
			row =  (GameObject)Instantiate(Resources.Load("LAPTIME_BASE"));
		}

		return row;
	}

	public void addDriver(int id, string name, string team, int carNumber, Color32 teamColor)
	{
        // pairHint stays null on this path and is passed as null to RenderActive.Show and
        // TimeRow.init.
        GameObject pairHint = null;
		//Find the pair hint amongst the pool, if exists
		//either in the scene or tucked away in the pool
		Transform hint;
		// A row left named for a driver the panel does not hold is moved back to the pool first.
		hint = transform.Find("DRIVER_"+id);
		if (hint != null && !hasDriver(id))
		{
			//Just mark it as free
			hint.SetParent(timeRowPool, false);
		}

		// Adding an id that already has a row only updates its name, so duplicate calls never
		// create a second row.
		if (!hasDriver(id))
		{
			//Add the pair render queue
			GameObject row = getPoolObject(); 
			RenderActive.Show(pairHint); //now part of the MAIN queue
			
			//Prepare and show the row
			row.name = "DRIVER_"+id;
			// Passing false keeps the row's local transform values instead of preserving its world
			// position.
			row.transform.SetParent(transform, false);
			RenderActive.Show(row);
			row.transform.localScale = new Vector3(1f,1f,1f);
			
			TimeRow timeRow = row.GetComponent<TimeRow>();
			timeRow.init(id, carNumber, teamColor, pairHint);
			timeRow.setName(name);
			timeRow.setTeamName(team);

			// The row is registered only after init, so every other method sees a fully
			// initialised row.
			rows.Add(id, timeRow);
		}
        else
        {
            rows[id].setName(name);
        }
	}
	
	public void setPosition(int driverId, int position)
	{
		if (!rows.ContainsKey(driverId)) 
		{
			return;
		}

		// Must be read before the next line overwrites the row's position, or every call would
		// look like "same position".
		int currentPos = getPosition(driverId);
		rows[driverId].setPosition(position);
		
		//FIRST, check whether this is an overtake
		if (position == currentPos)
		{
			//Same position, do nothing
			return;
		}
		else if (position < currentPos)
		{
			// A lower number is a better place, e.g. moving from 5 to 3 counts as an overtake.
			rows[driverId]._overtook();
		}
		else
		{
			rows[driverId]._overtaken();
		}
		
		//NOW change the position and row
		rows[driverId].setPosition(position);
		rows[driverId].setRow(position);
		handleAlign = true;

		// Two rows may briefly share a position while several updates arrive; this starts the
		// timer that handleInvalidity watches.
		checkValidity();
	}

	public void setLapNumber(int driverId, int lap)
	{
		if (!rows.ContainsKey(driverId)) 
		{
			return;
		}

		rows[driverId].setCurrentLap(lap);
	}

	/// <summary>
	/// Moves the row without overtake effects or a validity check.
	/// </summary>
	public void setUIPosition(int driverId, int position)
	{
		if (!rows.ContainsKey(driverId)) 
		{
			return;
		}
		
		rows[driverId].setPosition(position);
		rows[driverId].setRow(position);
	}

	public int getPosition(int driverId)
	{
		if (!rows.ContainsKey(driverId))
		{
			// 99 stands for "no row" and sorts behind any real position.
			return 99;
		}

		return rows[driverId].getPosition();
	}

	public void setTime(int driverId, long ms)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}
		
		TimeRow timeRow = rows[driverId];
		timeRow.setTimeMs(ms);
	}

	public long getTimeMs(int driverId)
	{
		if (!rows.ContainsKey(driverId))
		{
			return 0;
		}

		return rows[driverId].getTimeMs();
	}

	public string getTimeStr(int driverId)
	{
		if (!rows.ContainsKey(driverId))
		{
			return string.Empty;
		}
		
		return rows[driverId].getTimeStr();
	}

	public void setGapTime(int driverId, long ms)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}
		
		rows[driverId].setGapMs(ms);
	}

	public void setLeadTime(int driverId, long ms, int lappedCount)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}

		rows[driverId].setLeadMs(ms);
		rows[driverId].setLappedCount(lappedCount);
	}
	
	public void setSectorTime(int driverId, int sector, long ms)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}

		rows[driverId].setSectorMs(sector, ms);
	}
	
	public void setPersonalBestLap(int driverId, long ms)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}
		
		rows[driverId].setPersonalBestLapMs(ms);
	}

	public void setPersonalBestS1(int driverId, long ms)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}
		
		rows[driverId].setPersonalBestS1Ms(ms);
	}

	public void setPersonalBestS2(int driverId, long ms)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}
		
		rows[driverId].setPersonalBestS2Ms(ms);
	}

	public void setPersonalBestS3(int driverId, long ms)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}
		
		rows[driverId].setPersonalBestS3Ms(ms);
	}

	public void setBestLap(long ms)
	{
		// Uses <=, so an equal time also re-notifies all rows; a slower time is ignored. Example:
		// best 90000, new 89500 is stored and every row's bestLapUpdated runs.
		if (ms <= bestLapMs)
		{
			bestLapMs = ms;
			
			//Call it on all the rows
			IDictionaryEnumerator en = rows.GetEnumerator();
			while (en.MoveNext())
			{
				var kvp = en.Entry;
				TimeRow row = (TimeRow)kvp.Value;
				row.bestLapUpdated();
			}
		}
	}

	public void setBestS1(long ms)
	{
		if (ms <= bestS1Ms)
		{
			bestS1Ms = ms;
			
			//Call it on all the rows
			IDictionaryEnumerator en = rows.GetEnumerator();
			while (en.MoveNext())
			{
				var kvp = en.Entry;
				TimeRow row = (TimeRow)kvp.Value;
				row.bestS1Updated();
			}
		}
	}
	
	public void setBestS2(long ms)
	{
		if (ms <= bestS2Ms)
		{
			bestS2Ms = ms;
			
			//Call it on all the rows
			IDictionaryEnumerator en = rows.GetEnumerator();
			while (en.MoveNext())
			{
				var kvp = en.Entry;
				TimeRow row = (TimeRow)kvp.Value;
				row.bestS2Updated();
			}
		}
	}
	
	public void setBestS3(long ms)
	{
		if (ms <= bestS3Ms)
		{
			bestS3Ms = ms;
			
			//Call it on all the rows
			IDictionaryEnumerator en = rows.GetEnumerator();
			while (en.MoveNext())
			{
				var kvp = en.Entry;
				TimeRow row = (TimeRow)kvp.Value;
				row.bestS3Updated();
			}
		}
	}

	public void setTyreCompound(int driverId, int tyreCompound, int stint_number)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}

		rows[driverId].setTyreCompound(tyreCompound, stint_number);
	}

	public void setLocalDriver(int driverId)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}

		rows[driverId].isLocalDriver = true;
	}

    public void setNumPits(int driverId, int pits)
    {
        if (!rows.ContainsKey(driverId))
        {
            return;
        }
        
        rows[driverId].setNumPits(pits);
    }

	public long getGapMs(int driverId)
	{
		if (!rows.ContainsKey(driverId))
		{
			return 0;
		}

		return rows[driverId].getGapMs();
	}
	
	public string getGapStr(int driverId)
	{
		if (!rows.ContainsKey(driverId))
		{
			return string.Empty;
		}

		return rows[driverId].getGapStr();
	}

	public bool isRetired(int driverId)
	{
		if (!rows.ContainsKey(driverId))
		{
			// A driver with no row is treated as retired.
			return true;
		}

		return rows[driverId].isRetired();
	}

	public void retire(int driverId)
	{
		if (!rows.ContainsKey(driverId))
		{
			return;
		}

		rows[driverId].retire();
	}

	/// <summary>
	/// The row whose driver id matches gets carSelected; every other row gets carDeselected.
	/// </summary>
	public void carSelected(Car selectedCar)
	{
		IDictionaryEnumerator en = rows.GetEnumerator();
		while (en.MoveNext())
		{
			var kvp = en.Entry;
			TimeRow row = (TimeRow)kvp.Value;
			if(row.getDriverId() == selectedCar.getDriver().getId())
			{
				row.carSelected();
			}
			else
			{
				row.carDeselected();
			}
		}
	}

	public void carsDeselected()
	{
		IDictionaryEnumerator en = rows.GetEnumerator();
		while (en.MoveNext())
		{
			var kvp = en.Entry;
			TimeRow row = (TimeRow)kvp.Value;
			
			row.carDeselected();
		}
	}

	public void toggleDeploy()
	{
		_deploy(!deploy);
	}

	public void _deploy(bool deploy) 
	{
		// Requesting the current state does nothing, so the start time is not reset during a
		// transition.
		if (this.deploy != deploy)
		{
			// set = false marks the panel as moving toward the new deploy value.
			this.set = false;
			this.deploy = deploy;
			
			//Get the networktime - which may inherently have lag on it
			this.deployStartMs = Helper.CurrentTimeMillis();
		}
	}

	/// <summary>
	/// The two flags give four states: deploying, docking, deployed and docked.
	/// </summary>
	public bool isDeploying()
	{
		return (deploy /*deploy*/ && !set /*transition*/);
	}

	public bool isDocking()
	{
		return (!deploy /*!deploy*/ && !set /*transition*/);
	}

	public bool isDeployed()
	{
		return (deploy /*deploy*/ && set /*!transition*/);
	}

	public bool isDocked()
	{
		return (!deploy /*!deploy*/ && set /*!transition*/);
	}


	private void checkValidity()
	{
		var wasValid = (!invalid);
		invalid = !validate();
		// The start time is recorded only on the valid-to-invalid change, so repeated invalid
		// results do not push the timeout back.
		if (invalid && wasValid)
		{
			invalidStartMs = Helper.CurrentTimeMillisKERS();
		}
	}

	/// <summary>
	/// Returns false at the first repeated position; an empty panel is valid.
	/// </summary>
	private bool validate()
	{
		List<int> positions = new List<int>();
		IDictionaryEnumerator en = rows.GetEnumerator();
		while (en.MoveNext())
		{
			var kvp = en.Entry;
			TimeRow timeRow = (TimeRow)kvp.Value;
			
			int position = timeRow.getPosition();

			if (positions.Contains(position))
			{
				return false;
			}
			positions.Add(position);
		}
		
		return true;
	}

	private void handleInvalidity()
	{
		if (invalid)
		{
			long nMs = Helper.CurrentTimeMillisKERS();
			// Example: invalidStartMs 10000 and timeout 2000 means a refresh is requested on the
			// first frame at or after 12000 if positions are still duplicated.
			if (nMs >= (invalidStartMs + invalidTimeoutMs))
			{
				//invalid lasted too long, request a data refresh
				ViewerManager vMgr = MainViewer.GetComponent<ViewerManager>();
				vMgr.m_Network.requestRefresh();
				
				//Stop refreshing TOO often
				invalid = false;
			}
			else 
			{
				// Re-checks each frame before the timeout so the flag clears as soon as positions
				// become unique.
				invalid = !validate();
			}
		}

	}

	//aligns the rows to the position values
	public void align()
	{
		IDictionaryEnumerator en = rows.GetEnumerator();
		while (en.MoveNext())
		{
			var kvp = en.Entry;
			TimeRow timeRow = (TimeRow)kvp.Value;

			int position = timeRow.getPosition();
			int driverId = timeRow.getDriverId();

			// Relies on rows being named "DRIVER_" + id by addDriver; the sibling index equals the
			// position, so layout order follows the standings.
			this.transform.Find("DRIVER_"+driverId).SetSiblingIndex(position);
		}
	}

	public void setDirty()
	{
		_isDirty = true;
	}

	// Update is called once per frame
	public void Update()
	{
		// Runs before the relayout so a pending refresh request is not delayed by layout work.
		handleInvalidity();

		if (_isDirty)
		{
			// Disabling and re-enabling the VerticalLayoutGroup makes it recompute child
			// placement.
			gameObject.GetComponent<VerticalLayoutGroup>().enabled = false;
			gameObject.GetComponent<VerticalLayoutGroup>().enabled = true;
	
			_isDirty = false;
		}
	}



}
