/*
 * Drives one row of a race timing table in a Unity UI. It turns lap, sector, gap and best times
 * held in milliseconds into label text, and colours each value by comparing it with this driver's
 * personal bests and the overall bests kept on the nearest TimesPanel ancestor. Awake must run
 * first to find the tyre pool, the Container and the ViewerManager, then init, and only then the
 * setters the caller pushes data through, such as setPosition, setSectorMs, setTimeMs and
 * setBestMs. Three panel sets (leaderboard, sector, tyre) sit under one Container, and one set is
 * shown at a time. Each frame, Update ends expired overtake highlights, copies the current tyre
 * stint from the car's strategy, and repaints the row background only when retirement, selection
 * or sibling order changed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TimeRow : MonoBehaviour	{
		
		/// <summary>
		/// Race position. Values of 1 or less are treated as the leader, so the gap and lead labels
		/// show "---" instead of a number.
		/// </summary>
		public int position;
		/// <summary>
		/// The last lap time. timeSet turns true on the first setTimeMs, and bestLapUpdated checks
		/// it so that an unset time of 0 is never coloured as a best.
		/// </summary>
		private long timeMs;
		private string timeStr;
		private bool timeSet;
		
		/// <summary>
		/// Each sector keeps its time, its text and a flag. setSectorMs clears all three flags on
		/// every call and sets them again for sectors 1 up to the one just reported, and the flags
		/// decide how many sector glyphs get a colour.
		/// </summary>
		private long s1Ms; private string s1Str;	private bool s1Set;
		private long s2Ms; private string s2Str;	private bool s2Set;
		private long s3Ms; private string s3Str;	private bool s3Set;
		
		/// <summary>
		/// Starts at long.MaxValue so the first setBestMs always lowers it. After that it only ever
		/// decreases.
		/// </summary>
		private long bestMs = long.MaxValue; private string bestStr; private bool bestSet;
		/// <summary>
		/// Personal bests start at long.MaxValue so any real time compares as equal or better.
		/// Awake sets them to the same value again.
		/// </summary>
		private long personalBestLapMs = long.MaxValue;
		private long personalBestS1Ms = long.MaxValue;
		private long personalBestS2Ms = long.MaxValue;
		private long personalBestS3Ms = long.MaxValue;

		private long gapMs; private string gapStr; private bool gapSet;
		/// <summary>
		/// When lappedCount is above zero, setLeadMs leaves leadStr alone, so the "+N" laps text
		/// from setLappedCount stays.
		/// </summary>
		private long leadMs; private int lappedCount; private string leadStr; private bool leadSet;
		private int numPits;

		private int rowNum;
		private int driverId;
		public string driverName = string.Empty;

		/// <summary>
		/// The overtake flags are paired with end times on the Helper.CurrentTimeMillisKERS clock.
		/// Update compares against those times to restore the grey position colour.
		/// </summary>
		private bool retired; private bool overtook; private long overtookEndTimeMs;
		private bool overtaken; private long overtakenEndTimeMs;
		
		private bool bestLap; private bool bestS1; private bool bestS2; private bool bestS3;
		/// <summary>
		/// cancelBestS1..S3 read personalBestS1..S3 to decide whether a sector falls back to the
		/// personal-best green or to grey.
		/// </summary>
		private bool personalBestLap; private bool personalBestS1; private bool personalBestS2; private bool personalBestS3; private bool personalBestLapSet;

		private bool selected;

		//New variables and text boxes for OTH-325 - detailed view
		public long lastSector1Gap;
		/// <summary>
		/// Each lastSector*Gap and lastLapGap holds the previous time for that sector or lap, with
		/// 0 meaning none has arrived yet. The matching Str and Label show the signed change from
		/// that previous time to the new one.
		/// </summary>
		public string lastSector1GapStr;
		public Text lastSector1GapLabel;
		public long lastSector2Gap;
		public string lastSector2GapStr;
		public Text lastSector2GapLabel;
		public long lastSector3Gap;
		public string lastSector3GapStr;
		public Text lastSector3GapLabel;
		public long lastLapGap;
		public string lastLapGapStr;
		public Text lastLapGapLabel;
		/// <summary>
		/// Colour codes in HTML style that get spliced into the rich-text sector glyphs.
		/// setSectorMs rewrites one of them each time its sector is reported.
		/// </summary>
		private string sec1col="#CCCCCC";
		private string sec2col="#CCCCCC";
		private string sec3col="#CCCCCC";

		/// <summary>
		/// Every Text[] field receives the same value in each of its entries, so one piece of data
		/// appears on several panels at once.
		/// </summary>
		public Text[] positionLabel;

		public Text[] nameLabel;
		public Text[] teamLabel;
		
		public Text[] s1Label;
		public Text[] s2Label;
		public Text[] s3Label;
		
		public Text[] timeLabel;
		public Text leadLabel;
		public Text[] gapLabel;
		public Text[] bestLabel;
		public Text pitsLabel;
		public Text[] driverLabel;
		public Image[] driverNumBack;
		public Image[] driverColor;

		//New fields for sector based colours OTH-100
		public Text[] s1BestLabel;
		public Text[] s2BestLabel;
		public Text[] s3BestLabel;
		/// <summary>
		/// Shows three glyphs, one per sector, built as rich text in setSectorMs.
		/// </summary>
		public Text sectors_text;

		//New text field for tyre OTH-330
		public Text[] tyreLabel;
		public Image[] tyreImage;
		/// <summary>
		/// Parent of the per-stint tyre panels. removeTyres returns every child except the first to
		/// tyrePool.
		/// </summary>
		public GameObject tyreHistory;
		public Text[] tyreStint;
		private int previousCompound = -1;
		/// <summary>
		/// Update copies the current stint's tyre age into this field every frame.
		/// </summary>
		public  int tyreStintLength = 0;
		public Text lapCount;
		/// <summary>
		/// Current lap. setCurrentLap sets it directly, and setSectorMs adds one each time sector 3
		/// is reported.
		/// </summary>
		public int lap;


		/// <summary>
		/// Starts at -1, which a real sibling index never equals, so the first Update always paints
		/// the background.
		/// </summary>
		public int last_siblingIndex = -1;
		public int siblingIndex;
		public int siblingIndex2;

		/// <summary>
		/// Stints are keyed by stint number. addTyre uses that key to ignore a stint it already
		/// has, while addStint calls Dictionary.Add, which throws on a duplicate key.
		/// </summary>
		public Dictionary<int, Strategy.Stint> stints;
		public Dictionary<int, ExpandTyreView> tyreViews;

		//for switching panels
		public GameObject[] leader_board;
		public GameObject[] sector_board;
		public GameObject[] tyre_board;
		public enum panel_selection {LEADERBOARD, SECTOR, TYRE}

		/// <summary>
		/// Set in init from the track's car list. Update reads its strategy every frame, so init
		/// has to run before the first Update.
		/// </summary>
		public Car car_class;
		public Transform container;

		/// <summary>
		/// Picks the second background palette in Update: amber and green instead of red and white.
		/// </summary>
		public bool isLocalDriver;

		public ViewerManager viewer_manager;

		public panel_selection current_panel;

		public Transform tyrePool;

		/// <summary>
		/// The values of retired and selected seen by the last background repaint. Update compares
		/// against them to skip repainting when nothing changed.
		/// </summary>
		public bool last_retired;
		public bool last_selected;

		/// <summary>
		/// Looks up "OBJECT_POOL"/"TYRE_PANELS", the child "Container" and the "Viewer" object by
		/// name. GameObject.Find returns null for a missing object, so each of these has to exist
		/// in the scene or the chained access throws. The dictionaries are also created here, which
		/// means addStint and addTyre depend on Awake having run.
		/// </summary>
		public void Awake(){
			tyrePool = GameObject.Find("OBJECT_POOL").transform.Find("TYRE_PANELS");
			container = transform.Find("Container");
		viewer_manager = GameObject.Find("Viewer").GetComponent<ViewerManager> ();
		personalBestLapMs = long.MaxValue;
		personalBestS1Ms = long.MaxValue;
		personalBestS2Ms = long.MaxValue;
		personalBestS3Ms = long.MaxValue;
		stints = new Dictionary<int, Strategy.Stint>();	
		tyreViews = new Dictionary<int, ExpandTyreView>();	
	}

		/// <summary>
		/// Prepares a fresh row. It connects the row's FixScrollRect to the ScrollRect two levels
		/// up, resets every label to its placeholder, paints the car number backgrounds in the team
		/// colour, looks up this driver's Car, and starts on the leaderboard panel.
		/// </summary>
		public void init(int c_driverId, int carNumber, Color32 teamColor, GameObject detailed_go) {
		FixScrollRect fsr = gameObject.GetComponent<FixScrollRect>();
		// The row must sit exactly two levels below the ScrollRect object, because
		// transform.parent.parent is used with no check.
		ScrollRect sr = transform.parent.parent.GetComponent<ScrollRect>();
		fsr.MainScroll = sr;
			driverId = c_driverId;
			
			changeStringInTextArray(driverLabel, carNumber.ToString());
			changeStringInTextArray(teamLabel, string.Empty);
			changeStringInTextArray(positionLabel, string.Empty);
			
			changeStringInTextArray(nameLabel, string.Empty);
			changeStringInTextArray(timeLabel, "--:--:--");
			changeStringInTextArray(gapLabel, "---");
			lastSector1GapLabel.text = "---";
			lastSector2GapLabel.text = "---";
			lastSector3GapLabel.text = "---";
			lastLapGapLabel.text = "---";
			
			// Sector 0 matches no case in setSectorMs, so this call only clears the sector flags
			// and draws all three glyphs in the faint colour. It also needs a TimesPanel ancestor
			// already present.
			setSectorMs(0, long.MaxValue);
			pitsLabel.text = "0";
			
			changeColourInImageArray(driverNumBack, teamColor);
			changeColourInImageArray(driverColor, teamColor);

			TrackObject track = viewer_manager.m_track.GetComponent<TrackObject>();
			car_class = track.m_track.getCar (driverId);

// When the team colour is too dark to read against, the car number text is switched to white.
if(Helper.tooDark(teamColor)){
				changeColourInTextArray (driverLabel, new Color (1, 1, 1));
			}
changeToLeader();
		}
//add a stint
public void addStint(int stintId, Strategy.Stint stint) {
	stints.Add(stintId, stint);
}
/// <summary>
/// Negative laps are clamped to 0 before display, so -1 shows as "0".
/// </summary>
public void setCurrentLap(int lapno) {
lap = lapno;
	if (lap < 0) {
		lap = 0;
	}
	lapCount.text = lap.ToString();
}

		/// <summary>
		/// Hides every Container child and then shows only the ones listed for this panel, so a
		/// child missing from leader_board stays hidden. The other two changeTo methods follow the
		/// same pattern.
		/// </summary>
		public void changeToLeader(){
			current_panel = panel_selection.LEADERBOARD;
			for (int j = 0; j < container.childCount; j++) {
				RenderActive.Hide(container.GetChild (j).gameObject);
			}
			for (int i=0; i<leader_board.Length; i++){
				RenderActive.Show(leader_board[i]);
			}
		}
		public void changeToSectors(){
			current_panel = panel_selection.SECTOR;
			for (int j = 0; j < container.childCount; j++) {
				RenderActive.Hide(container.GetChild (j).gameObject);
			}
			for (int i=0; i<sector_board.Length; i++){
				RenderActive.Show(sector_board[i]);
			}
		}
		public void changeToTyre(){
			current_panel = panel_selection.TYRE;
			for (int j = 0; j < container.childCount; j++) {
				RenderActive.Hide(container.GetChild (j).gameObject);
			}
			for (int i=0; i<tyre_board.Length; i++){
				RenderActive.Show(tyre_board[i]);
			}
		}

		/// <summary>
		/// Swaps one named child for another, then records every active Container child as the
		/// current panel's set, so a later changeTo call for this panel brings back the same
		/// choice. The array has ten slots: any slots left over stay null, and the Container may
		/// have at most ten active children here.
		/// </summary>
		public void changeViewable(string oldObject, string newObject){
			RenderActive.Hide (container.FindChild (oldObject).gameObject);
			RenderActive.Show (container.FindChild (newObject).gameObject);
			GameObject[] new_viewable = new GameObject[10];
			int count = 0;
			for (int i = 0; i < container.childCount; i++) {
				if (container.GetChild (i).gameObject.activeSelf) {
				new_viewable [count] = container.GetChild (i).gameObject;
					count++;
				}
			}
			switch (current_panel) {
			case panel_selection.LEADERBOARD:
				leader_board = new_viewable;
				break;
			case panel_selection.SECTOR:
				sector_board = new_viewable;
				break;
			case panel_selection.TYRE:
				tyre_board = new_viewable;
				break;
			}
		}

		/// <summary>
		/// Writes the same text to each element. A null array throws in the foreach.
		/// </summary>
		public void changeStringInTextArray (Text[] textArr, string str) {
			foreach (Text t in textArr) {
				t.text = str;
			}
		}
		public void changeColourInTextArray (Text[] textArr, Color col) {
			foreach (Text t in textArr) {
				t.color = col;
			}
		}
		public void changeColourInImageArray (Image[] imgArr, Color col) {
			foreach (Image t in imgArr) {
				t.color = col;
			}
		}

		public int getDriverId() {
			return driverId;
		}
		/// <summary>
		/// Moving the row in the hierarchy changes its sibling index, and Update then repaints the
		/// alternating background stripe.
		/// </summary>
		public void setRow(int rowNum) {
			this.rowNum = rowNum;
			transform.SetSiblingIndex (rowNum);
		}
		public int getRow() {
			return rowNum;
		}
		
		/// <summary>
		/// Re-runs setGapMs and setLeadMs with the stored values so the text follows a change
		/// between leader and non-leader. For example, a car dropping from P1 to P2 has its "---"
		/// replaced by its formatted gap.
		/// </summary>
		public void setPosition(int position) {
			this.position = position;
		changeStringInTextArray (positionLabel, string.Empty+position.ToString());
			if(position <= 1) {
				changeStringInTextArray(gapLabel, "---");
			}
			setGapMs(gapMs);
			setLeadMs(leadMs);
		}
		public int getPosition() {
			return position;
		}
		/// <summary>
		/// Writes the full name to every nameLabel, then to indices 1 and 2 again, so nameLabel
		/// needs at least three entries.
		/// </summary>
		public void setName(string name){
		
		changeStringInTextArray(nameLabel, name);
		driverName = name;

		string[] splitName = name.Split(' ');

		string shortName = splitName[0].ToUpper();
		if(splitName.Length > 1 && splitName[1].Length >= 3){
			shortName = shortName+" "+splitName[1].Substring (0,3).ToUpper();
		} else {
			if(splitName.Length > 2){
				if(splitName[2].Length >= 3){
					shortName = shortName+" "+splitName[1].Substring (0,1).ToUpper ()+" "+splitName[2].Substring (0,1).ToUpper ();
				}
			}
		}
		nameLabel[1].text = driverName ;
		nameLabel[2].text = driverName;
		}
		public void setTeamName(string team){
		changeStringInTextArray (teamLabel, team);
		}
		public string getName() {
			return driverName;
		}
		
		/// <summary>
		/// Takes a completed lap time and handles it in two parts. The first part shows the signed
		/// change from the previous lap: more than 1000 ms slower is red, faster is green (magenta
		/// when it equals the panel's best lap), and anything else is grey. The second part formats
		/// the lap itself as m:ss.cc and colours it against the personal and overall best.
		/// </summary>
		public void setTimeMs(long ms) {

			//Lap Gap

			if(lastLapGap!=0) {
				long deltaMs=ms-lastLapGap;				
				// C# / and % keep the sign of the dividend, so Abs is taken on each part. Example:
				// previous 92,340 and new 91,100 give a delta of -1,240, so the hundredths are
				// |−240|/10 = 24 and the seconds are |−1| = 1, and the text is "-01.24". Minutes
				// are left out of the text.
				int deltaCentiSeconds = (int) (Math.Abs(deltaMs % 1000) / 10);
				int deltaSecs = (int) (Math.Abs(deltaMs / 1000) % 60);
				int deltaMins = (int) (Math.Abs(deltaMs / 1000 / 60));
				bool deltaSecsUnder10 = deltaSecs < 10;
				bool deltaCentiSecondsUnder10 = deltaCentiSeconds < 10;
				lastLapGapStr= deltaMs < 0 ? "-" : "+";
				if(deltaSecsUnder10) 
					lastLapGapStr+="0" + deltaSecs + ".";
				else
					lastLapGapStr+=string.Empty + deltaSecs + ".";
				if(deltaCentiSecondsUnder10) 
					lastLapGapStr+="0" + deltaCentiSeconds;
				else
					lastLapGapStr+=string.Empty + deltaCentiSeconds;
				//temp
				lastLapGapLabel.text = lastLapGapStr;
				//end temp
				if(deltaMs > 1000) {
					lastLapGapLabel.color = new Color32(0xff, 0x33, 0x33, 0xff);		
				} else if(deltaMs < 0) {
					// GetComponentsInParent(true) also searches inactive ancestors, and [0] takes
					// the nearest one. Without any TimesPanel ancestor, the index throws.
					TimesPanel parentTimesPanel=gameObject.GetComponentsInParent<TimesPanel>(true)[0];
					if(ms == parentTimesPanel.bestLapMs) {
						lastLapGapLabel.color = new Color(0xff, 0x00, 0xff);
					} else {
						lastLapGapLabel.color = new Color32(0x79, 0xbf, 0x4a, 0xff);		
					}
				} else {
					lastLapGapLabel.color = new Color32(0xcc, 0xcc, 0xcc, 0xff);
				}
			}
			// Stored after the delta has been computed, so the next lap compares against this one.
			lastLapGap = ms;
			
			// End of Lap Gap

			if(ms == personalBestLapMs) {
				setBestMs(ms);
				TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];
				if(ms == parentTimesPanel.bestLapMs) {
					changeColourInTextArray(timeLabel, new Color(0xff, 0x00, 0xff));
				} else {
					changeColourInTextArray(timeLabel, new Color32(0x79, 0xbf, 0x4a, 0xff));
				}
			}else{
				changeColourInTextArray(timeLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));								
			}
			timeMs = ms;
			// Example: 83,456 ms gives centiseconds 456/10 = 45, seconds 83 % 60 = 23 and minutes
			// 1, so the text is "1:23.45". The hundredths are truncated, not rounded.
			int centiSeconds = (int) ((ms % 1000) / 10);
			int secs = (int) ((ms / 1000) % 60);
			int mins = (int) (ms / 1000 / 60);
			bool secsUnder10 = secs < 10;
			bool centiSecondsUnder10 = centiSeconds < 10;
			timeStr = string.Empty + mins + ":";
			if(secsUnder10) 
				timeStr+="0" + secs + ".";
			else
			timeStr+=string.Empty + secs + ".";
			if(centiSecondsUnder10) 
				timeStr+="0" + centiSeconds;
			else
				timeStr+=string.Empty + centiSeconds;

		changeStringInTextArray (timeLabel, timeStr);
			timeSet = true;
		}
		public long getTimeMs() {
			return timeMs;
		}
		public string getTimeStr() {
			return timeStr;
		}
		
		/// <summary>
		/// The leader gets "---". Every other row gets whole seconds, a dot and one truncated
		/// tenths digit: 2,345 ms gives 345/100 = 3, so the text is "2.3".
		/// </summary>
		public void setGapMs(long ms) {
			gapMs = ms;
			if(position <= 1) {
				gapStr = "---";
			changeStringInTextArray (gapLabel, gapStr);
				gapSet = true;
				return;
			}
			
			int hundreds = (int) ((ms % 1000) / 100);
			int seconds = (int) (ms / 1000);
			gapStr = string.Empty + seconds + "." + hundreds;
		changeStringInTextArray (gapLabel, gapStr);
			gapSet = true;
		}
		public long getGapMs() {
			return gapMs;
		}
		public string getGapStr() {
			return gapStr;
		}
		
		/// <summary>
		/// Uses the same seconds.tenths format as the gap, but only while the car is not lapped.
		/// When it is lapped, leadLabel keeps its current text, and a negative lead clears leadSet.
		/// </summary>
		public void setLeadMs(long ms) {
			leadMs = ms;
			if(position <= 1) {
				leadStr = "---";
				leadSet = true;
			leadLabel.text = leadStr;
				return;
			}
			if(lappedCount <= 0) {
				int hundreds = (int) ((ms % 1000) / 100);
				int seconds = (int) (ms / 1000);
				leadStr = string.Empty + seconds + "." + hundreds;
			leadLabel.text = leadStr;
				leadSet = true;
			}
			if(leadMs < 0) {
				leadSet = false;
			}
		}
		public long getLeadMs() {
			return leadMs;
		}
		
		/// <summary>
		/// Only updates leadStr and leadSet. leadLabel is not written here.
		/// </summary>
		public void setLappedCount(int lappedCount) {
			this.lappedCount = lappedCount;
			if(lappedCount > 0) {
				leadStr = "+" + lappedCount;
				leadSet = true;
			}
		}
		public string getLeadStr() {
			return leadStr;
		}
		
		/// <summary>
		/// Handles one sector time. It compares the time with the previous time for the same sector
		/// (coloured like the lap delta), stores and formats it as seconds.tenths, and marks
		/// sectors 1 up to this one as set. The value is magenta when it is at or below both the
		/// personal and the panel best, green when it beats only the personal best, and grey
		/// otherwise, in which case the sector's best label also turns grey. It finishes by
		/// rebuilding the three-glyph sector text.
		/// </summary>
		public void setSectorMs(int sector, long ms) {

			// Looked up before the switch because every case compares with the panel's sector
			// bests, so even sector 0 from init needs the ancestor.
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

			// Cleared first so that a sector number outside 1–3 leaves all three glyphs faint.
			s1Set = false;			s2Set = false;			s3Set = false;
			switch(sector) {
				case 1:
					if(lastSector1Gap!=0) {
						long deltaMs=ms-lastSector1Gap;				
						int deltaCentiSeconds = (int) (Math.Abs(deltaMs % 1000) / 10);
						int deltaSecs = (int) (Math.Abs(deltaMs / 1000) % 60);
						int deltaMins = (int) (Math.Abs(deltaMs / 1000 / 60));
						bool deltaSecsUnder10 = deltaSecs < 10;
						bool deltaCentiSecondsUnder10 = deltaCentiSeconds < 10;
						lastSector1GapStr= deltaMs < 0 ? "-" : "+";
						if(deltaSecsUnder10) 
							lastSector1GapStr+="0" + deltaSecs + ".";
						else
							lastSector1GapStr+=string.Empty + deltaSecs + ".";
						if(deltaCentiSecondsUnder10) 
							lastSector1GapStr+="0" + deltaCentiSeconds;
						else
							lastSector1GapStr+=string.Empty + deltaCentiSeconds;
						//temp
						lastSector1GapLabel.text = lastSector1GapStr;
						//end temp
						if(deltaMs > 1000) {
							lastSector1GapLabel.color = new Color32(0xff, 0x33, 0x33, 0xff);		
						} else if(deltaMs < 0) {
							if(ms <= parentTimesPanel.bestS1Ms) {
								lastSector1GapLabel.color = new Color(0xff, 0x00, 0xff);
							} else {
								lastSector1GapLabel.color = new Color32(0x79, 0xbf, 0x4a, 0xff);		
							}
						} else {
							lastSector1GapLabel.color = new Color32(0xcc, 0xcc, 0xcc, 0xff);
						}
					}
					lastSector1Gap = ms;
					//end Sector 1

					s1Ms = ms;
					// Example: 28,760 ms gives seconds 28 and tenths 760/100 = 7, so the text is
					// "28.7".
					int hundreds = (int) ((ms % 1000) / 100);
					int seconds = (int) (ms / 1000);
					s1Str = string.Empty + seconds +"." + hundreds;
				changeStringInTextArray (s1Label, s1Str);
				// Sector 1 starts a new lap, so the sector 2 and 3 texts from the previous lap are
				// blanked.
				changeStringInTextArray (s2Label, string.Empty);
				changeStringInTextArray (s3Label, string.Empty);
					s1Set = true;
					s2Set = false;
					s3Set = false;
					// A negative time marks the sector as unset, which makes its glyph faint.
					if(s1Ms < 0) { s1Set = false; }
					// The comparison is "at or below" the stored personal best. A
					// setPersonalBestS1Ms call made earlier with this same time still counts as a
					// match here.
					if(s1Ms <= personalBestS1Ms) {
					if(s1Ms <= parentTimesPanel.bestS1Ms) {
						changeColourInTextArray (s1Label, new Color(0xff, 0x00, 0xff));	
						sec1col = "#FF00FF";
					} else {
						changeColourInTextArray (s1Label, new Color32(0x79, 0xbf, 0x60, 0xff));
						sec1col = "#79bf60";
					}
					} else {
					changeColourInTextArray (s1Label, new Color32(0xcc, 0xcc, 0xcc, 0xff));
					changeColourInTextArray (s1BestLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));
					sec1col = "#FFFFFF";
					}
					break;
				case 2:
					if(lastSector2Gap!=0) {
						long deltaMs=ms-lastSector2Gap;				
						int deltaCentiSeconds = (int) (Math.Abs(deltaMs % 1000) / 10);
						int deltaSecs = (int) (Math.Abs(deltaMs / 1000) % 60);
						int deltaMins = (int) (Math.Abs(deltaMs / 1000 / 60));
						bool deltaSecsUnder10 = deltaSecs < 10;
						bool deltaCentiSecondsUnder10 = deltaCentiSeconds < 10;
						lastSector2GapStr= deltaMs < 0 ? "-" : "+";
						if(deltaSecsUnder10) 
							lastSector2GapStr+="0" + deltaSecs + ".";
						else
							lastSector2GapStr+=string.Empty + deltaSecs + ".";
						if(deltaCentiSecondsUnder10) 
							lastSector2GapStr+="0" + deltaCentiSeconds;
						else
							lastSector2GapStr+=string.Empty + deltaCentiSeconds;
						//temp
						lastSector2GapLabel.text = lastSector2GapStr;
						//end temp
						if(deltaMs > 1000) {
							lastSector2GapLabel.color = new Color32(0xff, 0x33, 0x33, 0xff);		
						} else if(deltaMs < 0) {
							if(ms <= parentTimesPanel.bestS2Ms) {
								lastSector2GapLabel.color = new Color(0xff, 0x00, 0xff);
							} else {
								lastSector2GapLabel.color = new Color32(0x79, 0xbf, 0x4a, 0xff);		
							}
						} else {
							lastSector2GapLabel.color = new Color32(0xcc, 0xcc, 0xcc, 0xff);
						}
					}
					lastSector2Gap = ms;

					s2Ms = ms;
					int hundreds1 = (int) ((ms % 1000) / 100);
					int seconds1 = (int) (ms / 1000);
					s2Str =  string.Empty + seconds1 +"." + hundreds1;
				changeStringInTextArray (s2Label, s2Str);
					s1Set = true;
					s2Set = true;
					if(s2Ms < 0) { s2Set = false; }
					if(s2Ms <= personalBestS2Ms) {
					if(s2Ms <= parentTimesPanel.bestS2Ms) {
						changeColourInTextArray (s2Label, new Color(0xff, 0x00, 0xff));	
						sec2col="#FF00FF";
					} else {
						changeColourInTextArray (s2Label, new Color32(0x79, 0xbf, 0x60, 0xff));
						sec2col="#79bf60";
					}
					} else {
					changeColourInTextArray (s2Label, new Color32(0xcc, 0xcc, 0xcc, 0xff));
					changeColourInTextArray (s2BestLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));
						sec2col="#FFFFFF";
					}
					break;
				case 3:
					if(lastSector3Gap!=0) {
						long deltaMs=ms-lastSector3Gap;				
						int deltaCentiSeconds = (int) (Math.Abs(deltaMs % 1000) / 10);
						int deltaSecs = (int) (Math.Abs(deltaMs / 1000) % 60);
						int deltaMins = (int) (Math.Abs(deltaMs / 1000 / 60));
						bool deltaSecsUnder10 = deltaSecs < 10;
						bool deltaCentiSecondsUnder10 = deltaCentiSeconds < 10;
						lastSector3GapStr= deltaMs < 0 ? "-" : "+";
						if(deltaSecsUnder10) 
							lastSector3GapStr+="0" + deltaSecs + ".";
						else
							lastSector3GapStr+=string.Empty + deltaSecs + ".";
						if(deltaCentiSecondsUnder10) 
							lastSector3GapStr+="0" + deltaCentiSeconds;
						else
							lastSector3GapStr+=string.Empty + deltaCentiSeconds;
						//temp
						lastSector3GapLabel.text = lastSector3GapStr;
						//end temp
						if(deltaMs > 1000) {
							lastSector3GapLabel.color = new Color32(0xff, 0x33, 0x33, 0xff);		
						} else if(deltaMs < 0) {
							if(ms <= parentTimesPanel.bestS3Ms) {
								lastSector3GapLabel.color = new Color(0xff, 0x00, 0xff);
							} else {
								lastSector3GapLabel.color = new Color32(0x79, 0xbf, 0x4a, 0xff);		
							}
						} else {
							lastSector3GapLabel.color = new Color32(0xcc, 0xcc, 0xcc, 0xff);
						}
					}
					lastSector3Gap = ms;

					s3Ms = ms;
					int hundreds3 = (int) ((ms % 1000) / 100);
					int seconds3 = (int) (ms / 1000);
					s3Str = string.Empty + seconds3 +"." + hundreds3;
				changeStringInTextArray (s3Label, s3Str);
					s1Set = true;
					s2Set = true;
					s3Set = true;
					if(s3Ms < 0) { s3Set = false; }
					if(s3Ms <= personalBestS3Ms) {
					if(s3Ms <= parentTimesPanel.bestS3Ms) {
						changeColourInTextArray (s3Label, new Color(0xff, 0x00, 0xff));	
						sec3col = "#FF00FF";
						} else {
						changeColourInTextArray (s3Label, new Color32(0x79, 0xbf, 0x60, 0xff));
						sec3col = "#79bf60";
						}
					} else {
					changeColourInTextArray (s3Label, new Color32(0xcc, 0xcc, 0xcc, 0xff));
					changeColourInTextArray (s3BestLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));
					sec3col = "#FFFFFF";
					}
				// Reporting sector 3 completes a lap, so the lap counter goes up here as well as
				// through setCurrentLap.
				lap++;
				lapCount.text = lap.ToString();
					break;
			}
		// Faint colour for sectors that have not been reported yet this lap. The last two hex
		// digits are alpha.
		string bw = "#FFFFFF33";
		// Colours as many glyphs as there are consecutive set sectors from sector 1. For example,
		// after sector 2, the first two glyphs take sec1col and sec2col and the third stays faint.
		if(s1Set&&s2Set&&s3Set) {
			sectors_text.text = "<color="+sec1col+">\uF21B</color> <color="+sec2col+">\uF21B</color> <color="+sec3col+">\uF21B</color>";
		} else if (s1Set&&s2Set) {
			sectors_text.text = "<color="+sec1col+">\uF21B</color> <color="+sec2col+">\uF21B</color> <color="+bw+">\uF21B</color>";
		} else if (s1Set) {
			sectors_text.text = "<color="+sec1col+">\uF21B</color> <color="+bw+">\uF21B</color> <color="+bw+">\uF21B</color>";
		} else {
			sectors_text.text = "<color="+bw+">\uF21B</color> <color="+bw+">\uF21B</color> <color="+bw+">\uF21B</color>";
		}
	}
	/// <summary>
	/// Returns -1 for any sector other than 1–3. getSectorStr returns an empty string in that case.
	/// </summary>
	public long getSectorMs(int sector) {
			switch(sector) {
				case 1:
					return s1Ms;
				case 2:
					return s2Ms;
				case 3:
					return s3Ms;
				default:
					return -1;
			}
		}
		public string getSectorStr(int sector) {
			switch(sector) {
				case 1:
					return s1Str;
				case 2:
					return s2Str;
				case 3:
					return s3Str;
				default:
					return string.Empty;
			}
		}
		

		/// <summary>
		/// Keeps bestMs as the lowest time seen, but colours the label by the ms just passed in. A
		/// time at or under the panel's best lap becomes the new panel best (magenta). Otherwise a
		/// time at or under the personal best becomes the new personal best. The label always shows
		/// bestMs as m:ss.cc.
		/// </summary>
		public void setBestMs(long ms) {
			if(ms < bestMs) {
				bestMs = ms;
			}
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

			// Overwrites the best lap shared on the TimesPanel. Other rows are not told here;
			// bestLapUpdated is what recolours a row against a changed panel best.
			if(ms <= parentTimesPanel.bestLapMs) {
				parentTimesPanel.bestLapMs = ms;
			changeColourInTextArray (bestLabel, new Color(1, 0, 1));
			} else if(ms <= personalBestLapMs) {
				personalBestLapMs = ms;
				if(timeMs == personalBestLapMs) {
				changeColourInTextArray (bestLabel, new Color32(0x79, 0xbf, 0x60, 0xff));
				} else {
				changeColourInTextArray (bestLabel, new Color(1, 1, 1));
				}
			} else {
			changeColourInTextArray (bestLabel, new Color(1, 1, 1));
		}

		int centiSeconds = (int) ((bestMs % 1000) / 10);
		int secs = (int) ((bestMs / 1000) % 60);
		int mins = (int) (bestMs / 1000 / 60);
		bool secsUnder10 = secs < 10;
		bool centiSecondsUnder10 = centiSeconds < 10;
		bestStr = string.Empty + mins + ":";
		if(secsUnder10) 
			bestStr+="0" + secs + ".";
		else
			bestStr+=string.Empty + secs + ".";
		if(centiSecondsUnder10) 
			bestStr+="0" + centiSeconds;
		else
			bestStr+=string.Empty + centiSeconds;
		
		changeStringInTextArray (bestLabel, bestStr);
		bestSet = true;
		}
		/// <summary>
		/// Sets green first, then overrides with magenta when the time is also the overall best.
		/// The flags record which of the two applies so cancelBestS1 can fall back correctly.
		/// </summary>
		public void setBestS1(bool overallBest) {
			personalBestS1 = true;
		changeColourInTextArray (s1Label, new Color32(0x79, 0xbf, 0x60, 0xff));
			if(overallBest) {
				bestS1 = true;
			changeColourInTextArray (s1Label, new Color(1, 0, 1));
			}
		}
		public void setBestS2(bool overallBest) {
			personalBestS2 = true;
		changeColourInTextArray (s2Label, new Color32(0x79, 0xbf, 0x60, 0xff));
			if(overallBest) {
				bestS2 = true;
			changeColourInTextArray (s2Label, new Color(1, 0, 1));
			}
		}
		public void setBestS3(bool overallBest) {
			personalBestS3 = true;
		changeColourInTextArray (s3Label, new Color32(0x79, 0xbf, 0x60, 0xff));
			if(overallBest) {
				bestS3 = true;
			changeColourInTextArray (s3Label, new Color(1, 0, 1));
			}
		}

		public long getBestMs() {
			return bestMs;
		}
		public string getBestStr() {
			return bestStr;
		}
		
		public void setNumPits(int pits) {
			numPits = pits;
		pitsLabel.text = string.Empty+pits;
		}
		public int getNumPits() {
			return numPits;
		}

		public void retire() {
			retired = true;
			setName(driverName+" (RET)");
		}
		public bool isRetired() {
			return retired;
		}

		public void carSelected() {
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    parentTimesPanel.carsDeselected();
                    selected = true;
			viewer_manager.followDriverNumber(driverId);
		}
		public void carDeselected() {
                    selected = false;
		}
		
		/// <summary>
		/// Highlights the position label for 16,000 ms on the Helper.CurrentTimeMillisKERS clock.
		/// Update turns it back to grey once that time has passed.
		/// </summary>
		public void _overtook() {
			overtook = true;
			overtookEndTimeMs = Helper.CurrentTimeMillisKERS() + 16000;
		changeColourInTextArray (positionLabel, new Color32(0x60, 0x99, 0x4a, 0xff));
		}
		public void _overtaken() {
			overtaken = true;
			overtakenEndTimeMs = Helper.CurrentTimeMillisKERS() + 16000;
		changeColourInTextArray (positionLabel, Color.gray);
		}
		
		/// <summary>
		/// Copies timeStr into bestStr and recolours the labels, but leaves the text of bestLabel
		/// as it is.
		/// </summary>
		public void setPersonalBestLap() {
			personalBestLap = true;
		changeColourInTextArray (timeLabel, new Color32(0x79, 0xbf, 0x4a, 0xff));
			bestStr = timeStr;
		changeColourInTextArray (bestLabel, new Color32(0x79, 0xbf, 0x4a, 0xff));
		}
		public void setBestLap() {
			bestLap = true;
		changeColourInTextArray (timeLabel, new Color(1, 0, 1));
			bestStr = timeStr;
		changeColourInTextArray (bestLabel, new Color(1, 0, 1));
		}
		/// <summary>
		/// Recolours the time and best labels after the panel's best lap changes: magenta at or
		/// under the panel best, green at or under the personal best, grey otherwise. The time
		/// label also requires timeSet.
		/// </summary>
		public void bestLapUpdated() {
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    if(timeSet && timeMs <= parentTimesPanel.bestLapMs) {
                        changeColourInTextArray(timeLabel, new Color(0xff, 0x00, 0xff));
                    } else if(timeSet && timeMs <= personalBestLapMs) {
                        changeColourInTextArray(timeLabel, new Color32(0x79, 0xbf, 0x4a, 0xff));
                    } else {
                        changeColourInTextArray(timeLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));
                    }
                    
                    if(bestSet && bestMs <= parentTimesPanel.bestLapMs) {
                        changeColourInTextArray(bestLabel, new Color(1, 0, 1));
                    } else if(bestMs <= personalBestLapMs) {
                        changeColourInTextArray(bestLabel, new Color32(0x79, 0xbf, 0x4a, 0xff));
                    } else {
                        changeColourInTextArray(bestLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));
                    }
                }

		/// <summary>
		/// Formats seconds and hundredths with no minutes field. For example, 75,430 ms gives 75 %
		/// 60 = 15 and 430/10 = 43, so the text is "15.43".
		/// </summary>
		public string getTimeString(long bestMs) {
			string time=string.Empty;
			int centiSeconds = (int) ((bestMs % 1000) / 10);
			int secs = (int) ((bestMs / 1000) % 60);
			int mins = (int) (bestMs / 1000 / 60);
			bool secsUnder10 = secs < 10;
			bool centiSecondsUnder10 = centiSeconds < 10;
			if(secsUnder10) 
				time+="0" + secs + ".";
			else
				time+=string.Empty + secs + ".";
			if(centiSecondsUnder10) 
				time+="0" + centiSeconds;
			else
				time+=string.Empty + centiSeconds;
			return time;
		}
		/// <summary>
		/// Recolours the sector 1 label against the current panel and personal bests, using the
		/// same three-way rule as the lap. The S2 and S3 versions repeat it for their own sectors.
		/// </summary>
		public void bestS1Updated() {
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    if(s1Ms <= parentTimesPanel.bestS1Ms) {
                        changeColourInTextArray(s1Label, new Color(0xff, 0x00, 0xff));
                    } else if(s1Ms <= personalBestS1Ms) {
                        changeColourInTextArray(s1Label, new Color32(0x79, 0xbf, 0x4a, 0xff));
                    } else {
                        changeColourInTextArray(s1Label, new Color32(0xcc, 0xcc, 0xcc, 0xff));
                    }
                }
		public void bestS2Updated() {
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    if(s2Ms <= parentTimesPanel.bestS2Ms) {
                        changeColourInTextArray(s2Label, new Color(0xff, 0x00, 0xff));
                    } else if(s2Ms <= personalBestS2Ms) {
                        changeColourInTextArray(s2Label, new Color32(0x79, 0xbf, 0x4a, 0xff));
                    } else {
                        changeColourInTextArray(s2Label, new Color32(0xcc, 0xcc, 0xcc, 0xff));
                    }
                }
		public void bestS3Updated() {
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    if(s3Ms <= parentTimesPanel.bestS3Ms) {
                        changeColourInTextArray(s3Label, new Color(0xff, 0x00, 0xff));
                    } else if(s3Ms <= personalBestS3Ms) {
                        changeColourInTextArray(s3Label, new Color32(0x79, 0xbf, 0x4a, 0xff));
                    } else {
                        changeColourInTextArray(s3Label, new Color32(0xcc, 0xcc, 0xcc, 0xff));
                    }
                }

		/// <summary>
		/// Accepts only a time at or below the current personal best. It passes the time through
		/// setBestMs, which can also raise it to panel best, then colours the last-lap label by
		/// whether that lap matches the new best. If the last lap is slower, it instead colours the
		/// best label by whether bestMs still holds the panel best.
		/// </summary>
		public void setPersonalBestLapMs(long ms) {
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    if(ms <= personalBestLapMs) {
                        personalBestLapMs = ms;
                        setBestMs(personalBestLapMs);
                        if(timeMs <= personalBestLapMs) {
                            if(timeMs <= parentTimesPanel.bestLapMs) {
                            changeColourInTextArray(timeLabel, new Color(1, 0, 1));
                            changeColourInTextArray(bestLabel, new Color(1, 0, 1));
                            } else {
                            changeColourInTextArray(timeLabel, new Color32(0x79, 0xbf, 0x4a, 0xff));
                            }
                        } else {
                        changeColourInTextArray(timeLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));
                            if(bestMs <= parentTimesPanel.bestLapMs) {
                            changeColourInTextArray(bestLabel, new Color(1, 0, 1));
                            } else {
                            changeColourInTextArray(bestLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));
                            }
                        }
                    }
                }
		/// <summary>
		/// A slower time changes nothing. An equal or better time becomes the personal best, is
		/// written to s1BestLabel in getTimeString's seconds format, and is coloured magenta when
		/// it is also at or below the panel best. The S2 and S3 versions repeat this for their own
		/// sectors.
		/// </summary>
		public void setPersonalBestS1Ms(long ms) {
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    if(ms <= personalBestS1Ms) {
                        personalBestS1Ms = ms;
						string time = getTimeString(personalBestS1Ms);

					changeStringInTextArray (s1BestLabel, time);

                        if(personalBestS1Ms <= parentTimesPanel.bestS1Ms) {
                        changeColourInTextArray(s1BestLabel, new Color(0xff, 0x00, 0xff));
                        } else {
                        changeColourInTextArray(s1BestLabel, new Color32(0x79, 0xbf, 0x4a, 0xff));
                        }
                    }
                }
		public void setPersonalBestS2Ms(long ms) {
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    if(ms <= personalBestS2Ms) {
                        personalBestS2Ms = ms;
						string time = getTimeString(personalBestS2Ms);

					changeStringInTextArray (s2BestLabel, time);

                        if(personalBestS2Ms <= parentTimesPanel.bestS2Ms) {
                        changeColourInTextArray(s2BestLabel, new Color(0xff, 0x00, 0xff));
                        } else {
                        changeColourInTextArray(s2BestLabel, new Color32(0x79, 0xbf, 0x4a, 0xff));
                        }
                    }
                }
		public void setPersonalBestS3Ms(long ms) {
                    TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    if(ms <= personalBestS3Ms) {
                        personalBestS3Ms = ms;
						string time = getTimeString(personalBestS3Ms);

					changeStringInTextArray (s3BestLabel, time);
						
						if(personalBestS3Ms <= parentTimesPanel.bestS3Ms) {
						changeColourInTextArray(s3BestLabel, new Color(0xff, 0x00, 0xff));
						} else {
						changeColourInTextArray(s3BestLabel, new Color32(0x79, 0xbf, 0x4a, 0xff));
						}
					}
				}
		
		/// <summary>
		/// Removes the overall-best status from sector 1 and shows green if the sector is still a
		/// personal best, grey if not.
		/// </summary>
		public void cancelBestS1() {
			bestS1 = false;
			if(personalBestS1) {
			changeColourInTextArray(s1Label, new Color32(0x79, 0xbf, 0x4a, 0xff));
			} else {
			changeColourInTextArray(s1Label, new Color32(0xcc, 0xcc, 0xcc, 0xff));
			}
		}
		public void cancelBestS2() {
			bestS2 = false;
			if(personalBestS2) {
			changeColourInTextArray(s2Label, new Color32(0x79, 0xbf, 0x4a, 0xff));
			} else {
			changeColourInTextArray(s2Label, new Color32(0xcc, 0xcc, 0xcc, 0xff));
			}
		}
		public void cancelBestS3() {
			bestS3 = false;
			if(personalBestS3) {
			changeColourInTextArray(s3Label, new Color32(0x79, 0xbf, 0x4a, 0xff));
			} else {
			changeColourInTextArray(s3Label, new Color32(0xcc, 0xcc, 0xcc, 0xff));
			}
		}

		/// <summary>
		/// Affects only the leader row. When the panel's detail mode is on and the car is still
		/// running, the gap reads "---". Otherwise the gap label reads "GAP".
		/// </summary>
		public void setDetailOn(bool on) {
			TimesPanel parentTimesPanel = gameObject.GetComponentsInParent<TimesPanel>(true)[0];

                    if(parentTimesPanel.detail && !retired) {
                        if(position <= 1) {
		gapStr = "---";
			changeStringInTextArray (gapLabel, gapStr);
		gapSet = true;
		leadStr = "---";
		leadSet = true;
                        }
                    } else {
                        if(position <= 1) {

			gapStr = "GAP";
			changeStringInTextArray (gapLabel, gapStr);
                            gapSet = true;
                        }
				}
			}


	/// <summary>
	/// Maps compound codes 0 to 5 to a short label and a badge colour. Every other code, negative
	/// ones included, falls to the default label "W".
	/// </summary>
	public void setTyreCompound(int tyreCompound, int stint_number) {
		switch (tyreCompound) {
		case 0:
			changeStringInTextArray(tyreLabel, "US");
			changeColourInImageArray(tyreImage, new Color32(0xcc, 0x33, 0x99, 0xff));
			break;
		case 1:
			changeStringInTextArray(tyreLabel, "SS");
			changeColourInImageArray(tyreImage, new Color32(0xd6, 0x5e, 0x56, 0xff));
			break;
		case 2:
			changeStringInTextArray(tyreLabel, "S");
			changeColourInImageArray(tyreImage, new Color32(0xd9, 0xc3, 0x62, 0xff));
			break;
		case 3:
			changeStringInTextArray(tyreLabel, "M");
			changeColourInImageArray(tyreImage, new Color32(0xd9, 0xd9, 0xd9, 0xff));
			break;
		case 4:
			changeStringInTextArray(tyreLabel, "H");
			changeColourInImageArray(tyreImage, new Color32(0xd9, 0x8f, 0x41, 0xff));
			break;
		case 5:
			changeStringInTextArray(tyreLabel, "I");
			changeColourInImageArray(tyreImage, new Color32(0x76, 0xa6, 0x63, 0xff));
			break;
		default:
			changeStringInTextArray(tyreLabel, "W");
			changeColourInImageArray(tyreImage, new Color32(0x36, 0x7e, 0xb3, 0xff));
			break; 
		}
	}
//Below functions are for swithcing between current stint, and previous stint/stints after pitting
public void setCurrentStint(int stintNumber){

}
/// <summary>
/// Walks backwards because reparenting a child shifts the indices of the children after it. The
/// loop stops before index 0, so the first child of tyreHistory stays in place.
/// </summary>
public void removeTyres() {
	int a = tyreHistory.transform.childCount;
	for(int i = a-1; i > 0; i=i-1){
		tyreHistory.transform.GetChild(i).SetParent(tyrePool);
	}
}
	/// <summary>
	/// Takes the first pooled panel when one exists, otherwise instantiates the
	/// "DETAILED_TYRE_PANEL" resource. The pooled object stays in the pool until the caller
	/// reparents it, and addTyre does that straight away so the next call receives a different
	/// panel.
	/// </summary>
	public GameObject getPoolObject(){
	GameObject returnObj = null;
		if (tyrePool != null && tyrePool.childCount > 0) {
			returnObj = tyrePool.GetChild(0).gameObject;
		} else {
			returnObj = (GameObject)Instantiate (Resources.Load ("DETAILED_TYRE_PANEL"));
		}
		return returnObj;
	}

	/// <summary>
	/// Adds a tyre panel for a new stint number and does nothing for a number it already has. The
	/// stint is recorded in both dictionaries, and the panel starts hidden until Update activates
	/// it once the stint is in the past.
	/// </summary>
	public void addTyre(Strategy.Stint stint) {
		if (stints.ContainsKey (stint.getNumber ())) {
			return;
} else {
		stints.Add(stint.getNumber(), stint);

GameObject g = getPoolObject();
		g.transform.SetParent(tyreHistory.transform);
		g.name = "STINT_"+stint.getNumber();
		// SetParent keeps the world scale by default, which alters localScale under a scaled UI
		// parent. Resetting it to one makes the panel take the row's scale.
		g.transform.localScale = Vector3.one;
ExpandTyreView tyre = g.GetComponent<ExpandTyreView>();
RenderActive.HideUpdate(g);
		tyreViews.Add (stint.getNumber (), tyre);
		tyre.attachStint(stint);
		}
	}
	
	public void Update(){

		long current_time = Helper.CurrentTimeMillisKERS ();
        // The two highlights expire independently, and both return to the same grey.
        if(overtook && current_time > overtookEndTimeMs) {
            overtook = false;
			changeColourInTextArray (positionLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));
			
		}
        if(overtaken && current_time > overtakenEndTimeMs) {
            overtaken = false;
			changeColourInTextArray (positionLabel, new Color32(0xcc, 0xcc, 0xcc, 0xff));
		}

		siblingIndex = transform.GetSiblingIndex ();

		//the label with how long the tyre as been on
if (stints.ContainsKey(car_class.getStrategy().getCurrentStintNum())) {
int stint_num = car_class.getStrategy().getCurrentStintNum();
			tyreStintLength = stints[stint_num].getTyreAge();
			changeStringInTextArray(tyreStint, tyreStintLength.ToString());
		setTyreCompound(stints[stint_num].getTyreType(), stint_num);
}

// Activates the panels of all stints before the current one on every frame. For example, with
// current stint 3, the views for stints 1 and 2 are activated.
for (int i = 1; i < car_class.getStrategy().getCurrentStintNum(); i++) {
	if (tyreViews.ContainsKey(i)) {
		tyreViews[i].activate();
	}
}

		// Repaints only when retirement, selection or row order changed, so an unchanged row costs
		// no Image updates.
		if (retired != last_retired || selected != last_selected || siblingIndex != last_siblingIndex) {
			last_retired = retired;
			last_selected = selected;
			last_siblingIndex = siblingIndex;
		Image colour_change = container.GetComponent <Image>();
		
                // Local driver: a retired row is amber, a selected row is white, and other rows
                // are green. Odd rows use a stronger alpha, which gives alternating stripes.
                if(isLocalDriver)
                {
                    if(retired)
                    {
                        colour_change.enabled = true;
						colour_change.color = new Color32(0xff, 0xaa, 0x00, 0x30);
						if(siblingIndex % 2 == 1)
							{
                                		        colour_change.enabled = true;
						colour_change.color = new Color32(0xff, 0xaa, 0x00, 0x45);
							}
                    }
                    else if(selected)
                    {
                        colour_change.enabled = true;
						colour_change.color = new Color32(0xff, 0xff, 0xff, 0x4c);
                    }
					else if(siblingIndex%2 ==1)
						{
                                		        colour_change.enabled = true;
						colour_change.color = new Color32(0x5f, 0x98, 0x49, 0x4c);
						}
                    else
                    {
                        colour_change.enabled = true;
						colour_change.color = new Color32(0x5f, 0x98, 0x49, 0x2a);
                    }
                }
                else
                {
                    // Other drivers: a retired row is red, a selected row is white, odd rows get a
                    // faint white stripe, and even rows have the background Image turned off.
                    if(retired)
                    {
                        colour_change.enabled = true;
						colour_change.color = new Color32(0xff, 0x00, 0x00, 0x30);
						if(siblingIndex % 2 == 1)
						{
                                		        colour_change.enabled = true;
											colour_change.color = new Color32(0xff, 0x00, 0x00, 0x45);
						}
                    }
                    else if(selected)
                    {
                        colour_change.enabled = true;
                        colour_change.color = new Color32(0xff, 0xff, 0xff, 0x4c);
                    }
					else if(siblingIndex%2 ==1)
						{
                                		        colour_change.enabled = true;
							colour_change.color = new Color32(0xff, 0xff, 0xff, 0x0d);
						}
                    else
                    {
                        colour_change.enabled = false;
                    }
                }
		}
	}

		public void align() {
		}
		public void paintThis(Graphics g) {
		}
}
