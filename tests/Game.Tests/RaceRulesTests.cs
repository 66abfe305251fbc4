/*
 * Checks the race viewer's rules on a RaceView built for each test: loading tracks, placing cars
 * on the racing line, ordering the timing board, lap and gap texts, the lap counter and DRS,
 * weather, the race-finish screen, the mini lap displays and car labels. The helpers change the
 * shared Track directly: objective swaps team 1 for one with a target place, field adds team 2 and
 * four cars with timing rows, and place moves drivers on both the timing panel and the positions
 * list. A second class joins a running race and checks what the viewer sends back: fuel per stint,
 * and a refresh request when two cars share a place.
 */
using System.Linq;
using Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The race view's rules, through the classes that hold them, on a viewer whose GUI is set up.
/// </summary>
public class RaceRulesTests : Scene
{
    readonly RaceView view;
    readonly Track track;

    public RaceRulesTests()
    {
        view = new RaceView();
        // PreInit comes before track_object is read, which the helpers and tests then use through
        // track.
        view.viewer.PreInit();
        track = view.viewer.track_object.m_track;
    }

    // Team 1's objective is a place to finish at or inside; 0 is to finish the race.
    void objective(int place)
    {
        // Assigning index 1 overwrites any team 1 from an earlier call, so a test can change the
        // objective between runs of the finish screen.
        track.getTeams()[1] = new Team(1, 0xCC2222, 0, 11, 12, 1, 8, true, true, "Red Arrow", place, 250);
    }

    // Drivers 11, 12 (team 1) and 21, 22 (team 2) on the timing board, placed in that order.
    void field(int objectivePlace)
    {
        objective(objectivePlace);
        track.addTeam(new Team(2, 0x2244CC, 0, 21, 22, 2, 2, true, true, "Blue Comet", 3, 100));
        int place = 1;
        foreach (int id in new[] { 11, 12, 21, 22 })
        {
            // id / 10 gives the team: 11 and 12 go to team 1, and 21 and 22 go to team 2.
            track.addCar(id, id).setTeamId(id / 10);
            view.viewer.addDriverTimePanel(id, "Driver " + id, "Team", place, id, new Color32(200, 30, 30, 255));
            place++;
        }
    }

    void place(params int[] order)
    {
        for (int i = 0; i < order.Length; i++)
        {
            // Both the timing panel and the positions list are moved, because the tests read the
            // order from either; order[i] goes to place i + 1.
            view.viewer.setPositionTimePanel(order[i], i + 1);
            view.viewer.setPositionTimePanelPositions(order[i], i + 1);
        }
    }

    [Fact]
    public void ASavedTrackLoadsBackTheSame()
    {
        Server.RaceServer server = startRace();
        // The connection settings point at the running server before the track is loaded from a
        // buffer.
        view.director.connectionSettings = new object[] { "127.0.0.1", server.port, 9, 5, 1001, "k1001", 0 };
        Track made = Server.TrackMaker.make(8);

        // The serialized file of a made track 8 is loaded back as track 8, and its lengths, racing
        // lines, grid and pit progress are compared to 3 or 5 decimals.
        view.viewer.track_object.m_trackManager.loadTrackFromBuffer(Server.TrackMaker.file(made));

        Track loaded = TrackManager.getTrack(8);
        Assert.True(loaded.loaded);
        Assert.Equal(made.getLengthKm(), loaded.getLengthKm());
        Assert.Equal(made.getRacingLine(0).poses.Count, loaded.getRacingLine(0).poses.Count);
        Assert.Equal(made.getRacingLine(1).getStartProgress().getValue(), loaded.getRacingLine(1).getStartProgress().getValue(), 5);
        Assert.Equal(made.getRacingLine(0).getLength(), loaded.getRacingLine(0).getLength(), 3);
        Assert.Equal(made.getGridPositions().Keys, loaded.getGridPositions().Keys);
        Assert.Equal(made.getGridPositionProgress(3).getValue(), loaded.getGridPositionProgress(3).getValue(), 5);
        Assert.Equal(made.getPitPositionProgress(2).getValue(), loaded.getPitPositionProgress(2).getValue(), 5);
        Assert.Equal(0.1, loaded.getDrsStart().getValue(), 5);
        Assert.Equal(0.3, loaded.getDrsEnd().getValue(), 5);
        Assert.Equal(0.92, loaded.getPitSpeedLimitStart().getValue(), 5);
    }

    [Fact]
    public void ACarStandsAtItsProgressAndMovesSmoothlyBetweenMessages()
    {
        view.viewer.track_object.m_trackManager.loadTrackFromLocalBuffer(Server.TrackMaker.file(Server.TrackMaker.make(5)));
        Track loaded = TrackManager.getTrack(5);
        loaded.addTeam(new Team(1, 0xFF0000, 0, 51, 52, 1, 30, true, true, "Red", 3, 100));
        Car car = loaded.addCar(51, 7);
        car.setTeamId(1);
        car.setGridPosition(1);

        // At progress 2.25 the car stands at (250, 0), checked to whole units.
        car.setRaceProgress(2.25);
        Assert.Equal(250, car.getPosition().getX(), 0);
        Assert.Equal(0, car.getPosition().getY(), 0);

        car.serverRaceProgress = 2.25;
        PlayerLoop.Frame();
        // With the server progress equal to the local one, interpolation leaves the car where it
        // stands.
        car.f_interpolate();
        Assert.Equal(250, car.getInterpolatedPosition().getX(), 0);
        Assert.Equal(0, car.getInterpolatedPosition().getY(), 0);

        car.serverRaceProgress = 2.26;
        car.setRaceProgress(2.26);
        PlayerLoop.Frame();
        car.f_interpolate();
        // The move to 2.26 is approached gradually: after one frame y lies between the two
        // positions, and after 600 more frames it reaches about 10.
        double y = car.getInterpolatedPosition().getY();
        Assert.InRange(y, 0.05, 9);
        for (int i = 0; i < 600; i++)
        {
            PlayerLoop.Frame();
            car.f_interpolate();
        }
        Assert.Equal(10, car.getInterpolatedPosition().getY(), 0);

        // Between messages the car stays in the lap the server sent.
        car.serverRaceProgress = 2.24;
        car.setRaceProgress(2.24);
        for (int i = 0; i < 60; i++)
        {
            PlayerLoop.Frame();
            car.f_interpolate();
            Assert.InRange(car.getRaceProgress(), 2, 3);
        }
    }

    [Fact]
    public void PositionsKnowTheLeaderTheLastAndTheCarsAroundSkippingRetiredOnes()
    {
        field(3);
        place(11, 12, 21, 22);
        Positions positions = view.ui.positions;

        Assert.Equal(11, positions.getLeader());
        Assert.Equal(22, positions.getLast(false));
        Assert.Equal(11, positions.getDriverAhead(12, false));
        // At the ends the neighbour queries return the driver itself: ahead of leader 11 is 11,
        // and behind last 22 is 22.
        Assert.Equal(11, positions.getDriverAhead(11, false));
        Assert.Equal(21, positions.getDriverBehind(12, false));
        Assert.Equal(22, positions.getDriverBehind(22, false));
        // The rows under the positions object follow the places and are named DRIVER_ plus the id.
        Assert.Equal(new[] { "DRIVER_11", "DRIVER_12", "DRIVER_21", "DRIVER_22" }, Enumerable.Range(0, 4).Select(i => positions.transform.GetChild(i).name));

        view.viewer.retireDriverTimePanel(21);
        // The neighbour queries skip a retired driver: with 21 retired, 12 and 22 become
        // neighbours.
        Assert.Equal(22, positions.getDriverBehind(12, false));
        Assert.Equal(12, positions.getDriverAhead(22, false));
        view.viewer.retireDriverTimePanel(22);
        Assert.Equal(12, positions.getLast(false));
        // getLast(true) still counts retired drivers, so it returns 22 while getLast(false)
        // returns 12.
        Assert.Equal(22, positions.getLast(true));
        Assert.True(positions.isLast(12, false));

        // Placing only two drivers reorders just them, so the first two rows now read 12 and 11.
        place(12, 11);
        Assert.Equal(12, positions.getLeader());
        Assert.Equal(new[] { "DRIVER_12", "DRIVER_11" }, Enumerable.Range(0, 2).Select(i => positions.transform.GetChild(i).name));
    }

    [Fact]
    public void LapGapAndLeadTimesAndTheirTexts()
    {
        Laptimes laptimes = view.ui.laptimes;
        // Times are cumulative per driver and lap: 8 ends lap 1 0.5 s behind 7, and 9 ends level
        // with 8, so 9's gap is 0 while its lead is 0.5.
        view.viewer.addDriverTime(7, 1, 0, 90.5);
        view.viewer.addDriverTime(8, 1, 0, 91.0);
        view.viewer.addDriverTime(9, 1, 0, 91.0);
        view.viewer.addDriverTime(7, 2, 0, 182.0);
        Assert.Equal(0.5, laptimes.getGap(8), 6);
        Assert.Equal(0, laptimes.getGap(9), 6);
        Assert.Equal(0.5, laptimes.getLead(9), 6);
        Assert.Equal(90.5, laptimes.getLapTime(7, 1), 6);
        // Lap 2's time is the difference of cumulative times, 182.0 - 90.5 = 91.5; a lap with no
        // time gives 0.
        Assert.Equal(91.5, laptimes.getLapTime(7, 2), 6);
        Assert.Equal(0, laptimes.getLapTime(8, 2), 6);

        field(3);
        place(11, 12, 21, 22);
        TimesPanel board = view.ui.laptime_board;
        TimeRow second = board.rows[12];
        // Board times are milliseconds: 84756 shows as 1:24.75, cut to hundredths, and the
        // last-lap gap is 84756 - 83456 = 1300, shown as +01.30.
        view.viewer.setTime(12, 83456);
        view.viewer.setTime(12, 84756);
        Assert.Equal("1:24.75", board.getTimeStr(12));
        Assert.Equal("+01.30", second.lastLapGapLabel.text);
        // The gap is taken against the previous time of 84756, so 84256 shows as -00.50.
        view.viewer.setTime(12, 84256);
        Assert.Equal("-00.50", second.lastLapGapLabel.text);

        view.viewer.setGapTime(12, 4567);
        view.viewer.setGapTime(11, 4567);
        // 4567 ms shows as 4.5, cut to tenths, while leader 11's gap shows as ---.
        Assert.Equal("4.5", second.gapLabel[0].text);
        Assert.Equal("---", board.rows[11].gapLabel[0].text);
        view.viewer.setLeadTime(21, 12345, 0);
        // 12345 ms shows as 12.3.
        Assert.Equal("12.3", board.rows[21].leadLabel.text);
    }

    [Fact]
    public void TheLapCounterStopsAtTheLastLapAndDrsOpensFromLapThreeOnADryTrack()
    {
        Text laps = view.ui.lap_counter.GetComponent<Text>();
        Text drs = view.ui.header.GetComponent<HeaderButtonController>().drsActive;
        Color open = new Color32(88, 140, 67, 255), closed = new Color32(210, 0, 0, 255);
        view.viewer.setTotalLaps(10);
        Assert.Equal("LAP 0/10", laps.text);

        // DRS stays closed on lap 2 and opens on lap 3.
        view.viewer.setLapNumber(2);
        Assert.Equal(closed, drs.color);
        view.viewer.setLapNumber(3);
        Assert.Equal("LAP 3/10", laps.text);
        Assert.Equal(open, drs.color);

        view.viewer.setTrackWetness(0.42f);
        Assert.Equal("2.1mm", view.ui.water_value.GetComponent<Text>().text);
        // Lap 12 is past the total and shows as 10/10.
        view.viewer.setLapNumber(12);
        Assert.Equal("LAP 10/10", laps.text);
        // DRS reopens at wetness 0.2 with the lap unchanged, so it is the wetness of 0.42 that
        // keeps it closed here.
        Assert.Equal(closed, drs.color);
        view.viewer.setTrackWetness(0.2f);
        Assert.Equal(open, drs.color);
    }

    [Fact]
    public void WeatherMessagesSetTheCurrentAndForecastWeather()
    {
        // A light-rain summary turns on the light-rain effect and sets the header temperature.
        view.viewer.setCurrentWeatherSummary(21f, 90f, 12f, "cloudy", 1, 0.4f, WeatherType.LightRain);
        Assert.Equal(21f, view.viewer.weather.getCurrentWeatherSummary().temperatureC);
        Assert.True(view.viewer.LightRainFX.activeSelf);
        Assert.Equal("21 °C", view.ui.temp.GetComponent<Text>().text);

        view.viewer.setCurrentWeatherSummary(23f, 90f, 12f, "sun", 0, 0f, WeatherType.Clear);
        Assert.False(view.viewer.LightRainFX.activeSelf);
        // Clear weather turns off both the rain effect and the camera's colour wash.
        Assert.False(view.viewer.mainCamera.GetComponent<ColorWashEffect>().enabled);

        view.viewer.setForecastWeatherSummary(19f, 80f, 15f, "rain", 2, 0.7f);
        // The forecast's temperature and icon replace the header texts.
        Assert.Equal("19 °C", view.ui.temp.GetComponent<Text>().text);
        Assert.Equal("rain", view.ui.icon.GetComponent<Text>().text);

        view.viewer.weather.setForecastMinutes(8);
        // Forecast minutes are clamped to 0 through 5: 8 gives 5 and -2 gives 0.
        Assert.Equal(5, view.viewer.weather.getForecastMinutes());
        view.viewer.weather.setForecastMinutes(-2);
        Assert.Equal(0, view.viewer.weather.getForecastMinutes());
        // A forecast for now is certain, so it is kept.
        view.viewer.setForecastWeatherSummary(17f, 80f, 15f, "rain", 2, 0.7f);
        Assert.Equal(17f, view.viewer.weather.getForecastWeatherSummary().temperatureC);
    }

    [Fact]
    public void TheRaceFinishNamesThePlacesAndTheObjective()
    {
        field(22);
        // The two drivers shown are 11 and 12, team 1's cars, and their places form the title.
        view.ui.driver1.id = 11;
        view.ui.driver1.setCar(11);
        view.ui.driver2.id = 12;
        view.ui.driver2.setCar(12);
        Text title = view.ui.race_finished_text.GetComponent<Text>();
        Text statement = view.ui.objective_text.GetComponent<Text>();
        Text icon = view.ui.objective_icon.GetComponent<Text>();

        place(11, 12, 21, 22);
        view.viewer.showRaceFinish();
        // Places 1 and 2, within the target of 22, give a title naming both places.
        Assert.Equal("1st and 2nd!", title.text);
        Assert.Equal("Finish 22nd or better", statement.text);
        Assert.Equal("\uF373", icon.text);

        place(21, 12, 11, 22);
        view.viewer.showRaceFinish();
        // The places are named in ascending order: 12 is second and 11 is third.
        Assert.Equal("2nd and 3rd!", title.text);

        place(21, 22, 11, 12);
        objective(5);
        view.viewer.showRaceFinish();
        // Places 3 and 4 give the plain title and meet the target of 5, so the icon matches the
        // runs above.
        Assert.Equal("Congratulations!", title.text);
        Assert.Equal("Finish 5th or better", statement.text);
        Assert.Equal("\uF373", icon.text);

        place(11, 21, 22, 12);
        objective(0);
        track.getCar(12).retire();
        view.viewer.showRaceFinish();
        // Car 11 wins but car 12 is retired, so with the objective of finishing the race the icon
        // differs from the runs above.
        Assert.Equal("Victory!", title.text);
        Assert.Equal("Finish the race", statement.text);
        Assert.Equal("\uF12A", icon.text);
    }

    // What a tap on a car sets (CarInterface.showInformation).
    void watch(int driverId)
    {
        // The private field is written through reflection.
        typeof(ViewerManager).GetField("spectatorDriverID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(view.viewer, driverId);
    }

    static LapContentContainer slot(GameObject parent, string name)
    {
        GameObject go = RaceView.at(parent, name);
        go.AddComponent<Image>();
        // RaceView.prefab fills the container's empty text and object fields.
        return RaceView.prefab<LapContentContainer>(go);
    }

    [Fact]
    public void TheMiniLapDisplaysShowTheCarsAroundTheFollowedOne()
    {
        objective(0);
        track.addTeam(new Team(2, 0x2244CC, 0, 21, 22, 2, 2, true, true, "Blue Comet", 3, 100));
        foreach (int id in new[] { 11, 21, 12 })
        {
            track.addCar(id, id).setTeamId(id / 10);
        }
        view.viewer.addDriverTimePanel(11, "Driver 11", "Team", 1, 11, new Color32(200, 30, 30, 255));
        view.viewer.addDriverTimePanel(21, "Driver 21", "Team", 2, 21, new Color32(200, 30, 30, 255));
        view.ui.driver1.id = 11;
        GameObject panel = new GameObject("MINI_LAPS");
        DriverPanelLapTimeDisplay driver = panel.AddComponent<DriverPanelLapTimeDisplay>();
        LapContentContainer[] own = { slot(panel, "OWN_1"), slot(panel, "OWN_2"), slot(panel, "OWN_3") };
        // Each display gets three slots, and their content is read back from the
        // LapContentContainer texts.
        driver.lapContainer_firstSlot = own[0].gameObject;
        driver.lapContainer_secondSlot = own[1].gameObject;
        driver.lapContainer_thirdSlot = own[2].gameObject;
        Spectator_LapTimeDisplay spectator = panel.AddComponent<Spectator_LapTimeDisplay>();
        LapContentContainer[] watched = { slot(panel, "WATCHED_1"), slot(panel, "WATCHED_2"), slot(panel, "WATCHED_3") };
        spectator.lapContainer_firstSlot = watched[0].gameObject;
        spectator.lapContainer_secondSlot = watched[1].gameObject;
        spectator.lapContainer_thirdSlot = watched[2].gameObject;

        // Two cars, the own driver leading: the third slots stay empty.
        place(11, 21);
        PlayerLoop.Frame();
        PlayerLoop.Frame();
        Assert.Equal("--", own[2].pos.text);
        Assert.Equal("--", watched[2].pos.text);

        // The followed car last in second: the leader above it, once.
        place(21, 11);
        PlayerLoop.Frame();
        // Following driver 11 points the spectator display at the same car as the own display, so
        // both slot sets are checked alike.
        watch(11);
        PlayerLoop.Frame();
        foreach (LapContentContainer[] slots in new[] { own, watched })
        {
            Assert.Equal("Driver 21", slots[0].driverName.text);
            Assert.Equal("Driver 11", slots[1].driverName.text);
            Assert.Equal("--", slots[2].pos.text);
        }

        // A third car fills the emptied slot.
        view.viewer.addDriverTimePanel(12, "Driver 12", "Team", 3, 12, new Color32(200, 30, 30, 255));
        place(21, 11, 12);
        PlayerLoop.Frame();
        // Following 12 puts the third car in the watched slots, and its gap text is filled rather
        // than --.
        watch(12);
        PlayerLoop.Frame();
        foreach (LapContentContainer[] slots in new[] { own, watched })
        {
            Assert.Equal("Driver 12", slots[2].driverName.text);
            Assert.NotEqual("--", slots[2].gap.text);
        }
    }

    [Fact]
    public void ADriverAddedAgainKeepsHisRowAndItsName()
    {
        field(0);
        place(11, 12, 21, 22);
        // Adding driver 12 again reuses the row it already has.
        view.viewer.addDriverTimePanel(12, "Driver 12", "Team", 2, 12, new Color32(200, 30, 30, 255));

        Transform row = view.ui.laptime_board.transform.Find("DRIVER_12");
        Assert.NotNull(row);
        Assert.Equal("Driver 12", row.GetComponent<TimeRow>().getName());
        // Four rows remain, one for each driver that field added.
        Assert.Equal(4, view.ui.laptime_board.transform.childCount);
    }

    [Fact]
    public void ACarShowsItsDriversInitialsAndItsTeamsPicture()
    {
        field(0);
        GameObject carObject = new GameObject("DRIVERCAR");
        // CarInterface is added to an inactive object and wakes only at SetActive(true), after all
        // of its child paths exist.
        carObject.SetActive(false);
        foreach (string path in new[] { "INFORMATION", "LIVERY/LIVERY_IMAGE", "DRS", "KERS/KERS_AMOUNT", "LIVERY/WEATHER_ACTIVE", "LIVERY/KERS_ACTIVE", "PROFILE_IMAGE", "HALO", "PODIUM_HALO" })
        {
            RaceView.at(carObject, path);
        }
        RaceView.at(carObject, "CAR_DISK/CAR_NUMBER").AddComponent<Text>();
        CarInterface car = carObject.AddComponent<CarInterface>();
        carObject.SetActive(true);
        car.car_class = track.getCar(11);
        foreach (string name in new[] { "Ayrton", "Ayrton  Senna" })
        {
            // The second name has two spaces between its words; both calls run, and the last one
            // gives AS.
            car.car_class.getDriver().setName(name);
            car.displayCarDriverInitials();
        }
        Assert.Equal("AS", carObject.transform.Find("CAR_DISK/CAR_NUMBER").GetComponent<Text>().text);

        // The team's picture, loaded at another size, is scaled and not wiped.
        Team team = track.getTeam(1);
        team.profileImage = new Texture2D(2, 2, TextureFormat.ARGB32, true, false);
        team.profileImage.SetPixels32(Enumerable.Repeat(new Color32(200, 0, 0, 255), 4).ToArray());
        // Index 300 exists only because the 2 by 2 picture was scaled up, and the red value of 200
        // shows its pixels carried over.
        Assert.Equal(200, team.getProfileImage().GetPixels32()[300].r);
        Assert.Equal(200, team.profileImage2.GetPixels32()[300].r);
    }
}

/// <summary>
/// Rules that answer the race server, on a viewer joined to the stand-in race as user 1001, whose
/// team runs cars 11 and 12.
/// </summary>
public class LiveRaceRulesTests : Scene
{
    [Fact]
    public void FuelStaysWithinItsBoundsAndTheNextStintGivesTheLapEstimate()
    {
        Server.RaceServer server = startRace();
        RaceView view = RaceView.joinedTo(server, 1001);
        // Waits until the viewer assigns car 11 to the first strategy panel.
        Assert.True(PlayerLoop.RunUntil(() => view.ui.strat1.carId == 11));
        Car car = view.viewer.track_object.m_track.getCar(11);
        car.setStint(1, 2, 40);
        car.setStint(2, 3, 50);
        car.getStrategy().setCurrentStintNum(1);
        car.fuelPerLap = -2.5f;

        StrategyRelay relay = new GameObject("STINT_2").AddComponent<StrategyRelay>();
        relay.stint_id = 2;
        CarPanel panel = view.ui.car_information;
        panel.changeCarClass(car);
        panel.relay = relay;
        // 20 and 24 equal 50 / 2.5 and 60 / 2.5, dividing by the size of the negative per-lap
        // rate; with a rate of 0 the estimate is 200.
        Assert.Equal(20, panel.estimateLapsLeft(), 3);
        relay.fuelAmount = 60;
        Assert.Equal(24, panel.estimateLapsLeft(), 3);
        car.fuelPerLap = 0;
        Assert.Equal(200, panel.estimateLapsLeft(), 3);

        view.ui.strat1.fuelAmount[2] = 125;
        relay.sendFuelAmount();
        // 125 is sent as 120 and -3 as 0, keeping the fuel sent within 0 to 120.
        Assert.Equal(120, relay.fuelAmount);
        view.ui.strat1.fuelAmount[2] = -3;
        relay.sendFuelAmount();
        Assert.True(PlayerLoop.RunUntil(() => sent(server, message.STINT_INFO).Count == 2));
        // The fuel is the fourth int of each STINT_INFO message, after three that are read and
        // discarded.
        Assert.Equal(new[] { 120, 0 }, sent(server, message.STINT_INFO).Select(m => { m.getInt(); m.getInt(); m.getInt(); return m.getInt(); }));
    }

    [Fact]
    public void FollowingAnotherTeamsCarFillsTheInfoBoxFromItsStrategy()
    {
        Server.RaceServer server = startRace();
        RaceView view = RaceView.joinedTo(server, 1003);
        // User 1003 follows a car of another team, and the test waits for the splash to go before
        // reading the log.
        Assert.True(PlayerLoop.RunUntil(() => !view.splash.activeSelf));
        System.IO.StringWriter log = captureLog();

        view.viewer.changeInfoBox(view.viewer.track_object.m_track.getCar(21), null);
        CarPanel panel = view.ui.car_information;
        Assert.True(PlayerLoop.RunUntil(() => panel.fuelAmount.text != ""));
        PlayerLoop.Frame();
        // The fuel text is the car's fuel wrapped in a colour tag, and the pit-stop count starts
        // at 0.0.
        Assert.StartsWith("<color=\"#5f9949\">50</color>", panel.fuelAmount.text);
        Assert.Contains("<color=#477337FF>0.0", panel.pitStopIn.text);
        // Before any fuel is used the rate is not negative, and the count is not either.
        Car car = view.viewer.track_object.m_track.getCar(21);
        car.fuelPerLap = 2f;
        car.setFuelLitres(30);
        PlayerLoop.Frame();
        Assert.Contains("<color=#477337FF>100.0", panel.pitStopIn.text);
        // The own cars' stint cards are engine content, so only the info box is held to a clean log.
        Assert.DoesNotContain("CarPanel", log.ToString());
    }

    [Fact]
    public void TwoCarsLeftInOnePlaceAskForARefresh()
    {
        Server.RaceServer server = startRace();
        RaceView view = RaceView.joinedTo(server, 1001);
        TimesPanel board = view.ui.laptime_board;
        // Car 32 at place 6 shows that the race's timing data has arrived before the two extra
        // rows are added.
        Assert.True(PlayerLoop.RunUntil(() => board.getPosition(32) == 6));
        view.viewer.addDriverTimePanel(91, "Driver 91", "Guest", 7, 91, new Color32(90, 90, 90, 255));
        view.viewer.addDriverTimePanel(92, "Driver 92", "Guest", 8, 92, new Color32(90, 90, 90, 255));

        board.setPosition(91, 7);
        // Both rows are put at place 7, which leaves place 8 empty.
        board.setPosition(92, 7);
        System.DateTime until = System.DateTime.UtcNow.AddSeconds(2.2);
        // Waits a little over two seconds of wall-clock time, with up to 100000 loop steps, before
        // expecting exactly one refresh request.
        PlayerLoop.RunUntil(() => System.DateTime.UtcNow > until, 100000);

        Assert.True(PlayerLoop.RunUntil(() => sent(server, message.REQUEST_REFRESH).Count == 1));
    }
}
