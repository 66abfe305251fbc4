/*
 * Each test builds its objects directly, with no server: tracks come from Server.TrackMaker,
 * benchmarks from the shared helper, and the positions board from bare GameObjects named DRIVER_
 * plus each id under one parent.
 */
using Network;
using UnityEngine;
using Xunit;

/// <summary>
/// A car's own motion, the benchmarks that replay it and the race order that places it.
/// </summary>
public class CarBenchmarkTests : Scene
{
    /// <summary>
    /// Builds benchmark 7 with frames at times 0, 1 and 2 s holding progress 0.1, 0.2 and 0.3; the
    /// repeats flag is the only difference between the two benchmarks the tests use.
    /// </summary>
    static Benchmark benchmark(bool repeats)
    {
        // 0.1 to 0.3 of a 1 km lap at 100 m/s.
        Benchmark bench = new Benchmark(7, 1f);
        bench.setStartRaceProgress(0.1);
        bench.setEndRaceProgress(0.3);
        bench.setRepeats(repeats);
        bench.addFrame(new CarStateFrame(0, 0.1, 100, 0, false, false));
        bench.addFrame(new CarStateFrame(1, 0.2, 100, 0, false, false));
        bench.addFrame(new CarStateFrame(2, 0.3, 100, 0, false, false));
        return bench;
    }

    [Fact]
    public void ACatchUpPhaseEndsAndACarOnItsOwnKeepsItsAppearance()
    {
        Track track = Server.TrackMaker.make(3);
        Car car = track.addCar(11, 1);
        car.setSpeed(90);
        car.phase(50);
        // A hundred steps of 0.05 cover 5 seconds, after which the speed set to 90 only has to lie
        // between 0 and 100.
        for (int i = 0; i < 100; i++) car.step(0.05, false);
        Assert.InRange(car.getSpeed(), 0, 100);

        // These setters are called but not checked, so the test passes as long as none of them
        // throws on a car running on its own.
        car.setHighlighted(true);
        car.setPosition(2);
        car.setKersActive(true, 1);
    }

    [Fact]
    public void AReplayedCarMovesAlongItsBenchmark()
    {
        Track track = Server.TrackMaker.make(3);
        track.addTeam(new Team(1, 0xFF0000, 0, 11, 12, 1, 30, true, true, "Red", 3, 100));
        Car car = track.addCar(11, 1);
        car.setTeamId(1);
        car.setGridPosition(1);
        // The replay starts at progress 1.5, and ten steps of 0.1 s must carry the car beyond it.
        car.setRaceProgress(1.5);
        car.setReplayMode(true);
        for (int i = 0; i < 10; i++) car.step(0.1, false);
        Assert.True(car.getRaceProgress() > 1.5);
    }

    [Fact]
    public void ABenchmarkKeepsItsFramesAndTimesAndLooksNoFurtherThanItsEnds()
    {
        Benchmark bench = benchmark(false);
        bench.setTotalTime(2.5f);
        Benchmark loaded = new Benchmark();
        // The benchmark goes through its byte form: saveData's bytes are read by loadData into a
        // fresh benchmark, and the total time set just before must survive.
        loaded.loadData(new MessageStruct(bench.saveData().getBytes()));
        Assert.Equal(2.5f, loaded.getTotalTime());

        // Unlinked, with no start or end flag, a progress past either end is not handed round.
        Benchmark lap = benchmark(true);
        foreach (Benchmark b in new[] { bench, lap })
        {
            // 0.05 lies before the first frame at 0.1 and 0.35 after the last at 0.3; both must
            // still give a time between 0 and the total.
            Assert.InRange(b.getTimeAtRaceProgress(0.05), 0f, b.getTotalTime());
            Assert.InRange(b.getTimeAtRaceProgress(0.35), 0f, b.getTotalTime());
        }

        // A step a lap later that lands on a stored frame leaves that frame in its lap.
        CarStateFrame step = lap.getRaceProgressStep(1.2, 0);
        // 1.2 is the stored 0.2 one lap on; the returned step carries 1.2 while the frame at time
        // 1 still reads 0.2, both compared to six decimal places.
        Assert.Equal(1.2, step.raceProgress, 6);
        Assert.Equal(0.2, lap.getFrameAtTime(1).raceProgress, 6);
    }

    [Fact]
    public void ADriverWhoGainsAPlaceLeavesHisOldOneFree()
    {
        GameObject board = new GameObject("LAPTIME_CONTENT");
        Positions positions = board.AddComponent<Positions>();
        positions.time_panel = board.AddComponent<TimesPanel>();
        foreach (int id in new[] { 11, 12, 21 }) new GameObject("DRIVER_" + id).transform.SetParent(board.transform, false);
        positions.setPosition(11, 1);
        positions.setPosition(12, 2);
        positions.setPosition(21, 3);

        // Driver 21 moves from third to second, onto driver 12's place.
        positions.setPosition(21, 2);

        // Third now reads -1, the empty marker, and 21 is directly behind the leader; driver 31
        // was never placed and gets its own id back.
        Assert.Equal(-1, positions.getDriverAtPosition(3));
        Assert.Equal(21, positions.getDriverBehind(11, true));
        Assert.Equal(31, positions.getDriverBehind(31, true));
    }
}
