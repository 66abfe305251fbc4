/*
 * Switches a times panel header between leaderboard, sector and tyre layouts. Each switch hides
 * every child of this object, shows the array stored for the chosen layout, and passes the same
 * change to every TimeRow under time_row_panel so the rows match the header. changeViewable swaps
 * one named header child for another and then saves the active children as the current layout's
 * array. Awake opens on the leaderboard layout.
 */
using UnityEngine;

public class TimesPanelHeader : MonoBehaviour {
	public enum panel_selection {LEADERBOARD, SECTOR, TYRE};

	public GameObject[] leader_board;
	public GameObject[] sector_board;
	public GameObject[] tyre_board;
	public GameObject time_row_panel;
	public panel_selection current_panel;


	public void Awake ()
	{
		changeToLeader();
	}

	/// <summary>
	/// Any string other than "leader", "sector" or "tyre" matches no case and leaves the panel
	/// unchanged.
	/// </summary>
	public void changeToPanel(string board)
	{
		switch (board)
		{
		case "leader":
			changeToLeader();
			break;
		case "sector":
			changeToSectors();
			break;
		case "tyre":
			changeToTyre();
			break;
		}
	}

	public void changeToLeader ()
	{
		current_panel = panel_selection.LEADERBOARD;
		// Hiding every child first leaves only the entries in leader_board visible afterwards.
		for(int i = 0; i < transform.childCount; i++)
		{
			RenderActive.Hide(transform.GetChild(i).gameObject);
		}
		for(int e = 0; e < leader_board.Length; e++)
		{
			RenderActive.Show(leader_board[e]);
		}
		for(int j = 0; j < time_row_panel.transform.childCount; j++)
		{
			time_row_panel.transform.GetChild(j).GetComponent<TimeRow>().changeToLeader();
		}
	}

	public void changeToSectors ()
	{
		current_panel = panel_selection.SECTOR;
		for(int i = 0; i < transform.childCount; i++)
		{
			RenderActive.Hide(transform.GetChild(i).gameObject);
		}
		for(int e = 0; e < sector_board.Length; e++)
		{
			RenderActive.Show(sector_board[e]);
		}
		for(int j = 0; j < time_row_panel.transform.childCount; j++)
		{
			time_row_panel.transform.GetChild(j).GetComponent<TimeRow>().changeToSectors();
		}
	}

	public void changeToTyre ()
	{
		current_panel = panel_selection.TYRE;
		for(int i = 0; i < transform.childCount; i++)
		{
			RenderActive.Hide(transform.GetChild(i).gameObject);
		}
		for(int e = 0; e < tyre_board.Length; e++)
		{
			RenderActive.Show(tyre_board[e]);
		}
		for(int j = 0; j < time_row_panel.transform.childCount; j++)
		{
			time_row_panel.transform.GetChild(j).GetComponent<TimeRow>().changeToTyre();
		}
	}

	public void changeViewable(string oldObject, string newObject, bool automatic_changes)
	{
		RenderActive.Hide(transform.FindChild(oldObject).gameObject);
		GameObject header = transform.FindChild(newObject).gameObject;
		header.GetComponent<TimePanelHeadButton> ().automatic_changes = automatic_changes;
		RenderActive.Show(header);
		// Holds the active children in child order, up to ten; slots past the last active child
		// stay null.
		GameObject[] panel = new GameObject[10];
		int index = 0;
		for(int i = 0; i < transform.childCount; i++)
		{
			if(transform.GetChild(i).gameObject.activeSelf)
			{
				panel[index] = transform.GetChild(i).gameObject;
				index = index + 1;
			}
		}

		// Only the array for the layout now shown is replaced, so switching back to that layout
		// later restores this edited set.
		switch (current_panel)
		{
		case panel_selection.LEADERBOARD:
			leader_board = panel;
			break;
		case panel_selection.SECTOR:
			sector_board = panel;
			break;
		case panel_selection.TYRE:
			tyre_board = panel;
			break;
		}

		// Each row gets the same child names, so its columns follow the header's swap.
		for(int j = 0; j < time_row_panel.transform.childCount; j++)
		{
			time_row_panel.transform.GetChild(j).GetComponent<TimeRow>().changeViewable(oldObject, newObject);
		}
	}  
}
