using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Track {
	private int id;
	public int totalLaps;
	public int currentLap;
	public TrackBenchmark trackBenchmark;
	private bool drawConvexHull;
	private bool drsStartSet, drsEndSet;
	public bool positioning;
	public float trackRadians;
	
	public GameObject start_node;
	public GameObject finish_node;
	public GameObject drs_start_node;
	public GameObject drs_finish_node;
	public GameObject s2_node;
	public GameObject s3_node;
	public GameObject pit_join_node;
	public GameObject pit_limit_start_node;
	public GameObject pit_limit_end_node;
	public GameObject pit_sf_line_node;
	public GameObject pit_exit_node;
	public bool loaded = false;
	public GameObject go_viewer;
	
	Transform track_path, pit_path, cars_container;
	// What the last normalise applied, for unnormalise to take back.
	private float normalisedScale = 1f;
	private double normalisedOffX, normalisedOffY;
	
	//for game version
	public string name = string.Empty;

	private Dictionary<int, RacingLine> racingLines = new Dictionary<int, RacingLine>();
	private Dictionary<int, Car> cars = new Dictionary<int, Car>();
	private Dictionary<int, Team> teams = new Dictionary<int, Team>();
	private Dictionary<int, Progress> gridPositions = new Dictionary<int, Progress>();
	private Dictionary<int, Progress> pitPositions = new Dictionary<int, Progress>();
	private Dictionary<int, Point2D> gridPoints = new Dictionary<int, Point2D>();
	private Dictionary<int, Point2D> pitPoints = new Dictionary<int, Point2D>();
	
	private Progress startLine = new Progress(0.0);
	private Progress finishLine = new Progress(0.0);
	public Point2D startLinePoint = new Point2D.Float();
	public Point2D finishLinePoint = new Point2D.Float();
	
	private Progress pitSpeedLimitStart = new Progress(0.0);
	private Progress pitSpeedLimitEnd = new Progress(0.0);
	public Point2D pitSpeedLimitStartPoint = new Point2D.Float();
	public Point2D pitSpeedLimitEndPoint = new Point2D.Float();
	
	private Progress sector2 = new Progress(0.0);
	private Progress sector3 = new Progress(0.0);
	public Point2D sector2Point = new Point2D.Float();
	public Point2D sector3Point = new Point2D.Float();
	
	private Point2D backgroundCoords = new Point2D.Float(-500, -500);
	private float backgroundScale = 3;
	
	private float scale = 1;
	private bool drawRoad = true;
	private bool textured = true;
	
	private Progress drsStart = new Progress(0.0);
	private Progress drsEnd = new Progress(0.0);
	public Point2D drsStartPoint = new Point2D.Float();
	public Point2D drsEndPoint = new Point2D.Float();
	
	public Point2D trackCoords = new Point2D.Float();
	public float trackScale = 1f;
	
	private Point2D visibleCentre = new Point2D.Float(1024.0f, 1024.0f);
	public float lengthKm = 1f;
	
	public Track(){
		id = 0;
		trackBenchmark = new TrackBenchmark(0);
	}
	public Track(int id){
		this.id = id;
		trackBenchmark = new TrackBenchmark(id);
	}


	
	public void Awake() {
		getNeeded ();
	}
	
	public void getNeeded(){
		
		ViewerManager viewerManager = GameObject.Find ("Viewer").GetComponent<ViewerManager>();
		TrackObject trackObject = viewerManager.m_track.GetComponent<TrackObject>();
		
		track_path = trackObject.transform.Find ("TRACK_PATH");
		pit_path = trackObject.transform.Find ("PIT_PATH");
		cars_container = trackObject.transform.Find ("CARS");
	}
	
	public void reset(){
		cars.Clear ();
		teams.Clear ();
		racingLines.Clear ();
		pitPositions.Clear ();
		gridPositions.Clear ();
		pitPoints.Clear ();
		gridPoints.Clear ();
		trackBenchmark = new TrackBenchmark (id);
	}
	
	public int getId(){
		return id;
	}
	
	public void setPosition(float x, float y, float scale, float radians){
		trackCoords.setLocation(x, y);
		trackScale = scale;
		trackRadians = radians;
	}
	
	public void setName(string name){
		this.name = name;
	}
	
	public void setLinesVisible(bool visible){
		drawRoad = visible;
	}
	
	public void setTextured(bool texture){
		textured = texture;
	}
	
	public void setScale(float scale){
		this.scale = scale;
	}
	
	public void setSector2(Progress progress){
		sector2 = progress;
	}
	
	public void setSector3(Progress progress){
		sector3 = progress;
	}
	
	public void setPitSpeedLimitStart(Progress progress){
		pitSpeedLimitStart = progress;
	}
	
	public void setPitSpeedLimitEnd(Progress progress){
		pitSpeedLimitEnd = progress;
	}
	
	public Progress getPitSpeedLimitStart(){
		return pitSpeedLimitStart;
	}
	
	public Progress getPitSpeedLimitEnd(){
		return pitSpeedLimitEnd;
	}
	
	public void setTrackBenchmark(TrackBenchmark trackBenchmark){
		this.trackBenchmark = trackBenchmark;
	}
	
	public TrackBenchmark getTrackBenchmark(){
		return trackBenchmark;
	}
	
	public void setStartLine(Progress startLine){
		this.startLine = startLine;
	}
	
	public void setFinishLine(Progress finishLine){
		this.finishLine = finishLine;
	}
	
	public Progress getStartLine(){
		return startLine;
	}
	
	public Progress getFinishLine(){
		return finishLine;
	}
	
	public void setDrsStart(Point2D point){
		drsStart = getRacingLine(0).getProgressNearPoint2D(point);
		drsStartPoint = point;
		drsStartSet = true;
	}
	
	public void setDrsEnd(Point2D point){
		drsEnd = getRacingLine(0).getProgressNearPoint2D(point);
		drsEndPoint = point;
		drsEndSet = true;
	}
	
	public void setDrsStart(Progress start){
		drsStart = start;
		drsStartPoint = getRacingLine(0).getPoint2DNearProgress(start);
		drsStartSet = true;
	}
	
	public void setDrsEnd(Progress end){
		drsEnd = end;
		drsEndPoint = getRacingLine(0).getPoint2DNearProgress(end);
		drsEndSet = true;
	}
	
	public Progress getDrsStart(){
		return drsStart;
	}
	
	public Progress getDrsEnd(){
		return drsEnd;
	}
	
	public void addGridPosition(int gridPosition, Progress progress){
		gridPositions.Add(gridPosition, progress);
	}
	
	public void addGridPoint(int gridPosition, Point2D gridPoint){
		gridPoints.Add(gridPosition, gridPoint);
	}
	
	public void addPitPosition(int pitPosition, Progress progress){
		pitPositions.Add(pitPosition, progress);
	}
	
	public void addPitPoint(int pitPosition, Point2D pitPoint){
		pitPoints.Add(pitPosition, pitPoint);
	}
	
	public Dictionary<int, Progress> getGridPositions(){
		return gridPositions;
	}
	
	public Dictionary<int, Progress> getPitPositions(){
		return pitPositions;
	}
	
	public Progress getGridPositionProgress(int gridPosition){
		return gridPositions[gridPosition];
	}
	
	public Progress getPitPositionProgress(int pitPosition){
		return pitPositions[pitPosition];
	}
	
	public void setLengthKm(float lengthKm){
		this.lengthKm = lengthKm;
	}
	
	public float getLengthKm(){
		return lengthKm;
	}
	
	public void setBackgroundPosition(float x, float y, float scale){
		backgroundCoords.setLocation(x, y);
		backgroundScale = scale;
	}
	
	public Point2D getBackgroundCoords(){
		return backgroundCoords;
	}
	
	public float getBackgroundScale(){
		return backgroundScale;
	}
	
	public Point2D getVisibleCentre(){
		return visibleCentre;
	}
	
	public void normalise(){
		#if UNITY_EDITOR
		Debug.LogWarning ("Normalising racing lines");
		#endif
		//first set the racing line offset and scale. Others are derived
		RacingLine rl = getRacingLine(0);
		float length = rl.getLength();
		float scale = lengthKm * 1000.0f/length;
		double offX = -((rl.maxX + rl.minX)/2.0f);
		double offY = -((rl.maxY + rl.minY)/2.0f);
		normalisedScale = scale;
		normalisedOffX = offX;
		normalisedOffY = offY;
		
		IDictionaryEnumerator enumerator = racingLines.GetEnumerator();
		while(enumerator.MoveNext()){
			DictionaryEntry pair = enumerator.Entry;
			RacingLine racingLine = (RacingLine)(pair.Value);
			racingLine.offset(offX, offY);
			racingLine.scale(scale);
		}
		
		foreach(KeyValuePair<int, Point2D> entry in pitPoints){
			Point2D point = entry.Value;
			
			point.setLocation((point.getX() + offX) * scale, (point.getY() + offY) * scale);
		}
		
		foreach(KeyValuePair<int, Point2D> entry in gridPoints){
			Point2D point = entry.Value;
			
			point.setLocation((point.getX() + offX) * scale, (point.getY() + offY) * scale);
		}
		
		startLinePoint.setLocation((startLinePoint.getX() + offX) * scale, (startLinePoint.getY() + offY) * scale);
		finishLinePoint.setLocation((finishLinePoint.getX() + offX) * scale, (finishLinePoint.getY() + offY) * scale);
		drsStartPoint.setLocation((drsStartPoint.getX() + offX) * scale, (drsStartPoint.getY() + offY) * scale);
		drsEndPoint.setLocation((drsEndPoint.getX() + offX) * scale, (drsEndPoint.getY() + offY) * scale);
		sector2Point.setLocation((sector2Point.getX() + offX) * scale, (sector2Point.getY() + offY) * scale);
		sector3Point.setLocation((sector3Point.getX() + offX) * scale, (sector3Point.getY() + offY) * scale);
		pitSpeedLimitEndPoint.setLocation((pitSpeedLimitEndPoint.getX() + offX) * scale, (pitSpeedLimitEndPoint.getY() + offY) * scale);
		pitSpeedLimitStartPoint.setLocation((pitSpeedLimitStartPoint.getX() + offX) * scale, (pitSpeedLimitStartPoint.getY() + offY) * scale);
	}
	
	public void unnormalise(){
		#if UNITY_EDITOR
		Debug.LogWarning("UN-Normalising racing lines!");
		#endif
		//first set the racing line offset and scale. Others are derived
		// (p + offX) * scale with these values is p / normalisedScale - normalisedOffX.
		float scale = 1f / normalisedScale;
		double offX = -normalisedOffX * normalisedScale;
		double offY = -normalisedOffY * normalisedScale;
		
		IDictionaryEnumerator enumerator = racingLines.GetEnumerator();
		while(enumerator.MoveNext()){
			DictionaryEntry pair = enumerator.Entry;
			RacingLine racingLine = (RacingLine)(pair.Value);
			racingLine.offset(offX, offY);
			racingLine.scale(scale);
		}
		
		foreach(KeyValuePair<int, Point2D> entry in pitPoints){
			Point2D point = entry.Value;
			
			point.setLocation((point.getX() + offX) * scale, (point.getY() + offY) * scale);
		}
		
		foreach(KeyValuePair<int, Point2D> entry in gridPoints){
			Point2D point = entry.Value;
			
			point.setLocation((point.getX() + offX) * scale, (point.getY() + offY) * scale);
		}
		
		startLinePoint.setLocation((startLinePoint.getX() + offX) * scale, (startLinePoint.getY() + offY) * scale);
		finishLinePoint.setLocation((finishLinePoint.getX() + offX) * scale, (finishLinePoint.getY() + offY) * scale);
		drsStartPoint.setLocation((drsStartPoint.getX() + offX) * scale, (drsStartPoint.getY() + offY) * scale);
		drsEndPoint.setLocation((drsEndPoint.getX() + offX) * scale, (drsEndPoint.getY() + offY) * scale);
		sector2Point.setLocation((sector2Point.getX() + offX) * scale, (sector2Point.getY() + offY) * scale);
		sector3Point.setLocation((sector3Point.getX() + offX) * scale, (sector3Point.getY() + offY) * scale);
		pitSpeedLimitEndPoint.setLocation((pitSpeedLimitEndPoint.getX() + offX) * scale, (pitSpeedLimitEndPoint.getY() + offY) * scale);
		pitSpeedLimitStartPoint.setLocation((pitSpeedLimitStartPoint.getX() + offX) * scale, (pitSpeedLimitStartPoint.getY() + offY) * scale);
		#if UNITY_EDITOR
		Debug.LogWarning ("scale factor = " + scale);
		#endif
	}
	
	public float sToKm(float s){
		return s * lengthKm;
	}
	
	public float kmToS(float km){
		return km/lengthKm;
	}
	
	public void addRacingChannel(int ID, RacingLine newRacingLine){
		racingLines.Add(ID, newRacingLine);
	}

	public RacingLine getRacingLine(int ID){
		return racingLines[ID];
	}
	
	public Car addCar(int driverId, int carNumber){
		Car newCar = new Car (this, driverId, carNumber);
		if (cars.ContainsKey (driverId)) {
			cars.Remove (driverId);
		}
		cars.Add (driverId, newCar);
		return newCar;
	}
	
	public bool hasCar(int ID){
		return cars.ContainsKey (ID);
	}
	
	public Car getCar(int ID){
		if(cars.ContainsKey(ID)){
			return cars[ID];
		}
		else{
			return new Car();
		}
	}
	
	public Dictionary<int, Car> getCars(){
		return cars;
	}
	
	public bool hasTeam(int ID){
		return teams.ContainsKey (ID);
	}
	
	public void addTeam(Team newTeam){
		teams.Add(newTeam.getId(), newTeam);
	}
	
	public Team getTeam(int ID){
		if(teams.ContainsKey(ID)){
			return teams[ID];
		}
		else{
			return null;
		}
	}
	
	public Dictionary<int, Team> getTeams(){
		return teams;
	}
	
	public Network.MessageStruct saveData(){
		Network.MessageStruct thisTrackMessage = new Network.MessageStruct();
		thisTrackMessage.writeInt (id);
		thisTrackMessage.writeFloat (lengthKm);
		thisTrackMessage.writeFloat((float)startLine.getValue ());
		// Fix so S/F marker isn't on 0.0/S/F
		double sfval = getRacingLine(0).getEndProgress ().getValue ();

		thisTrackMessage.writeFloat((float)sfval);
		
		thisTrackMessage.writeFloat ((float)trackCoords.getX());
		thisTrackMessage.writeFloat ((float)trackCoords.getY());
		thisTrackMessage.writeFloat (trackScale);
		thisTrackMessage.writeFloat (trackRadians);
		thisTrackMessage.writeFloat (0);
		thisTrackMessage.writeFloat (0);
		thisTrackMessage.writeFloat (0);
		thisTrackMessage.writeFloat (0);
		
		byte drawRoadByte = 0;
		
		if(drawRoad){
			drawRoadByte = 1;
		}
		
		thisTrackMessage.writeByte(drawRoadByte);
		thisTrackMessage.writeInt(racingLines.Count);
		thisTrackMessage.writeInt(gridPositions.Count);
		thisTrackMessage.writeInt(pitPositions.Count);
		
		thisTrackMessage.writeFloat((float)pitSpeedLimitStart.getValue ());
		thisTrackMessage.writeFloat ((float)pitSpeedLimitEnd.getValue());
		
		thisTrackMessage.writeFloat((float)drsStart.getValue ());
		thisTrackMessage.writeFloat((float)drsEnd.getValue());
	
		IDictionaryEnumerator enumerator = racingLines.GetEnumerator();
		while(enumerator.MoveNext()){
			DictionaryEntry pair = enumerator.Entry;
			int thisPriority = (int)pair.Key;
			RacingLine thisRacingLine = (RacingLine)(pair.Value);
			Network.MessageStruct thisRacingLineMessage = thisRacingLine.saveData();
			thisTrackMessage.writeInt(thisPriority);
			thisTrackMessage.writeBytes(thisRacingLineMessage);
		}
		
		enumerator = gridPositions.GetEnumerator();
		while(enumerator.MoveNext()){
			DictionaryEntry pair = enumerator.Entry;
			int gridPosition = (int)pair.Key;
			Progress gridProgress = (Progress)(pair.Value);
			thisTrackMessage.writeInt(gridPosition);
			thisTrackMessage.writeFloat((float)(gridProgress.getValue()));
		}
		
		enumerator = pitPositions.GetEnumerator();
		while(enumerator.MoveNext()){
			DictionaryEntry pair = enumerator.Entry;
			int pitPosition = (int)pair.Key;
			Progress pitProgress = (Progress)(pair.Value);
			thisTrackMessage.writeInt(pitPosition);
			thisTrackMessage.writeFloat((float)(pitProgress.getValue()));
		}
		
		Network.MessageStruct trackBenchmarkMessage = trackBenchmark.saveData();
		thisTrackMessage.writeBytes(trackBenchmarkMessage);
		return thisTrackMessage;
	}
	
	public void loadData(Network.MessageStruct input){
		id = input.getInt();
		lengthKm = input.getFloat();
		
		startLine = new Progress(input.getFloat());
		finishLine = new Progress(input.getFloat());
		//then set various lines
		trackCoords.setLocation(input.getFloat(), input.getFloat());
		trackScale = input.getFloat();
		trackRadians =  input.getFloat();
		input.getFloat();
		input.getFloat();
		input.getFloat();
		input.getFloat();
		
		byte drawRoadByte = input.getByte();
		
		if(drawRoadByte == 1){
			drawRoad =  true;
		}
		else{
			drawRoad = false;
		}

		
		int racingLineCount = input.getInt();
		int gridPositionCount = input.getInt();
		int pitPositionCount = input.getInt();
		
		pitSpeedLimitStart = new Progress(input.getFloat());
		pitSpeedLimitEnd = new Progress(input.getFloat());
		
		drsStart = new Progress(input.getFloat());
		drsEnd = new Progress(input.getFloat());
		
		for(int i = 0; i < racingLineCount; i++){
			int priority = input.getInt();
			RacingLine newRacingLine = new RacingLine();
			newRacingLine.loadData(input);
			addRacingChannel(priority, newRacingLine);
		}

		getRacingLine (0).setLimits(finishLine, finishLine);
		
		for(int i = 0; i < gridPositionCount; i++){
			int gridPosition = input.getInt();
			Progress gridProgress = new Progress(input.getFloat());
			addGridPosition(gridPosition, gridProgress);
		}
		
		for(int i = 0; i < pitPositionCount; i++){
			int pitPosition = input.getInt();
			Progress pitProgress = new Progress(input.getFloat());
			addPitPosition(pitPosition, pitProgress);
		}

		trackBenchmark.loadData(input);
		
		name = string.Empty;
	}
	
	public float adjustScale(){
		return getTrackScaleAdjust ();
	}
	
	public float getTrackScaleAdjust(){
		switch(id){
			case 1: return 2.44f;
			case 2: return 1.33f;
			case 3: return 1.55f;
			case 4: return 1.29f;
			case 5: return 1.34f;
			case 6: return 1.73f;
			case 7: return 1.82f;
			case 8: return 1.72f;
			case 9: return 1.98f;
			case 10: return 1.17f;
			case 11: return 1.81f;
			case 12: return 1.96f;
			case 13: return 2.72f;
			case 14: return 1.40f;
			case 15: return 2.26f;
			case 16: return 1.22f;
			case 17: return 1.66f;
			default: return 1;
		}
	}
	
	public string idToName(int trackId, bool displayVersion){
		if (displayVersion) {
			switch (trackId) {
			case 1:
				return "Australia";
			case 2:
				return "Malaysia";
			case 3:
				return "China";
			case 4:
				return "Bahrain";
			case 5:
				return "Spain";
			case 6:
				return "Monaco";
			case 7:
				return "Turkey";
			case 8:
				return "Great Britain";
			case 9:
				return "Germany";
			case 10:
				return "Hungary";
			case 11:
				return "Europe";
			case 12:
				return "Belgium";
			case 13:
				return "Italy";
			case 14:
				return "Singapore";
			case 15:
				return "Japan";
			case 16:
				return "Brazil";
			case 17:
				return "Abu Dhabi";
			default:
				return "Track";
			}
		}
		else{
			switch(trackId){
				case 1:
				return "australia";
			case 2:
				return "malaysia";
			case 3:
				return "china";
			case 4:
				return "bahrain";
			case 5:
				return "spain";
			case 6:
				return "monaco";
			case 7:
				return "turkey";
			case 8:
				return "great_britain";
			case 9:
				return "germany";
			case 10:
				return "hungary";
			case 11:
				return "europe";
			case 12:
				return "belgium";
			case 13:
				return "italy";
			case 14:
				return "singapore";
			case 15:
				return "japan";
			case 16:
				return "brazil";
			case 17:
				return "abu_dhabi";
			default:
				return "track";
			}
		}
	}


	public void create_local_objects(GameObject track_object){


		// Create road markers
		
		IDictionaryEnumerator enumerator = racingLines.GetEnumerator();
		while(enumerator.MoveNext()){
			DictionaryEntry pair = enumerator.Entry;
			int priority = (int)pair.Key;
			RacingLine racingLine = (RacingLine)pair.Value;
			if(priority == 0){
				racingLine.CreateObjects(track_object.transform, null, 0);
				
				
			}
		}	
	}
	
	public void editor_objects(Transform pit_path, Transform cars_container, Transform track_path, Transform editor_track_path, Transform editor_pit_path, Transform positions, Transform pits, Transform track_objects){
			
			// Create road markers
			
			IDictionaryEnumerator enumerator = racingLines.GetEnumerator();
			while(enumerator.MoveNext()){
				DictionaryEntry pair = enumerator.Entry;
				int priority = (int)pair.Key;
				RacingLine racingLine = (RacingLine)pair.Value;
				if(priority == 0){
					racingLine.CreateObjects(track_path, editor_track_path, priority);
				}
				else{
					racingLine.CreateObjects(pit_path, editor_pit_path, priority);
				}
			}	
			
			// Create grid position and pitstop markers

			foreach(KeyValuePair<int, Point2D> entry in gridPoints){
				Point2D point = entry.Value;
				
				GameObject positionSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				positionSphere.transform.localPosition = new Vector3((float)point.getX(), 0, (float)(-point.getY()));
				positionSphere.transform.SetParent(positions);
				positionSphere.name = "POSITION " + entry.Key.ToString();
			}
		
			foreach(KeyValuePair<int, Point2D> entry in pitPoints){
				Point2D point = entry.Value;
				
				GameObject pitSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				pitSphere.transform.localPosition = new Vector3((float)point.getX(), 0, (float)(-point.getY()));
				pitSphere.transform.SetParent(pits);
				pitSphere.name = "PIT " + entry.Key.ToString();
			}
	
			// Create track objects
			if (racingLines.Count > 0) {
				float drsStartAngle = getRacingLine (0).getPoseAtProgress (drsStart).angle;
				Transform drsStartObject = track_objects.Find ("DRS_START");
				drs_start_node = drsStartObject.gameObject;
				Vector3 drsStartPosition = new Vector3 ((float)drsStartPoint.getX (), 0, (float)(-drsStartPoint.getY ()));
				drsStartObject.position = drsStartPosition;
				drsStartObject.eulerAngles = new Vector3 (90, 0, (Mathf.Rad2Deg * drsStartAngle) + 90);
				
				float drsEndAngle = getRacingLine (0).getPoseAtProgress (drsEnd).angle;
				Transform drsEndObject = track_objects.Find ("DRS_END");
				drs_finish_node = drsEndObject.gameObject;
				Vector3 drsEndPosition = new Vector3 ((float)drsEndPoint.getX (), 0, (float)(-drsEndPoint.getY ()));
				drsEndObject.position = drsEndPosition;
				drsEndObject.eulerAngles = new Vector3 (90, 0, (Mathf.Rad2Deg * drsEndAngle) + 90);
				
				float startLineAngle = getRacingLine (0).getPoseAtProgress (startLine).angle;
				Transform startLineObject = track_objects.Find ("START");
				start_node = startLineObject.gameObject;
				Vector3 startLinePosition = new Vector3 ((float)startLinePoint.getX (), 0, (float)(-startLinePoint.getY ()));
				startLineObject.position = startLinePosition;
				startLineObject.eulerAngles = new Vector3 (90, 0, (Mathf.Rad2Deg * startLineAngle) + 90);
				
				float finishLineAngle = getRacingLine (0).getPoseAtProgress (finishLine).angle;
				Transform finishLineObject = track_objects.Find ("FINISH");
				finish_node = finishLineObject.gameObject;
				Vector3 finishLinePosition = new Vector3 ((float)finishLinePoint.getX (), 0, (float)(-finishLinePoint.getY ()));
				finishLineObject.position = finishLinePosition;
				finishLineObject.eulerAngles = new Vector3 (90, 0, (Mathf.Rad2Deg * finishLineAngle) + 90);
				
				float pitLimitStartAngle = getRacingLine (0).getPoseAtProgress (pitSpeedLimitStart).angle;
				Transform pitLimitStartObject = track_objects.Find ("PIT_LIMIT_START");
				pit_limit_start_node = pitLimitStartObject.gameObject;
				Vector3 pitLimitStartPosition = new Vector3 ((float)pitSpeedLimitStartPoint.getX (), 0, (float)(-pitSpeedLimitStartPoint.getY ()));
				pitLimitStartObject.position = pitLimitStartPosition;
				pitLimitStartObject.eulerAngles = new Vector3 (90, 0, (Mathf.Rad2Deg * pitLimitStartAngle) + 90);
				
				float pitLimitFinishAngle = getRacingLine (0).getPoseAtProgress (pitSpeedLimitEnd).angle;
				Transform pitLimitFinishObject = track_objects.Find ("PIT_LIMIT_FINISH");
				pit_limit_end_node = pitLimitFinishObject.gameObject;
				Vector3 pitLimitFinishPosition = new Vector3 ((float)pitSpeedLimitEndPoint.getX (), 0, (float)(-pitSpeedLimitEndPoint.getY ()));
				pitLimitFinishObject.position = pitLimitFinishPosition;
				pitLimitFinishObject.eulerAngles = new Vector3 (90, 0, (Mathf.Rad2Deg * pitLimitFinishAngle) + 90);
				
				float sector2Angle = getRacingLine (0).getPoseAtProgress (sector2).angle;
				Transform sector2Object = track_objects.Find ("SECTOR2");
				s2_node = sector2Object.gameObject;
				Vector3 sector2Position = new Vector3 ((float)sector2Point.getX (), 0, (float)(-sector2Point.getY ()));
				sector2Object.position = sector2Position;
				sector2Object.eulerAngles = new Vector3 (90, 0, (Mathf.Rad2Deg * sector2Angle) + 90);
				
				float sector3Angle = getRacingLine (0).getPoseAtProgress (sector3).angle;
				Transform sector3Object = track_objects.Find ("SECTOR3");
				s3_node = sector3Object.gameObject;
				Vector3 sector3Position = new Vector3 ((float)sector3Point.getX (), 0, (float)(-sector3Point.getY ()));
				sector3Object.position = sector3Position;
				sector3Object.eulerAngles = new Vector3 (90, 0, (Mathf.Rad2Deg * sector3Angle) + 90);
				
				track_objects.localScale = new Vector3 (trackScale, 1, trackScale);
				track_objects.Rotate (0, 0, Mathf.Rad2Deg * trackRadians);
			}

			//Now apply transform to the parents of these objects so the relative positions stay the same
			track_path.position = new Vector3 ((float)trackCoords.getX () - 1024, 0, -(float)(trackCoords.getY ()) + 1024);
			track_path.localScale = new Vector3 (trackScale, 0, trackScale);
			track_path.rotation = Quaternion.identity;
			track_path.Rotate(0, 0, Mathf.Rad2Deg * trackRadians);
			
			track_objects.position = new Vector3 ((float)trackCoords.getX () - 1024, 0, -(float)(trackCoords.getY ()) + 1024);
			track_objects.localScale = new Vector3 (trackScale, 0, trackScale);
			track_objects.rotation = Quaternion.identity;
			track_objects.Rotate(0, 0, Mathf.Rad2Deg * trackRadians);
			
			pit_path.position = new Vector3 ((float)trackCoords.getX () - 1024, 0, -(float)(trackCoords.getY ()) + 1024);
			pit_path.localScale = new Vector3 (trackScale, 0, trackScale);
			pit_path.rotation = Quaternion.identity;
			pit_path.Rotate(0, 0, Mathf.Rad2Deg * trackRadians);

			editor_track_path.position = new Vector3 ((float)trackCoords.getX () - 1024, 0, -(float)(trackCoords.getY ()) + 1024);
			editor_track_path.localScale = new Vector3 (trackScale, 0, trackScale);
			editor_track_path.rotation = Quaternion.identity;
			editor_track_path.Rotate(0, 0, Mathf.Rad2Deg * trackRadians);
			
			editor_pit_path.position = new Vector3 ((float)trackCoords.getX () - 1024, 0, -(float)(trackCoords.getY ()) + 1024);
			editor_pit_path.localScale = new Vector3 (trackScale, 0, trackScale);
			editor_pit_path.rotation = Quaternion.identity;
			editor_pit_path.Rotate(0, 0, Mathf.Rad2Deg * trackRadians);

			positions.position = new Vector3 ((float)trackCoords.getX () - 1024, 0, -(float)(trackCoords.getY ()) + 1024);
			positions.localScale = new Vector3 (trackScale, 0, trackScale);
			positions.rotation = Quaternion.identity;
			positions.Rotate(0, 0, Mathf.Rad2Deg * trackRadians);
			
			pits.position = new Vector3 ((float)trackCoords.getX () - 1024, 0, -(float)(trackCoords.getY ()) + 1024);
			pits.localScale = new Vector3 (trackScale, 0, trackScale);
			pits.rotation = Quaternion.identity;
			pits.Rotate(0, 0, Mathf.Rad2Deg * trackRadians);
			
			cars_container.position = new Vector3 ((float)trackCoords.getX() - 1024, 0, -(float)(trackCoords.getY()) + 1024);
			cars_container.localScale = new Vector3 (trackScale, 1, trackScale);
			cars_container.rotation = Quaternion.identity;
			cars_container.Rotate(0, Mathf.Rad2Deg * trackRadians, 0);

			RenderActive.Hide(track_path.gameObject);
			RenderActive.Hide(pit_path.gameObject);
	}
	
	public void create_objects(GameObject track_object_GO){
	
	
	
		if (!track_path) {
			getNeeded();
		}
		//Now apply transform to the parents of these objects so the relative positions stay the same
		track_path.position = new Vector3 ((float)trackCoords.getX () - 1024, 0, -(float)(trackCoords.getY ()) + 1024);
		track_path.localScale = new Vector3 (trackScale, 0, trackScale);
		track_path.rotation = Quaternion.identity;
		track_path.Rotate(0, 0, Mathf.Rad2Deg * trackRadians);
		
		pit_path.position = new Vector3 ((float)trackCoords.getX () - 1024, 0, -(float)(trackCoords.getY ()) + 1024);
		pit_path.localScale = new Vector3 (trackScale, 0, trackScale);
		pit_path.rotation = Quaternion.identity;
		pit_path.Rotate(0, 0, Mathf.Rad2Deg * trackRadians);
		
		cars_container.position = new Vector3 ((float)trackCoords.getX() - 1024, 0, -(float)(trackCoords.getY()) + 1024);
		cars_container.localScale = new Vector3 (trackScale, 1, trackScale);
		cars_container.rotation = Quaternion.identity;
		cars_container.Rotate(0, Mathf.Rad2Deg * trackRadians, 0);
		
		RenderActive.Hide(track_path.gameObject);
		RenderActive.Hide(pit_path.gameObject);
	}
}
