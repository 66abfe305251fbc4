/*
 * Keeps a static registry of Track objects by id, shared by every TrackManager. Tracks are loaded
 * into it from length-prefixed byte buffers, taken either from a bundled resource or from bytes
 * fetched through the splash screen's loader. getTrack never returns null; it creates and
 * registers a new Track for an unknown id. Loading a buffer replaces any entry with the same id.
 * The scene objects found in Awake are used to attach the loaded track to the viewer and, on the
 * remote path, to trigger a reconnect.
 */
using UnityEngine;


using System.Collections;

using System.IO;

using System.Collections.Generic;

using Network;



public class TrackManager : MonoBehaviour {

	private static Dictionary<int, Track> tracks = new Dictionary<int, Track>();

	public GameObject viewer;

	public GameObject editor_track;

	public GameObject splash;

	public GameObject track_camera;

	public Transform track_image;

	public bool dataAlreadyLoaded;
	
	public bool imageAlreadyLoaded;

	public bool hasTrack(int trackId) {

		if(tracks.ContainsKey(trackId)) {

			return true;
		
		} else {
			return false;
		}
	}

	public Track getTrackByID(int trackId) {

		return TrackManager.getTrack(trackId);

	}



	public void Awake() {

		viewer = GameObject.Find("Viewer");

		editor_track = GameObject.Find("Viewer/Track");

		splash = GameObject.Find("Splash");

		track_camera = GameObject.Find("Viewer/Camera");

		track_image = GameObject.Find("Viewer/Track/TRACK_IMAGE").transform;

	}



	public static Track getTrack(int trackId) {

		if(!tracks.ContainsKey(trackId)) {

			Track track = new Track(trackId);
			
			tracks.Add(trackId, track); 

		}
		return tracks[trackId];
	}    



	public void resetTracks() {

	    		tracks.Clear();

	}



	/// <summary>
	/// Destroys the scene children under the path, pit and car holders and resets each Track, but
	/// keeps them registered. resetTracks, by contrast, drops every entry.
	/// </summary>
	public void clearTracks() {

		GameObject pathGameObject = GameObject.Find ("Viewer/Track/TRACK_PATH");
		deleteChildren (pathGameObject.transform);

		GameObject pitLaneGameObject = GameObject.Find ("Viewer/Track/PIT_PATH");
		deleteChildren (pitLaneGameObject.transform);

		GameObject carsGameObject = GameObject.Find ("Viewer/Track/CARS");
		deleteChildren (carsGameObject.transform);

		foreach(Track track in tracks.Values) {

			track.reset();

		}

	}



	/// <summary>
	/// Walks the children from last to first. Unity's Destroy takes effect at the end of the frame,
	/// so childCount does not shrink during the loop.
	/// </summary>
	private void deleteChildren(Transform go_parent) {

		for(int i = go_parent.childCount - 1; i >= 0; i--) {

			Destroy(go_parent.GetChild(i).gameObject);

		}

	}



	public void loadTrackFromBuffer(byte[] data_file) {

		MessageStruct tmpLoadStruct = new MessageStruct (data_file);

		Track track = new Track ();

		// The leading int is the length prefix written by writeTrackToFile. It is read only to
		// move past it.
		int length = tmpLoadStruct.getInt ();

		track.loadData (tmpLoadStruct);

		track.loaded = true;

		// Remove followed by Add replaces any entry under the same id, including one that getTrack
		// created earlier.
		if (tracks.ContainsKey (track.getId ())) {

			tracks.Remove (track.getId ());

		}

		tracks.Add (track.getId (), track);

		viewer.GetComponent<NetworkMono>().tryReconnect(0, false);
	}

	public void loadTrackFromLocalBuffer(byte[] data_file) {

		MessageStruct tmpLoadStruct = new MessageStruct (data_file);

		Track track = new Track ();

		int length = tmpLoadStruct.getInt ();

		track.loadData (tmpLoadStruct);

		track.loaded = true;

		if (tracks.ContainsKey (track.getId ())) {

			tracks.Remove (track.getId ());

		}

		tracks.Add (track.getId (), track);

	}



	/// <summary>
	/// Returns null rather than an iterator, so it works as a plain call that only starts the
	/// loading coroutines.
	/// </summary>
	public IEnumerator loadTrack(int trackId) {

		if (this.hasTrack(trackId)) { 

			return null;

		}

		StartCoroutine(loadTrackData(trackId));
		splash.GetComponent<LoadSceneObjects>().startLoadingTrackResources();

		return null;

	}



	public void loadLocalTrack(int trackId) {
		TextAsset localTrackFile = Resources.Load<TextAsset>("data");

		loadTrackFromLocalBuffer(localTrackFile.bytes);

		TrackObject trackObject = GetComponent<TrackObject> ();

		trackObject.setTrack (TrackManager.getTrack(trackId));
	}



	public IEnumerator loadTrackData(int trackId) {
		
		// The flag is set before the fetch yields, so a later call skips the fetch even while the
		// first one is still running.
		if(!dataAlreadyLoaded) {
			byte[] track_data = new byte[0];
			dataAlreadyLoaded = true;
			// The result is not read from the empty array passed in; the bytes are read afterwards
			// from the loader's track_data field.
			yield return StartCoroutine(splash.GetComponent<LoadSceneObjects>().queueLoadingTrackBytes(trackId, track_data));
			viewer = GameObject.Find("Viewer");

			editor_track = GameObject.Find("Viewer/Track");

			splash = GameObject.Find("Splash");

			track_camera = GameObject.Find("Viewer/Camera");

			track_image = GameObject.Find("Viewer/Track/TRACK_IMAGE").transform;
			track_data = splash.GetComponent<LoadSceneObjects>().track_data;
			// Buffers of 10 bytes or fewer are not parsed, and the viewer's track is left
			// unchanged.
			if(track_data.Length > 10) {
				this.loadTrackFromBuffer(track_data);
				TrackObject trackObject = editor_track.GetComponent<TrackObject> ();
				trackObject.setTrack (TrackManager.getTrack(trackId));
				track_camera.GetComponent<FollowCar>().updateMaxZoomLevel();
			}
			
			// If loading did not register the id, this call does.
			Track track = TrackManager.getTrack(trackId);
		} else {
			Track track = TrackManager.getTrack(trackId);
		}

		yield return null;
	}

	public IEnumerator loadTrackImage(int trackId) {
		if(!imageAlreadyLoaded) {
			Material image_material = track_image.GetComponent<Renderer>().sharedMaterial;
			Texture2D track_texture = new Texture2D(128, 128, TextureFormat.ARGB32, true, true);
			imageAlreadyLoaded = true;
			yield return StartCoroutine(splash.GetComponent<LoadSceneObjects>().queueLoadingTrackTextures(trackId, track_texture));
			// Set on the shared material, so every renderer using that material shows this
			// texture.
			image_material.mainTexture = track_texture;
		}
		yield return null;
	}

	/// <summary>
	/// Produces the same framing that loadTrackFromBuffer expects: a payload length int, then the
	/// payload.
	/// </summary>
	public void writeTrackToFile(int trackId, string filename) {
		Track track = TrackManager.getTrack (trackId);
		
		MessageStruct data = track.saveData ();
		
		int len = data.getLength ();
		MessageStruct sendData = new MessageStruct ();
		sendData.writeInt (len);
		sendData.writeBytes (data);
		
		File.WriteAllBytes (filename, sendData.getBytes ());
	}


}
