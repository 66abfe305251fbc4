/*
 * Holds one track's data and, once set up, ties it to the scene's viewer and a TrackManager added
 * to this same object. init must run before Prepare, since Prepare reads the m_track and m_Viewer
 * fields that init fills. Prepare walks every team on the track, binds each car that is present to
 * its driver and team, and marks the local team's drivers as local with their viewer panels. It
 * then reports the connection as established to the network.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackObject : MonoBehaviour {

	public Manager			m_LocalManager;
	public GameObject		MainViewer;
	public ViewerManager   	m_Viewer;
	public TrackManager		m_trackManager;
	public Track 			m_track;
	public bool				_init = false;
	
	// for game upgrade
	public Transform		track_path;
	public Transform		pit_path;
	
	// for viewer
	public Transform		editor_track_path;
	public Transform		editor_pit_path;

	/// <summary>
	/// The TrackManager was added by init, so it is destroyed together with this object.
	/// </summary>
	void OnDestroy(){
		m_track = null;
		Destroy(this.m_trackManager);
	}
	
	public void setTrack(Track setTrack) {		
		this.m_track		= setTrack;
	}
	
	/// <summary>
	/// The _init flag turns repeat calls into no-ops, so a Track passed to setTrack afterwards is
	/// not replaced by a fresh one.
	/// </summary>
	public void init() {
		if (!_init) {
			MainViewer = GameObject.Find("Viewer");
			m_Viewer = MainViewer.GetComponent<ViewerManager>();
			this.gameObject.AddComponent<TrackManager>();
			this.m_trackManager = this.gameObject.GetComponent<TrackManager>();
			this.m_track = new Track();
			_init = true;
		}
	}
	
	// prepare cars for launch
	public void Prepare() {
		bool localPlayerFound = false;
		Dictionary<int, Team> teams = m_track.getTeams();
		
		foreach(KeyValuePair<int, Team> Item in teams) {
			Team team = Item.Value;
			
			// A team counts as local only when a local manager exists, has a team, and the ids
			// match.
			bool isLocalTeam = m_LocalManager != null && m_LocalManager.getTeam() != null && team.getId() == m_LocalManager.getTeam().getId();
			
			if (isLocalTeam)
			{
				m_Viewer.weather.setForecastMinutes(team.getWeatherForecastMinutes());
			}
			
			// Each driver slot is checked on its own, so a team with a single car on track still
			// gets that car bound.
			if (m_track.hasCar(team.getDriver1Id()))
			{
				Car driver = m_track.getCar(team.getDriver1Id());
				driver.getDriver().setTeam(team);
				driver.getDriver().setCar(driver);
				driver.getDriver().setName(driver.getName());
				
				if (isLocalTeam)
				{
					localPlayerFound = true;
					
					driver.getDriver().setLocal(true);
					driver.setLocal();
					StartCoroutine(m_Viewer.setDriver1UI(driver));
					
				}
			}
			
			if (m_track.hasCar(team.getDriver2Id()))
			{
				Car driver = m_track.getCar(team.getDriver2Id());
				driver.getDriver().setTeam(team);
				driver.getDriver().setCar(driver);
				driver.getDriver().setName(driver.getName());
				
				if (isLocalTeam)
				{
					localPlayerFound = true;
					
					driver.getDriver().setLocal(true);
					driver.setLocal();
					StartCoroutine(m_Viewer.setDriver2UI(driver));
				}
			}			
		}
		m_Viewer.m_Network.sendMessage(Network.message.CONNECTION_INFO, 3);
		m_Viewer.m_Network.setConnectionPhase(NetworkMono.ConnectionPhase.CONNECTED);
	}
}
