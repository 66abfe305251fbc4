using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * The tracks contain an array of frames for each lap of the
 * track. Each frame in the array is a Vector3 for the position
 * and includes the relative RPM and the speed and acceleration
 * of the Car in the frame.
 * 
 * Tracks can be created by the original trackmaster and then
 * saved ready for other trackmasters to use or they can be created
 * in game.
 * 
 * The idea behind this is to simulate where a Car will be based upon
 * its current racing line and its current progress.  When a Track is 
 * saved successfully a TrackProfile is added to a list of Tracks.  The
 * Track object representing the racingLine is the one actually stored.
 */
public class BenchmarkManager {

	private const int racingLineMain = 0;

	private const int racingLineExtra = 1;

	/// <summary>
	/// Minimum laps between a grid slot and the finish line chosen as the start chain's end, so the
	/// chain never has zero length.
	/// </summary>
	private const double racingStartUpStartEndDiff = 0.5;

	private static Dictionary<int, TrackBenchmark> trackBenchmarks = new Dictionary<int, TrackBenchmark>();

	private static Dictionary<int, Benchmark> benchmarks = new Dictionary<int, Benchmark>();

	/// <summary>
	/// Longest gap in simulated seconds between recorded frames when nothing else triggers a frame.
	/// </summary>
	private static float maxFrameTime = 1.0f;

	/// <summary>
	/// A change in acceleration larger than this, in m/s², forces a new frame so the linear-jerk
	/// interpolation stays close.
	/// </summary>
	private static float keepWithinAccel = 1.0f;

	private static double lastRecRaceTime = 0;

	private static float lastAccel = 0;

	private static bool lastBraking = false;

	private static float stepSize = 1.0f;

	private static int largestBenchmarkId = 0;

	//================ Recording and playing functions =======================

	private enum State {
		STOPPED = 0,
		RECORDING = 1,
		PLAYING = 2
	}

	private State state;

	public BenchmarkManager() {
	}

	/**
     * 
     * @param int trackId the identifier for the track
     * @param int gridPosition the position that the car started from (if outside this range then reroutes to pit benchmarks)
     * @param int pitPosition the position that the car started racing from
     * @param int racingLine the racing line for this request
     * @param double raceProgress the race progress for the requested benchmark
     * @param boolean whether this car is changing pitOutBenchmarks or not
     * @return Benchmark the Benchmark associated with the input parameters
     */
    public static Benchmark getBenchmarkFor(int trackId, int gridPosition, int pitPosition, int racingLine, double raceProgress, bool pitDone) {
        // Throws if the track has not been built; callers should go through getTrackBenchmark
        // first.
        TrackBenchmark trackBenchmark = trackBenchmarks[trackId];

        if (racingLine == racingLineExtra) {
            if (pitDone) {
                return trackBenchmark.getPitOutBenchmark(pitPosition);
            }
            return trackBenchmark.getPitInBenchmark(pitPosition);
        }

        Benchmark startBenchmark = trackBenchmark.getStartBenchmark(racingLine, gridPosition);
        Benchmark mainBenchmark = trackBenchmark.getMainBenchmark(racingLine);

        // Before the start chain's end the car is on its grid-specific run-up, after it on the
        // shared lap loop.
        if (raceProgress < startBenchmark.getEndRaceProgress()) {
            return startBenchmark;
        }

        return mainBenchmark;
    }

	/**
     * Generates a new Benchmark for a given racingLine and gridOrPitPosition
     * 
     * @param Track track the track this benchmark is computed from
     * @param Car car the car this benchmark computes based upon
     * @param int racingLineId the racing line for this benchmark
     * @param int gridOrPitPosition the gridPosition or pitPosition of the car
     * @param float startRaceProgress the starting race progress of the car used in the recording
     * @param float endRaceProgress the ending race progress of the car used in the recording
     * @param float initSpeed the initial speed of the car
     * @param boolean stopAtEnd whether this benchmark should stop at the end or not
     * @param float trackLengthKm the length of the track in kilometers
     * @param boolean repeats true if this is a closed loop and repeats track
     * 
     * @return Benchmark a newly generated benchmark based upon the given params
     */
    private static Benchmark makeBenchmark(Track track, Car car, int racingLineId, int gridOrPitPosition, double startRaceProgress, double endRaceProgress, float initSpeed, bool stopAtEnd, float trackLengthKm, bool repeats) {
        car.setRacingLine(racingLineId);

        if (racingLineId == racingLineExtra) {
            car.setPitPosition(gridOrPitPosition);
        } else {
            car.setGridPosition(gridOrPitPosition);
        }

        car.setRaceProgress(startRaceProgress);
        car.setSpeed(initSpeed);
        car.go();

        if (stopAtEnd) {
            car.stopAt(new Progress(endRaceProgress));
        }

        // Ids come from the running maximum, so every generated benchmark gets a fresh key in the
        // static table.
        Benchmark newBenchmark = new Benchmark(largestBenchmarkId + 1, trackLengthKm);
        newBenchmark.setStartRaceProgress(startRaceProgress);
        newBenchmark.setEndRaceProgress(endRaceProgress);
        newBenchmark.setRepeats(repeats);
        // Closed when start and end are the same point on the lap, e.g. 1.2 and 2.2.
        newBenchmark.setClosed(Progress.raceProgressToProgressValue(startRaceProgress) == Progress.raceProgressToProgressValue(endRaceProgress));

        double raceTimer = 0;

        lastBraking = car.mustBrakeNow();
        car.setBraking(lastBraking);
        lastAccel = car.getAccelDecel();
        CarStateFrame newFrame = new CarStateFrame(0, startRaceProgress, initSpeed, lastAccel, lastBraking, false);
        newBenchmark.addFrame(newFrame);

        double prevStepRaceProg = startRaceProgress;
        float prevStepSpeed = initSpeed;
        float prevStepAcc = lastAccel;
        bool prevStepBraking = lastBraking;
        bool prevStepStopped = false;

        lastRecRaceTime = 0;

        while (true) {
            car.step(stepSize, false);
            raceTimer += stepSize;

            float currAccel = car.getCurrentAcceleration();
            bool currBraking = car.isBraking();


            // Stopping is tested before recording, so the step that crosses the end is never
            // stored; the end is reached by extrapolation below.
            if (car.getRaceProgress() > endRaceProgress || car.isStopped()) {
                break;
            } else if (raceTimer >= lastRecRaceTime + maxFrameTime || Mathf.Abs(currAccel - lastAccel) > keepWithinAccel || currBraking != lastBraking) {

                // If at least one unrecorded step passed, the step before the change is stored
                // too, so the interpolation does not smear the change across the whole gap.
                if (raceTimer >= lastRecRaceTime + 2 * stepSize) {
                    CarStateFrame stepFrame = new CarStateFrame((float)raceTimer - stepSize, prevStepRaceProg, prevStepSpeed, prevStepAcc, prevStepBraking, prevStepStopped);
                    newBenchmark.addFrame(stepFrame);
                }

                CarStateFrame nowFrame = new CarStateFrame((float)raceTimer, car.getRaceProgress(), car.getCurrentSpeed(), car.getCurrentAcceleration(), car.isBraking(), car.isStopped());
                newBenchmark.addFrame(nowFrame);

                lastRecRaceTime = raceTimer;

                lastAccel = currAccel;
                lastBraking = currBraking;
            }

            prevStepRaceProg = car.getRaceProgress();
            prevStepSpeed = car.getCurrentSpeed();
            prevStepAcc = car.getCurrentAcceleration();
            prevStepBraking = car.isBraking();
            prevStepStopped = car.isStopped();
        }

        //get the time it would take to get to the end from the last frame
        CarStateFrame lastFrame = newBenchmark.getLastFrame();
        float lastFrameTime = lastFrame.time;
        float timeToEnd = newBenchmark.getTimeToReachRaceProgress(lastFrame, endRaceProgress);

        // totalTime is the last recorded time plus the solved time to reach the end.
        float totalTime = lastFrameTime + timeToEnd;

        //override the time to be the end of the track
        newBenchmark.setTotalTime(totalTime);

        //add the frame after the end of the horizon
        CarStateFrame veryLastFrame = newBenchmark.getVeryLastFrame();

        // addFrame would set totalTime to this frame's time, which matches the value set just
        // above.
        newBenchmark.addFrame(veryLastFrame);

        if (stopAtEnd) {
            // Must follow the final addFrame so the stop flag lands on the appended end frame.
            newBenchmark.stopEnd();
        }

        //add this benchmark to the array
        addBenchmark(newBenchmark);

        return newBenchmark;
    }

	/**
	 * Generates a new TrackBenchmark for a given track
	 * @param Track track
	 * @return TrackBenchmark the generated TrackBenchmark
	 */
	private static TrackBenchmark makeTrackBenchmark(int trackId) {
		// request track from TrackManager
		Track track = TrackManager.getTrack(trackId);

		// request grid and pit positions from track
		Dictionary<int, Progress> gridPositions = track.getGridPositions();
		Dictionary<int, Progress> pitPositions = track.getPitPositions();

		// One throwaway car simulates every run; makeBenchmark resets its line, position, progress
		// and speed each time.
		Car car = new Car(track, 999, 999);

		TrackBenchmark returnTB = new TrackBenchmark(trackId);

		IDictionaryEnumerator gpWalker = gridPositions.GetEnumerator();
		while (gpWalker.MoveNext()) {
			DictionaryEntry p = gpWalker.Entry;
			int gridPosition = (int)p.Key;
			Progress progress = (Progress)p.Value;

			// we're going to use the end as a progress here, because the start is at this point, and end is a bit further along track
			double startRaceProgress = progress.getValue();
			// Grid slots past half a lap are treated as behind the line, so the run-up starts at a
			// negative progress.
			if (startRaceProgress > 0.5) {
				startRaceProgress -= 1;
			}


			double endRaceProgress = track.getFinishLine().getValue();
			// Pushes the end a lap at a time until it is at least half a lap ahead of the start.
			while (endRaceProgress < startRaceProgress + racingStartUpStartEndDiff) {
				endRaceProgress += 1;
			}

			// make the benchmark
			Benchmark newBenchmark = makeBenchmark(track, car, racingLineMain, gridPosition, startRaceProgress, endRaceProgress, 0, false, track.getLengthKm(), false);
			// make it the starting chain
			newBenchmark.setStartFlag(true);

			returnTB.addStartBenchmark(racingLineMain, gridPosition, newBenchmark);
		}

		// make the main benchmark for one lap from the finish line
		double finishLine = track.getFinishLine().getValue();
		// The main lap runs from lap 1 to lap 2 at the finish line, after the start chains, which
		// end near lap 1.
		double startRaceProgress2 = finishLine + 1;
		double endRaceProgress2 = finishLine + 2;

		// Grid slot 1 must exist; its exit speed seeds the main lap so the loop starts at racing
		// speed.
		CarStateFrame carriedFrame = returnTB.getStartBenchmark(racingLineMain, 1).getLastFrame();

		Benchmark mainBenchmark = makeBenchmark(track, car, racingLineMain, 1, startRaceProgress2, endRaceProgress2, carriedFrame.speed, false, track.getLengthKm(), true);
		mainBenchmark.setSource(returnTB.getStartBenchmark(racingLineMain, 1));
		returnTB.addMainBenchmark(racingLineMain, mainBenchmark);

		gpWalker.Reset();
		// now link up all the start benchmarks
		while (gpWalker.MoveNext()) {
			DictionaryEntry p = gpWalker.Entry;
			int gridPosition = (int)p.Key;

			// make it the starting chain
			Benchmark newBenchmark = returnTB.getStartBenchmark(racingLineMain, gridPosition);
			newBenchmark.setDestination(mainBenchmark);
		}

		double pitStart = track.getRacingLine(racingLineExtra).getStartProgress().getValue();


		// Pit-in runs start at the main lap's speed where the pit lane leaves it.
		CarStateFrame frameAtPitStart = mainBenchmark.getFrameAtRaceProgress(pitStart);

		// make pit in benchmarks
		IDictionaryEnumerator ppWalker = pitPositions.GetEnumerator();
		while (ppWalker.MoveNext()) {
			DictionaryEntry p = ppWalker.Entry;
			int pitPosition = (int)p.Key;
			Progress pitProgress = (Progress)p.Value;

			// of the entry, we only want the end
			double pitToProgress = pitProgress.getValue();
			// A pit box before the pit entry on the lap is reached on the next lap.
			if (pitToProgress < pitStart) {
				pitToProgress++;
			}

			// Pit-in runs stop at the box, so time past their end holds the car stationary.
			Benchmark newBenchmark = makeBenchmark(track, car, racingLineExtra, pitPosition, pitStart, pitToProgress, frameAtPitStart.speed, true, track.getLengthKm(), true);
			newBenchmark.setSource(mainBenchmark);
			//has to be added here because it will lose reference within function
			returnTB.addPitInBenchmark(pitPosition, newBenchmark);
		}

		double finishPitRace = track.getRacingLine(racingLineExtra).getEndProgress().getValue();

		// reset the walker for the next while because we're going to work through it again
		ppWalker.Reset();
		while (ppWalker.MoveNext()) {
			DictionaryEntry p = ppWalker.Entry;
			int pitPosition = (int)p.Key;
			Progress pitProgress = (Progress)p.Value;

			// of the entry, we only want the end
			double pitFromProgress = pitProgress.getValue();
			// The pit exit is moved a lap forward when it lies before the box, so the run goes
			// forward.
			double pitToProgress = finishPitRace < pitFromProgress ? finishPitRace + 1 : finishPitRace;

			// Pit-out runs start from rest at the box.
			Benchmark newBenchmark = makeBenchmark(track, car, racingLineExtra, pitPosition, pitFromProgress, pitToProgress, 0, false, track.getLengthKm(), true);
			newBenchmark.setSource(returnTB.getPitInBenchmark(pitPosition));
			newBenchmark.setDestination(mainBenchmark);
			returnTB.addPitOutBenchmark(pitPosition, newBenchmark);
		}

		// now link up all the pit out benchmarks to the pit in benchmarks
		ppWalker.Reset();
		while (ppWalker.MoveNext()) {
			DictionaryEntry p = ppWalker.Entry;
			int pitPosition = (int)p.Key;

			Benchmark pitInBenchmark = returnTB.getPitInBenchmark(pitPosition);
			Benchmark pitOutBenchmark = returnTB.getPitOutBenchmark(pitPosition);

			pitInBenchmark.setDestination(pitOutBenchmark);
		}

		addTrackBenchmark(returnTB);

		return returnTB;
	}



	/**
     * Adds the supplied track profile to the list of available tracks
     * 
     * @param Benchmark newBenchmark the new Benchmark to add
     */
    public static void addBenchmark(Benchmark newBenchmark) {
        //max ID so far
        int newId = newBenchmark.getId();
        // Dictionary.Add throws on a duplicate id.
        benchmarks.Add(newId, newBenchmark);
		// we want to know the largest id so that we don't have id clashes if the user wants to add a new track
		if (newId > largestBenchmarkId) {
			largestBenchmarkId = newId;
		}
	}

	/**
     * Adds the supplied track profile to the list of available tracks
	 * 
	 * @param TrackBenchmark newTrackBenchmark the new TrackBenchmark to add
	 */
	public static void addTrackBenchmark(TrackBenchmark newTrackBenchmark) {
		//max ID so far
		int newId = newTrackBenchmark.getTrackId();
		trackBenchmarks.Add(newId, newTrackBenchmark);
	}

	/**
     * Return the TrackBenchmark for the given id and generates a new TrackBenchmark
     * if it doesn't already exist based on the new TrackProfile of the requested
     * trackId.
     * 
     * @param  int trackId the id of the required TrackBenchmark
	 * @param boolean deleteOld whether or not to delete the old track benchmark and update it.
     * @return TrackBenchmarkw the TrackBenchmark with the provided identifier
	 */
	public static TrackBenchmark getTrackBenchmark(int trackId, bool deleteOld = false) {
		if (trackBenchmarks.ContainsKey(trackId)) {
			if (deleteOld) {
				// Removing first lets makeTrackBenchmark's Add succeed; old Benchmarks stay in the
				// benchmarks table.
				trackBenchmarks.Remove(trackId);
			} else {
				return trackBenchmarks[trackId];
			}
		}
		return BenchmarkManager.makeTrackBenchmark(trackId);
	}

	/**
     * @param int benchmarkId the identifier for the specified Benchmark
     * @return Benchmark the Benchmark for the given id
	 */
	public Benchmark getBenchmark(int id) {
		return benchmarks[id];
	}
}
