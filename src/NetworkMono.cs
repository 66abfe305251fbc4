/*
 * Keeps one TCP link to the race server and turns the messages it receives into changes on the
 * loaded track, its cars and the viewer's panels. A background reader thread per link reads
 * length-prefixed frames and queues them; Update, on the main thread, drains that queue into
 * handle, shows the reconnect panel after a drop and pings while connected. connection is a
 * generation number shared by both threads: connect and close each raise it, and a reader only
 * installs its socket or reports a drop while its own number is still current. init must run
 * first, since it fills the viewer, track and loader references that every handler uses.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Network;

/// <summary>
/// The link to the race server, on the Viewer beside ViewerManager.
///
/// Framing: every message is an int32 length, then that many bytes: an int32 message id and its
/// arguments, all written and read with MessageStruct (little-endian; a string is an int32 UTF-8
/// byte count and the bytes; a bool or a char is one byte).
///
/// Handshake: on connecting the client sends CONNECTION_INFO (1, raceID, trackID, u1, u2, setting)
/// from GameDirector.connectionSettings. The server answers CONNECTION_INFO (2, update timestamp),
/// then TRACK_INIT (trackId, totalLaps), the teams, drivers, the manager of user u1 and the race
/// state, and CONNECTION_INFO (3) once the race is sent. When the client lacks the track it loads
/// it and ignores the rest; the track loader then reconnects, and the race is sent again into the
/// loaded track. After TrackObject.Prepare the client sends CONNECTION_INFO (3) itself.
///
/// The socket is read off the main thread; messages wait in a queue and are handed on in Update.
/// </summary>
public class NetworkMono : MonoBehaviour
{
    public enum ConnectionPhase
    {
        DISCONNECTED,
        CONNECTING,
        LOADING,
        CONNECTED
    }

    /// <summary>
    /// Round-trip time in milliseconds, from the latest PONG.
    /// </summary>
    public long pingLatency;
    /// <summary>
    /// Holds the current tick count until CONNECTION_INFO 2 replaces it with the server's string.
    /// </summary>
    public string update_timestamp = DateTime.UtcNow.Ticks.ToString();

    /// <summary>
    /// The car prefab placed for every driver as DRIVERCAR&lt;id&gt; under Viewer/Track/CARS.
    /// </summary>
    public GameObject carPrefab;

    /// <summary>
    /// Seconds between pings while CONNECTED.
    /// </summary>
    private const float pingInterval = 2f;

    private ConnectionPhase phase = ConnectionPhase.DISCONNECTED;
    /// <summary>
    /// Filled by the reader thread and emptied by Update, hence a concurrent queue.
    /// </summary>
    private readonly ConcurrentQueue<MessageStruct> received = new ConcurrentQueue<MessageStruct>();
    /// <summary>
    /// Guards client and stream so that a write, close and a reader installing its socket never
    /// overlap.
    /// </summary>
    private readonly object sendLock = new object();
    private TcpClient client;
    private NetworkStream stream;
    /// <summary>
    /// Link generation; a reader whose id differs from it belongs to a closed link and must not
    /// touch shared state.
    /// </summary>
    private volatile int connection;
    /// <summary>
    /// Set by the reader thread or a failed write, and acted on only in Update.
    /// </summary>
    private volatile bool dropped;
    /// <summary>
    /// True from starting a track load until a TRACK_INIT finds that track loaded; while true,
    /// handle drops every message but TRACK_INIT and CONNECTION_INFO.
    /// </summary>
    private bool waitingForTrack;
    /// <summary>
    /// Never reset, so resources are requested once per component, however often the link is
    /// remade.
    /// </summary>
    private bool resourcesStarted;
    private float sincePing;

    private ViewerManager viewer;
    private TrackObject trackObject;
    private LoadSceneObjects loader;

    public void init()
    {
        // connect comes last so these references are set before the first queued message reaches
        // Update.
        viewer = GetComponent<ViewerManager>();
        viewer.PreInit();
        viewer.setFx();
        trackObject = viewer.track_object;
        loader = viewer.m_loadingObjects;
        connect();
    }

    public void setConnectionPhase(ConnectionPhase phase)
    {
        this.phase = phase;
    }

    /// <summary>
    /// Closes the link and opens it again; the server then sends the race again. A link that
    /// fails shows the reconnect panel, as any drop does.
    /// </summary>
    public void tryReconnect(int attempt, bool showPanel)
    {
        // close raises the generation first, so the old reader's failure on its closed socket is
        // not reported as a drop of the new link.
        close();
        connect();
    }

    public void requestRefresh()
    {
        sendMessage(message.REQUEST_REFRESH);
    }

    /// <summary>
    /// A message sent without a link is dropped.
    /// </summary>
    public void sendMessage(message msg, params object[] args)
    {
        // Framing happens outside the lock; an unsupported argument throws to the caller before
        // anything is written.
        MessageStruct data = frame(msg, args);
        lock (sendLock)
        {
            // Null both before the reader has connected and after close.
            if (stream == null)
            {
                return;
            }
            try
            {
                stream.Write(data.getBytes(), 0, data.getLength());
            }
            catch (Exception)
            {
                // The broken link is torn down later by Update, not here on the calling thread.
                dropped = true;
            }
        }
    }

    /// <summary>
    /// One framed message; each argument is written by its runtime type.
    /// </summary>
    public static MessageStruct frame(message msg, params object[] args)
    {
        // The payload is built first because the length prefix must count its bytes. For example,
        // an id and one int give an 8-byte payload and a 12-byte frame: the int 8, then those 8
        // bytes.
        MessageStruct payload = new MessageStruct();
        payload.writeInt((int)msg);
        foreach (object arg in args)
        {
            // Matches by the boxed type, so a literal such as 1 goes as a 4-byte int; a one-byte
            // or two-byte field needs a cast at the call.
            switch (arg)
            {
                case int i: payload.writeInt(i); break;
                case float f: payload.writeFloat(f); break;
                case double d: payload.writeDouble(d); break;
                case long l: payload.writeLong(l); break;
                case short s: payload.writeShort(s); break;
                case byte b: payload.writeByte(b); break;
                case bool b: payload.writeBool(b); break;
                case string s: payload.writeString(s); break;
                // A null argument also reaches this case, and the call throws.
                default: throw new ArgumentException("cannot send a " + arg.GetType().Name);
            }
        }
        MessageStruct framed = new MessageStruct();
        framed.writeInt(payload.getLength());
        framed.writeBytes(payload);
        return framed;
    }

    private void connect()
    {
        object[] settings = GameDirector.gameDirector.connectionSettings;
        string host = (string)settings[0];
        int port = (int)settings[1];
        // The reader captures this generation; any later connect or close makes it stale.
        int id = ++connection;
        phase = ConnectionPhase.CONNECTING;
        Thread reader = new Thread(() => run(id, host, port));
        // A background thread does not keep the process alive when the game quits.
        reader.IsBackground = true;
        reader.Start();
    }

    void OnDestroy()
    {
        close();
    }

    private void close()
    {
        // Under the lock so that a reader cannot install its socket between the generation bump
        // and the reset.
        lock (sendLock)
        {
            connection++;
            if (client != null)
            {
                // Closing the socket makes a blocked read on the reader thread throw, which ends
                // that thread.
                client.Close();
            }
            client = null;
            stream = null;
            // A drop reported by the link just closed is discarded.
            dropped = false;
        }
    }

    private void run(int id, string host, int port)
    {
        try
        {
            // Blocks this thread until connected; a refused or failed connect is caught below and
            // reported as a drop if still current.
            TcpClient socket = new TcpClient(host, port);
            lock (sendLock)
            {
                // close or a newer connect ran while this socket was opening, so it is discarded
                // unseen.
                if (id != connection)
                {
                    socket.Close();
                    return;
                }
                client = socket;
                stream = socket.GetStream();
            }
            object[] settings = GameDirector.gameDirector.connectionSettings;
            // The handshake is sent from the reader thread as soon as the link is up; sendMessage
            // takes the same lock.
            sendMessage(message.CONNECTION_INFO, 1, settings[2], settings[3], settings[4], settings[5], settings[6]);
            NetworkStream input = socket.GetStream();
            while (true)
            {
                byte[] header = read(input, 4);
                // The 4-byte header gives the length of the body that follows; a length of 0
                // yields an empty message, and a negative one throws and ends the link.
                received.Enqueue(new MessageStruct(read(input, BitConverter.ToInt32(header, 0))));
            }
        }
        catch (Exception)
        {
            // Only the current link reports a drop; a stale reader ends quietly.
            if (id == connection)
            {
                dropped = true;
            }
        }
    }

    private static byte[] read(NetworkStream input, int count)
    {
        byte[] buffer = new byte[count];
        int done = 0;
        // Read may return fewer bytes than asked, so it loops until the whole count is in.
        while (done < count)
        {
            int n = input.Read(buffer, done, count - done);
            if (n == 0)
            {
                // A read of 0 means the server closed the link; it is raised as an error so run
                // treats it as a drop.
                throw new SocketException((int)SocketError.ConnectionReset);
            }
            done += n;
        }
        return buffer;
    }

    void Update()
    {
        MessageStruct next;
        while (received.TryDequeue(out next))
        {
            // Each message is handled alone; one that throws is logged and the rest of the queue
            // still runs.
            try
            {
                handle((message)next.getInt(), next);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Teardown happens here on the main thread so the viewer is told from the thread Unity
        // allows.
        if (dropped)
        {
            dropped = false;
            close();
            phase = ConnectionPhase.DISCONNECTED;
            viewer.showReconnect();
        }

        // The timer runs in every phase, so the first ping goes out as soon as the phase becomes
        // CONNECTED once 2 seconds have passed.
        sincePing += Time.deltaTime;
        // Within this class, CONNECTED is reached only through setConnectionPhase.
        if (phase == ConnectionPhase.CONNECTED && sincePing >= pingInterval)
        {
            sincePing = 0;
            // The server echoes this time back in PONG.
            sendMessage(message.PING, Helper.CurrentTimeMillis());
        }
    }

    private void handle(message id, MessageStruct m)
    {
        // The rest of the race is sent again after the loaded track's reconnect, so nothing is
        // lost by skipping it now.
        if (waitingForTrack && id != message.TRACK_INIT && id != message.CONNECTION_INFO)
        {
            return;
        }
        // Read once per message, so a TRACK_INIT that swaps tracks affects only later messages.
        Track track = trackObject.m_track;
        switch (id)
        {
            case message.CONNECTION_INFO:
                connectionInfo(m.getInt(), m);
                break;
            case message.TRACK_INIT:
                trackInit(m.getInt(), m.getInt());
                break;
            case message.TEAM_INIT:
                teamInit(track, m);
                break;
            case message.DRIVER_INIT:
                driverInit(track, m);
                break;
            case message.MANAGER_INIT:
            {
                // C# evaluates arguments left to right, so each nested get call reads the message
                // fields in wire order here and in every handler below: manager id, name, then
                // team id.
                Manager manager = new Manager(m.getInt(), m.getString());
                Team team = track.getTeam(m.getInt());
                manager.setTeam(team);
                trackObject.m_LocalManager = manager;
                // Both of the manager's drivers are marked as local.
                viewer.setLocalDriverID(team.getDriver1Id());
                viewer.setLocalDriverID(team.getDriver2Id());
                break;
            }
            case message.RACE_STATE:
            {
                // The phase is stored before the finish screen opens.
                Race.Phase racePhase = (Race.Phase)m.getInt();
                viewer.race.setPhase(racePhase);
                if (racePhase == Race.Phase.FINISHED)
                {
                    viewer.showRaceFinish();
                }
                break;
            }
            case message.RACE_START_TIME:
                viewer.setRaceStartTime(m.getInt());
                break;
            case message.POSITION_MESSAGE:
            {
                Car car = track.getCar(m.getInt());
                // Fields come as car id, progress, speed, racing line; progress is read into a
                // local because it is consumed before speed but applied after it.
                double progress = m.getDouble();
                car.setSpeed(m.getFloat());
                car.setRacingLine(m.getInt());
                car.serverRaceProgress = progress;
                car.setRaceProgress(progress);
                // raceProgressSet and the arrival time mark the car as positioned by the server.
                car.raceProgressSet = true;
                car.lastPositionMessageTime = Time.time;
                break;
            }
            case message.CAR_POSITION:
            {
                int driverId = m.getInt();
                int position = m.getInt();
                track.getCar(driverId).setPosition(position);
                viewer.setPositionTimePanel(driverId, position);
                viewer.setPositionTimePanelPositions(driverId, position);
                break;
            }
            case message.DRIVER_MODE:
                driverMode(track.getCar(m.getInt()), m.getInt());
                break;
            case message.LAP_NUMBER:
            {
                int driverId = m.getInt();
                int lap = m.getInt();
                // A driver id of -1 means the race lap counter rather than one driver's row.
                if (driverId == -1)
                {
                    viewer.setLapNumber(lap);
                }
                else
                {
                    viewer.setLapDriverTimeRow(driverId, lap);
                }
                break;
            }
            case message.DRIVER_PUSH:
            {
                int driverId = m.getInt();
                float push = m.getFloat();
                Car car = track.getCar(driverId);
                car.pushAmount = push;
                // The push goes both to the car and to its strategy, then to the local driver
                // panel.
                car.getStrategy().setDriverPush(push, true);
                viewer.updateLocalDriverPush(driverId);
                break;
            }
            case message.WEATHER_MESSAGE:
            {
                // The director's inspector override takes the place of the server's weather.
                GameDirector director = GameDirector.gameDirector;
                // Read into a local so it is always consumed, even when the override replaces it;
                // otherwise the following fields would be read one place off.
                float temperature = m.getFloat();
                // Fields follow in wire order; with the override on, the final char is left
                // unread, which is harmless since nothing follows it.
                viewer.setCurrentWeatherSummary(director.overrideServerWeather ? director.OverrideTemp : temperature, m.getFloat(), m.getFloat(), m.getString(), m.getInt(), m.getFloat(),
                    director.overrideServerWeather ? director.OverrideWeatherEnum : (WeatherType)m.getChar());
                break;
            }
            case message.FORECAST:
                viewer.setForecastWeatherSummary(m.getFloat(), m.getFloat(), m.getFloat(), m.getString(), m.getInt(), m.getFloat());
                break;
            case message.TRACK_WETNESS:
                viewer.setTrackWetness(GameDirector.gameDirector.overrideServerWeather ? GameDirector.gameDirector.OverrideWetness : m.getFloat());
                break;
            case message.CHAT:
                viewer.addChatMessage(m.getInt(), m.getString());
                break;
            case message.MANAGER_JOIN:
                viewer.addChatManager(m.getInt(), m.getInt(), m.getString());
                break;
            case message.MANAGER_PART:
                viewer.removeChatManager(m.getInt());
                break;
            case message.COMMENTARY:
                viewer.addCommentary(m.getString(), m.getInt(), m.getInt());
                break;
            case message.STRATEGY:
            {
                int driverId = m.getInt();
                track.getCar(driverId).setStrategy(m.getFloat(), m.getInt(), m.getInt(), m.getInt(), m.getInt(), m.getBool(), m.getInt());
                viewer.UpdateStrategyView();
                break;
            }
            case message.PIT:
                track.getCar(m.getInt()).doPitStop();
                break;
            case message.PIT_PLAN:
            {
                Car car = track.getCar(m.getInt());
                bool goToPits = m.getBool();
                // The second bool goes only to the strategy.
                car.getStrategy().setGoToPits(goToPits, m.getBool());
                car.goToPits = goToPits;
                break;
            }
            case message.STINT_NUMBER:
            {
                int driverId = m.getInt();
                int number = m.getInt();
                Car car = track.getCar(driverId);
                car.getStrategy().setCurrentStintNum(number);
                viewer.setCurrentStint(driverId, number, car);
                viewer.updateStrategy(driverId, false, number);
                break;
            }
            case message.WEATHER_STRATEGY:
                track.getCar(m.getInt()).getStrategy().setFollowWeatherStrategy(m.getBool());
                break;
            case message.TYRE_COMPOUND:
            {
                int driverId = m.getInt();
                int compound = m.getInt();
                int stint = m.getInt();
                track.getCar(driverId).setTyreCompound(compound);
                viewer.setTyreCompound(driverId, compound, stint);
                break;
            }
            case message.KERS_ACTIVATE:
            {
                // Here the time precedes the driver id on the wire, unlike most car messages.
                float time = m.getFloat();
                Car car = track.getCar(m.getInt());
                car.setKersActive(m.getBool(), time);
                break;
            }
            case message.DRS_ACTIVATE:
            {
                // Same field order as KERS_ACTIVATE: time, driver id, state.
                float time = m.getFloat();
                Car car = track.getCar(m.getInt());
                car.setDrsActive(m.getBool(), time);
                break;
            }
            case message.TIMING:
                viewer.setTime(m.getInt(), m.getLong());
                break;
            case message.LAP_TIME:
                viewer.addDriverTime(m.getInt(), m.getInt(), m.getInt(), m.getDouble());
                break;
            case message.LEAD_TIME:
                viewer.setLeadTime(m.getInt(), m.getLong(), m.getInt());
                break;
            case message.GAP_TIME:
                viewer.setGapTime(m.getInt(), m.getLong());
                break;
            case message.NUM_PITS:
                viewer.setNumPits(m.getInt(), m.getInt());
                break;
            case message.S1_TIME:
            case message.S2_TIME:
            case message.S3_TIME:
                // The sector number is the id's distance from S1_TIME plus one, so with the three
                // ids in sequence S3_TIME gives 3.
                viewer.setSectorTime(m.getInt(), id - message.S1_TIME + 1, m.getDouble());
                break;
            case message.BEST_LAP:
                viewer.setBestLap(m.getDouble());
                break;
            case message.BEST_S1:
                viewer.setBestS1(m.getDouble());
                break;
            case message.BEST_S2:
                viewer.setBestS2(m.getDouble());
                break;
            case message.BEST_S3:
                viewer.setBestS3(m.getDouble());
                break;
            case message.PERSONAL_BEST_LAP:
                viewer.setPersonalBestLap(m.getInt(), m.getDouble());
                break;
            case message.PERSONAL_BEST_S1:
                viewer.setPersonalBestS1(m.getInt(), m.getDouble());
                break;
            case message.PERSONAL_BEST_S2:
                viewer.setPersonalBestS2(m.getInt(), m.getDouble());
                break;
            case message.PERSONAL_BEST_S3:
                viewer.setPersonalBestS3(m.getInt(), m.getDouble());
                break;
            case message.TYRE_TEMPERATURE:
            case message.TYRE_TEMPERATURE_2:
                // Both temperature messages carry a driver id and one int and are handled the same
                // way.
                track.getCar(m.getInt()).setTyreTemperature(m.getInt());
                break;
            case message.FUEL_AMOUNT:
                track.getCar(m.getInt()).setFuelLitres(m.getDouble());
                break;
            case message.TYRE_CONDITION:
                track.getCar(m.getInt()).getCarCondition().setTyreCondition(m.getFloat());
                break;
            case message.KERS_JUICE:
                track.getCar(m.getInt()).setKersFraction(m.getFloat());
                break;
            case message.KERS_CHARGED:
                track.getCar(m.getInt()).setKersCharged(m.getBool());
                break;
            case message.ENGINE_CONDITION:
                track.getCar(m.getInt()).getCarCondition().setEngineCondition(m.getFloat());
                break;
            case message.FRONTWING_CONDITION:
                track.getCar(m.getInt()).getCarCondition().setFrontWingCondition(m.getFloat());
                break;
            case message.REARWING_CONDITION:
                track.getCar(m.getInt()).getCarCondition().setRearWingCondition(m.getFloat());
                break;
            case message.SIDEPODS_CONDITION:
                track.getCar(m.getInt()).getCarCondition().setSidepodsCondition(m.getFloat());
                break;
            case message.SUSPENSION_CONDITION:
                track.getCar(m.getInt()).getCarCondition().setSuspensionCondition(m.getFloat());
                break;
            case message.INTERNALS_CONDITION:
                track.getCar(m.getInt()).getCarCondition().setInternalsCondition(m.getFloat());
                break;
            case message.FUEL_PER_LAP:
                track.getCar(m.getInt()).fuelPerLap = m.getFloat();
                break;
            case message.HEALTH_PER_LAP:
                track.getCar(m.getInt()).healthPerLap = m.getFloat();
                break;
            case message.TYRE_CONDITION_PER_LAP:
                track.getCar(m.getInt()).tyreConditionPerLap = m.getFloat();
                break;
            case message.KERS_CONTROL:
                track.getCar(m.getInt()).driverControlsKers = m.getBool();
                break;
            case message.ALL_SETTINGS:
            {
                // Each field is read into a local to keep wire order; quality sits between
                // sensitivity and the call and is stored on the director directly.
                int volume = m.getInt();
                bool sound = m.getBool();
                int carDisplay = m.getInt();
                int carIcon = m.getInt();
                bool timingScreen = m.getBool();
                int guiScale = m.getInt();
                int sensitivity = m.getInt();
                GameDirector.gameDirector.quality = m.getInt();
                viewer.applySettings(volume, sound, carDisplay, carIcon, timingScreen, guiScale, sensitivity);
                break;
            }
            case message.PONG:
                // The PONG carries the time this client sent in PING, so a ping sent at 1000 ms
                // answered at 1080 ms gives 80.
                pingLatency = Helper.CurrentTimeMillis() - m.getLong();
                viewer.updatePing(pingLatency);
                break;
            default:
                // Ranges of ids map to a stint number by offset: STINT_0 is stint 0, STINT_0 plus
                // 3 is stint 3. Any other unknown id is ignored.
                if (id >= message.STINT_0 && id <= message.STINT_5)
                {
                    stint(track, id - message.STINT_0, m);
                }
                else if (id >= message.STINT_INFO && id <= message.STINT_INFO_20)
                {
                    stint(track, id - message.STINT_INFO, m);
                }
                break;
        }
    }

    /// <summary>
    /// 2 carries the server's timestamp for content addresses; 3 says the whole race is sent.
    /// </summary>
    private void connectionInfo(int info, MessageStruct m)
    {
        // Info 1 and other values are ignored.
        if (info == 2)
        {
            update_timestamp = m.getString();
        }
        else if (info == 3 && !waitingForTrack)
        {
            // Resources load once, but the track is prepared after every full race send.
            if (!resourcesStarted)
            {
                resourcesStarted = true;
                loader.startLoadingResources();
            }
            trackObject.Prepare();
        }
    }

    private void trackInit(int trackId, int totalLaps)
    {
        // Total laps are set even when the track still has to be loaded.
        viewer.setTotalLaps(totalLaps);
        TrackManager manager = trackObject.m_trackManager;
        if (manager.hasTrack(trackId) && TrackManager.getTrack(trackId).loaded)
        {
            waitingForTrack = false;
            // LOADING lasts until the later CONNECTION_INFO 3 prepares the track.
            phase = ConnectionPhase.LOADING;
            Track track = TrackManager.getTrack(trackId);
            // The track stays cached; a new viewer takes its race afresh, a reconnect keeps it.
            if (trackObject.m_track != track)
            {
                // Cars and teams are cleared only when switching to another cached track, so a
                // reconnect into the same track keeps its cars.
                track.getCars().Clear();
                track.getTeams().Clear();
            }
            trackObject.setTrack(track);
            trackObject.m_track.create_objects(trackObject.gameObject);
        }
        else if (!waitingForTrack)
        {
            // Further TRACK_INIT messages while the load runs start no second load.
            waitingForTrack = true;
            manager.loadTrack(trackId);
            StartCoroutine(manager.loadTrackImage(trackId));
        }
    }

    private void teamInit(Track track, MessageStruct m)
    {
        // All twelve fields are read before the duplicate check, in constructor order.
        Team team = new Team(m.getInt(), m.getInt(), m.getLong(), m.getInt(), m.getInt(), m.getInt(),
            m.getInt(), m.getBool(), m.getBool(), m.getString(), m.getInt(), m.getInt());
        if (track.hasTeam(team.getId()))
        {
            // A team already on the track, as after a reconnect, is left as it is and its images
            // are not fetched again.
            return;
        }
        track.addTeam(team);
        // The livery falls back to the server's default image; the profile picture has no
        // fallback.
        loader.StartCoroutine(loader.queueLoadingTextures(loader.server + team.getLiveryUrl(), team.liveryImage, loader.server + "livery/defaultt.png"));
        loader.StartCoroutine(loader.queueLoadingTextures(loader.server + team.getProfileUrl(), team.profileImage));
    }

    private void driverInit(Track track, MessageStruct m)
    {
        int driverId = m.getInt();
        int carNumber = m.getInt();
        int teamId = m.getInt();
        string name = m.getString();
        // Fields are read before the check so the local names stay in wire order.
        int gridPosition = m.getInt();
        // After a reconnect the driver is already known and keeps his car.
        if (track.hasCar(driverId))
        {
            return;
        }
        Car car = track.addCar(driverId, carNumber);
        car.setTeamId(teamId);
        car.setName(name);
        car.setGridPosition(gridPosition);
        // Without a prefab the car has no scene object, but its timing row is still added below.
        if (carPrefab != null)
        {
            GameObject carObject = (GameObject)Instantiate(carPrefab);
            carObject.name = "DRIVERCAR" + driverId;
            carObject.transform.SetParent(viewer.m_car_objects.transform, false);
            car.car_interface = carObject.GetComponent<CarInterface>();
            car.car_interface.attachCarClass(car, track);
        }
        // The team is looked up by id, so the server sends teams before their drivers.
        Team team = track.getTeam(teamId);
        viewer.addDriverTimePanel(driverId, name, team.getName(), gridPosition, carNumber, team.getColor32());
    }

    private void driverMode(Car car, int mode)
    {
        // Modes outside these cases change nothing.
        switch ((Car.DrivingMode)mode)
        {
            case Car.DrivingMode.CAR_PARKED: car.park(); break;
            case Car.DrivingMode.CAR_READY: car.ready(); break;
            case Car.DrivingMode.CAR_WARMUP: car.warmup(); break;
            case Car.DrivingMode.CAR_RACING: car.race(); break;
            case Car.DrivingMode.CAR_ENTERINGPIT: car.enterPit(); break;
            case Car.DrivingMode.CAR_GARAGE: car.garage(); break;
            case Car.DrivingMode.CAR_EXITINGGARAGE: car.leaveGarage(); break;
            case Car.DrivingMode.CAR_EXITINGPIT: car.exitPits(); break;
            case Car.DrivingMode.CAR_COOLOFF: car.cooloff(); break;
            case Car.DrivingMode.CAR_RETIRED:
                car.retire();
                // Retiring also marks the driver's timing row.
                viewer.retireDriverTimePanel(car.getId());
                break;
            case Car.DrivingMode.CAR_FINISHED: car.finish(); break;
        }
    }

    private void stint(Track track, int number, MessageStruct m)
    {
        int driverId = m.getInt();
        Car car = track.getCar(driverId);
        // The car's strategy stores the three values; the stored stint is read back so the panels
        // show what the strategy kept.
        car.setStint(number, m.getInt(), m.getInt(), m.getInt());
        Strategy.Stint stint = car.getStrategy().getStint(number);
        viewer.addStintToStrategyInterface(driverId, number, stint);
        viewer.addTyreToHistory(driverId, stint, car);
    }
}
