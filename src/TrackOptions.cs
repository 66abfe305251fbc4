/*
 * Returns the fixed list of selectable tracks. Each entry pairs a display name with a data path
 * and a texture path that share one folder name under tracks/data and tracks/textures.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TrackOptions {

	/// <summary>
	/// Builds a fresh list on each call, so a caller may reorder or change it without affecting
	/// later calls. The seventeen entries keep the order in which they are added, so Australia is
	/// index 0 and Turkey index 16.
	/// </summary>
	public static List<TrackOption> getTracks() {
		List<TrackOption> trackList = new List<TrackOption>();

		// Every path follows the same pattern: tracks/data/ or tracks/textures/, then one
		// lowercase folder name, with no file extension.
		trackList.Add (new TrackOption("Australia", 
		                               "tracks/data/australia", 
		                               "tracks/textures/australia"));

        trackList.Add(new TrackOption("Malaysia",
                                       "tracks/data/malaysia",
                                       "tracks/textures/malaysia"));

		trackList.Add (new TrackOption("China", 
		                               "tracks/data/china", 
		                               "tracks/textures/china"));

		trackList.Add (new TrackOption("Bahrain", 
		                               "tracks/data/bahrain", 
		                               "tracks/textures/bahrain"));

        trackList.Add(new TrackOption("Spain",
                                       "tracks/data/spain",
                                       "tracks/textures/spain"));

        trackList.Add(new TrackOption("Monaco",
                                       "tracks/data/monaco",
                                       "tracks/textures/monaco"));
		
		// Display name and folder name differ here, so code that goes from a selection to its
		// files must use the path fields rather than build paths from the name.
		trackList.Add (new TrackOption("Britain", 
		                               "tracks/data/great_britain", 
		                               "tracks/textures/great_britain"));

        trackList.Add(new TrackOption("Hungary",
                                       "tracks/data/hungary",
                                       "tracks/textures/hungary"));

        trackList.Add(new TrackOption("Belgium",
                                       "tracks/data/belgium",
                                       "tracks/textures/belgium"));

        trackList.Add(new TrackOption("Italy",
                                       "tracks/data/italy",
                                       "tracks/textures/italy"));

        trackList.Add(new TrackOption("Singapore",
                                       "tracks/data/singapore",
                                       "tracks/textures/singapore"));

        trackList.Add(new TrackOption("Japan",
                                       "tracks/data/japan",
                                       "tracks/textures/japan"));

        trackList.Add(new TrackOption("Brazil",
                                       "tracks/data/brazil",
                                       "tracks/textures/brazil"));

        // The folder name uses an underscore where the display name has a space.
        trackList.Add(new TrackOption("Abu Dhabi",
                                       "tracks/data/abu_dhabi",
                                       "tracks/textures/abu_dhabi"));

        trackList.Add(new TrackOption("Europe",
                                       "tracks/data/europe",
                                       "tracks/textures/europe"));

        trackList.Add(new TrackOption("Germany",
                                       "tracks/data/germany",
                                       "tracks/textures/germany"));

        trackList.Add(new TrackOption("Turkey",
                                       "tracks/data/turkey",
                                       "tracks/textures/turkey"));

		return trackList;
	}
}
