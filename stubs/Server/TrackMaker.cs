// Stand-in content for the game's servers, not their data: one small track built with the
// project's own classes and written with Track.saveData in the layout of
// TrackManager.writeTrackToFile (an int32 length, then the track).
using Network;

namespace Server
{
    public static class TrackMaker
    {
        public const float lapSeconds = 20f;
        public const int grids = 6, pits = 3;

        // A 1 km square lap (250 m sides, from (0,0) along x first), with a pit lane across the
        // corner before the line, grid slots just behind the line and constant-speed benchmarks.
        public static Track make(int trackId)
        {
            Track track = new Track(trackId);
            track.lengthKm = 1f;
            track.totalLaps = 10;
            track.trackCoords.setLocation(1024, 1024);

            RacingLine main = new RacingLine();
            foreach (float[] c in new[] { new float[] { 0, 0 }, new float[] { 250, 0 }, new float[] { 250, 250 }, new float[] { 0, 250 } })
            {
                main.addKnot(new Knot(c[0], c[1], c[0], c[1], c[0], c[1]));
            }
            main.setClosed(true);
            main.discretise(400);
            main.setHull(0, 250, 0, 250);
            track.addRacingChannel(0, main);

            RacingLine pitLane = new RacingLine(new Progress(0.9), new Progress(0.1));
            pitLane.addKnot(new Knot(0, 100, 0, 100, 0, 60));
            pitLane.addKnot(new Knot(20, 40, 20, 20, 40, 20));
            pitLane.addKnot(new Knot(60, 0, 100, 0, 100, 0));
            pitLane.setClosed(false);
            pitLane.discretise(100);
            pitLane.setHull(0, 100, 0, 100);
            track.addRacingChannel(1, pitLane);

            track.setStartLine(new Progress(0.0));
            track.setPitSpeedLimitStart(new Progress(0.92));
            track.setPitSpeedLimitEnd(new Progress(0.08));
            track.setDrsStart(new Progress(0.1));
            track.setDrsEnd(new Progress(0.3));

            TrackBenchmark benchmarks = track.getTrackBenchmark();
            Benchmark lap = run(1, 1.0, 2.0, false);
            lap.setClosed(true);
            lap.setRepeats(true);
            benchmarks.addMainBenchmark(0, lap);
            for (int g = 1; g <= grids; g++)
            {
                double grid = 1 - 0.01 * g;
                track.addGridPosition(g, new Progress(grid));
                Benchmark start = run(100 + g, grid - 1, 1.0, false);
                start.setStartFlag(true);
                start.setDestination(lap);
                benchmarks.addStartBenchmark(0, g, start);
            }
            for (int p = 1; p <= pits; p++)
            {
                double box = 0.95 + 0.02 * p;
                track.addPitPosition(p, new Progress(box));
                Benchmark pitIn = run(200 + p, -0.1, box - 1, true);
                pitIn.setDestination(lap);
                benchmarks.addPitInBenchmark(p, pitIn);
                Benchmark pitOut = run(300 + p, box - 1, 0.1, false);
                pitOut.setDestination(lap);
                benchmarks.addPitOutBenchmark(p, pitOut);
            }
            benchmarks.setSourceDestinationPointers();
            return track;
        }

        // A run at the lap's steady speed from one race progress to another.
        static Benchmark run(int id, double from, double to, bool stops)
        {
            Benchmark b = new Benchmark(id, 1f);
            float speed = 1000f / lapSeconds;
            b.setStartRaceProgress(from);
            b.setEndRaceProgress(to);
            b.setRepeats(false);
            b.addFrame(new CarStateFrame(0, from, speed, 0, false, false));
            b.addFrame(new CarStateFrame((float)((to - from) * lapSeconds), to, stops ? 0 : speed, 0, false, stops));
            if (stops)
            {
                b.stopEnd();
            }
            return b;
        }

        public static byte[] file(Track track)
        {
            MessageStruct data = track.saveData();
            MessageStruct file = new MessageStruct();
            file.writeInt(data.getLength());
            file.writeBytes(data);
            return file.getBytes();
        }
    }
}
