using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * A Track which provides a series of Frames along it.
 */
public class Benchmark {
	/// <summary>
	/// Unique key in BenchmarkManager's table and the value written as sourceId/destinationId when
	/// another benchmark links here.
	/// </summary>
	private int id;
	private float trackLengthKm;

	/// <summary>
	/// Seconds from the first frame to the end of the track; addFrame overwrites it with the last
	/// frame's time, so setTotalTime must be called after the last addFrame that should not move
	/// it.
	/// </summary>
	private float totalTime = 0.0f;

	/// <summary>
	/// Defaults to this, so a benchmark with no links delegates out-of-range queries back to
	/// itself.
	/// </summary>
	private Benchmark source;
	private Benchmark destination;
	/// <summary>
	/// Ids are kept beside the references so saveData can write links as plain ints; loadData
	/// restores only the ids, not the references.
	/// </summary>
	private int sourceId = 0;
	private int destinationId = 0;

	/// <summary>
	/// Unwrapped race progress in laps, e.g. -0.1 or 2.0, where the integer part counts laps and
	/// the fraction is the position on the lap.
	/// </summary>
	private double startRaceProgress = 0.0;
	private double endRaceProgress = 0.0;
	private bool stoppedEnd = false;
	/// <summary>
	/// True when nothing precedes this benchmark, so queries before its start clamp to the start
	/// instead of delegating to source.
	/// </summary>
	private bool noSource = false;
	private bool noDestination = false;

	/// <summary>
	/// Kept sorted by time ascending by addFrame; every lookup below scans it in order and stops at
	/// the first later frame.
	/// </summary>
	private List<CarStateFrame> frames = new List<CarStateFrame>();

	private Progress startProgress = new Progress(0);
	private Progress endProgress = new Progress(0);

	private bool closed = true;
	private bool repeats = true;

	/// <summary>
	/// Self-linked with id 0 and zero length; progress-to-metres conversions yield 0 until loadData
	/// fills the fields.
	/// </summary>
	public Benchmark() {
		source = this;
		destination = this;
		id = 0;
		sourceId = 0;
		destinationId = 0;
		trackLengthKm = 0;
	}

	public Benchmark(int id, float trackLengthKm) {
		source = this;
		destination = this;
		this.id = id;
		sourceId = id;
		destinationId = id;
		this.trackLengthKm = trackLengthKm;
	}

	//================ Getters and setters =====================

	/**
	 * @return returns the identifier for this track
	 */
	public int getId() {
		return id;
	}

	/**
	 * Marks the final frame of this benchmark as stopped.
	 * This should be used when the benchmark should stop indefintely at the end of the track.
	 */
	public void stopEnd() {
		// Throws if no frames have been added yet.
		frames.Last().stopped = true;
		stoppedEnd = true;
	}

	public void setStartFlag(bool isStart) {
		this.noSource = isStart;
	}

	public void setEndFlag(bool isEnd) {
		this.noDestination = isEnd;
	}

	/**
	 * @return true of the car stopped at the end of the benchmark
	 */
	public bool isEndStopped() {
		return stoppedEnd;
	}

	/**
	 * Designates this benchmark as being a closed loop which allows
	 * it to repeat. This should be used for the main line of a track.
	 */
	public void setClosed(bool closed) {
		this.closed = closed;
	}

	/**
	 * @return true if this is a closed loop
	 */
	public bool isClosed() {
		return closed;
	}

	/**
	 * Designates this benchmark as repeating or not.
	 * 
	 * If this is set to repeat then it will be treated as a closed loop
	 * which is useful for the main benchmark of a track.
	 * 
	 * Some benchmarks require not to repeat such as the starting and ending
	 * chains.
	 */
	public void setRepeats(bool repeats) {
		this.repeats = repeats;
	}

	/**
	 * @return true if this repeats
	 */
	public bool isRepeats() {
		return repeats;
	}

    /**
     * Sets the current race progress for this track.
     * 
     * @param double startRaceProgress the race progress at the start of the track
     */
    public void setStartRaceProgress(double startRaceProgress) {
		this.startRaceProgress = startRaceProgress;
		// The Progress copy is used for wrapped comparisons, the raw double for unwrapped ones;
		// both setters keep them in step.
		startProgress = new Progress(startRaceProgress);
	}

	/**
	 * Sets the race progress for this track.
	 * 
	 * @param double endRaceProgress the race progress at the end of the track
	 */
	public void setEndRaceProgress(double endRaceProgress) {
		this.endRaceProgress = endRaceProgress;
		endProgress = new Progress(endRaceProgress);
	}

	/**
	 * @return double the current race progress for this track
	 */
	public double getStartRaceProgress() {
        return startRaceProgress;
	}

	/**
	 * @return double the current race progress for this track
	 */
	public double getEndRaceProgress() {
		return endRaceProgress;
	}

	/**
	 * @return Progress a Progress representing the start of the track
	 */
	public Progress getStartProgress() {
		return startProgress;
	}

	/**
	 * @return Progress a Progress representing the end of the track
	 */
	public Progress getEndProgress() {
		return endProgress;
	}

	public void setSource(Benchmark source) {
		this.source = source;
		sourceId = source.getId();
	}

	public void setDestination(Benchmark destination) {
		this.destination = destination;
		destinationId = destination.getId();
	}

	public Benchmark getSource() {
		return source;
	}

	public Benchmark getDestination() {
		return destination;
	}

	public int getSourceId() {
		return sourceId;
	}

	public int getDestinationId() {
		return destinationId;
	}

	//====================== Track computation ============================

	/**
	 * Allows addition of additional CarStateFrames at runtime.
	 * The frames are ordered the latest added frame will be at the
	 * end of the array.
	 * 
	 * @param CarStateFrame newFrame the new frame to add
	 */
	public void addFrame(CarStateFrame newFrame) {
		// count forwards until a frame with a larger time is found
		int cnt  = 0;
		// Linear scan; a frame with the same time as existing ones goes after them, so insertion
		// order is kept among ties.
		foreach (CarStateFrame f in frames) {
			if (f.time > newFrame.time) {
				break;
			}
			cnt++;
		}
		frames.Insert(cnt, newFrame);
		// Any addFrame resets totalTime to the last frame's time, discarding an earlier
		// setTotalTime.
		totalTime = frames.Last().time;
	}

	/**
	 * @param float totalTime sets the total time for this benchmark
	 */
	public void setTotalTime(float totalTime) {
		this.totalTime = totalTime;
	}

	/**
	 * @return float the length of the track in seconds
	 */
	public float getTotalTime() {
		return totalTime;
	}

	/**
	 * @return the first frame of this benchmark
	 */
	public CarStateFrame getFirstFrame() {
		// A copy: the car adds the laps done to it.
		CarStateFrame first = frames.First();
		return new CarStateFrame(first.time, first.raceProgress, first.speed, first.acceleration, first.braking, first.stopped);
	}

	/**
	 * @return the last frame of this benchmark
	 */
	public CarStateFrame getLastFrame() {
		return frames.Last();
	}

	/**
	 * Allows attempts to get the frame after the very last frame before time wraps around
	 * 
	 * @return CarStateFrame the very last frame for this benchmark
	 */
	public CarStateFrame getVeryLastFrame() {
		CarStateFrame lastFrame = getLastFrame();
		// Extrapolates from the last frame over the gap up to totalTime with constant
		// acceleration.
		CarStateFrame veryLastFrame = getFrameAfterTime(lastFrame, totalTime - lastFrame.time);
		// frame after last is not accurate enough so we have to overwrite it
		veryLastFrame.raceProgress = endRaceProgress;
		return veryLastFrame;
	}

	/**
     * @param seconds the seconds through the track to find the frame
	 * 
	 * @return CarStateFrame the frame at the specified point in the track
	 */
	public CarStateFrame getFrameAtTime(float seconds) {
		// Empty benchmark yields a zero frame flagged stopped; a single frame is returned for any
		// time.
		if (frames.Count < 1) {
			return new CarStateFrame(0, 0, 0, 0, false, true);
		} else if (frames.Count < 2) {
			return frames.First();
		}

		// once loop is closed that value becomes the closest frame
		CarStateFrame closestBefore = frames.Last();
		CarStateFrame fromNext = frames.Last();
		CarStateFrame closestAfter = frames.First();

		bool closestLast = true;

		// store iteration results from closestBefore so that it doesn't have to be recalculated by the loop

		// all parameters for closestBefore
		float an = fromNext.acceleration;
		float un = fromNext.speed;
		double dn = (fromNext.raceProgress * trackLengthKm * 1000);
		float tn = fromNext.time;

		// all parameters for closestAfter
		float am = closestAfter.acceleration;
		float um = closestAfter.speed;
		double dm = (closestAfter.raceProgress * trackLengthKm * 1000);
		float tm = closestAfter.time;

		// Both branches share the same search; they differ only in that this one wraps progress
		// into 0..1 before converting to metres.
		if (repeats) {
			// manipulate seconds into the format of being within the lap of this benchmark
			float sanitisedTime = sanitiseTime(seconds);

			// Only reachable when sanitiseTime did not wrap, i.e. not closed or the clamp flags
			// are off.
			if (sanitisedTime < 0) {
				//assume it's before the start of this track and attribute it to the previous track
				CarStateFrame startFrame = source.getFrameAtRaceProgress(startRaceProgress);
				return source.getRaceProgressStep(startFrame.raceProgress, seconds);
			} else if (sanitisedTime > totalTime) {
				//assume it's after the end of this track and attribute it to the next track
				CarStateFrame endFrame = destination.getFrameAtRaceProgress(endRaceProgress);
				// Time beyond this benchmark is handed on as the overshoot past totalTime,
				// measured from where this benchmark ends.
				CarStateFrame castFrame = destination.getRaceProgressStep(endFrame.raceProgress, seconds - totalTime);

				return castFrame;
			}

			foreach (CarStateFrame f in frames) {
				if (f.time < sanitisedTime) {
					closestBefore = f;
				} else if (f.time > sanitisedTime) {
					//all other times after will be greater than this
					fromNext = closestBefore;
					closestAfter = f;
					closestLast = false;

					break;
				} else {
					//exact match
					closestLast = false;
					return f;
				}
			}

			//once loop is closed that value becomes the closest frame
			if (closestLast) {
				// No later frame exists, so the next sample is borrowed from the destination at
				// this benchmark's end.
				closestAfter = destination.getFrameAtRaceProgress(endRaceProgress);
			}

			//if the preceding frame is an abort due to crash then just return that
			if (fromNext.stopped) {
				return fromNext;
			}

			an = fromNext.acceleration;
			un = fromNext.speed;
			dn = Progress.raceProgressToProgressValue(fromNext.raceProgress) * trackLengthKm * 1000;
			tn = fromNext.time;

			am = closestAfter.acceleration;
			um = closestAfter.speed;
			dm = Progress.raceProgressToProgressValue(closestAfter.raceProgress) * trackLengthKm * 1000;
			tm = closestAfter.time;

			if (closestLast) {
				// The borrowed frame's time belongs to another benchmark's clock, so the interval
				// end is taken as this benchmark's totalTime.
				tm = totalTime;
			}

			float timeGap = Mathf.Abs(tm - tn);

			// work out how much it is changing per second
			float rate = (am - an) / (timeGap);

			// work out how far into the lap we are
			float losec = (sanitisedTime - tn);
			// Only happens when the preceding frame is the last one from the previous lap; adding
			// a lap time makes the offset positive again.
			if (losec < 0) {
				losec += this.getTotalTime();
			}

			// get the current acceleration
			float currentAccel = an + rate * losec;
			// get the current speed
			float currentSpeed = un + an * losec + 0.5f * rate * losec * losec;
			// get the current position
			double currentPosn = dn + un * losec + 0.5f * an * losec * losec + (1f / 6f) * rate * losec * losec * losec;

			CarStateFrame lastButInclude = new CarStateFrame((float)(tn + losec), currentPosn / (trackLengthKm * 1000), currentSpeed, currentAccel, fromNext.braking, false);

			return lastButInclude;
		} else {
			float sanitisedTime = sanitiseTime(seconds);

			if (sanitisedTime < 0) {
				//assume it's before the start of this track and attribute it to the previous track
				CarStateFrame startFrame = source.getFrameAtRaceProgress(startRaceProgress);
				return source.getRaceProgressStep(startFrame.raceProgress, seconds);
			} else if (sanitisedTime > totalTime) {
				//assume it's after the end of this track and attribute it to the next track
				CarStateFrame endFrame = destination.getFrameAtRaceProgress(endRaceProgress);
				CarStateFrame castFrame = destination.getRaceProgressStep(endFrame.raceProgress, seconds - totalTime);

				return castFrame;
			}

			foreach (CarStateFrame f in frames) {
				if (f.time < sanitisedTime) {
					closestBefore = f;
				} else if (f.time > sanitisedTime) {
					//all other times after will be greater than this
					fromNext = closestBefore;
					closestAfter = f;
					closestLast = false;

					break;
				} else {
					//exact match
					closestLast = false;
					return f;
				}
			}

			//once loop is closed that value becomes the closest frame
			if (closestLast) {
				closestAfter = destination.getFrameAtRaceProgress(endRaceProgress);
			}

			//if the preceding frame is an abort due to crash then just return that
			if (fromNext.stopped) {
				return fromNext;
			}

			an = fromNext.acceleration;
			un = fromNext.speed;
			dn = fromNext.raceProgress * trackLengthKm * 1000;
			tn = fromNext.time;

			am = closestAfter.acceleration;
			um = closestAfter.speed;
			tm = closestAfter.time;

			if (closestLast) {
				tm = totalTime;
			}

			float timeGap = Mathf.Abs(tm - tn);

			// work out how much it is changing per second
			float rate = (am - an) / (timeGap);

			// work out how far into the lap we are
			float losec = (sanitisedTime - tn);
			if (losec < 0) {
				losec += this.getTotalTime();
			}

			// get the current acceleration
			float currentAccel = an + rate * losec;
			// get the current speed
			float currentSpeed = un + an * losec + 0.5f * rate * losec * losec;
			// get the current position
			double currentPosn = dn + un * losec + 0.5f * an * losec * losec + (1f / 6f) * rate * losec * losec * losec;

			CarStateFrame lastButInclude = new CarStateFrame((float)(tn + losec), currentPosn / (trackLengthKm * 1000), currentSpeed, currentAccel, fromNext.braking, false);

			return lastButInclude;
		}
	}

	/**
	 * Gets the exact (or closest) possible time for the provided raceProgress parameter
	 * 
	 * @return the time in seconds for the raceProgress parameter
	 */
	public float getTimeAtRaceProgress(double raceProgress) {
		if (frames.Count < 1) {
			return 0;
		} else if (frames.Count < 2) {
			return frames.First().time;
		}

		// once loop is closed that value becomes the closest frame
		CarStateFrame closestBefore = frames.Last();
		CarStateFrame fromNext = frames.Last();
		CarStateFrame closestAfter = frames.First();

		bool closestLast = true;

		// store iteration results from closestBefore so that it doesn't have to be recalculated by the loop

		// all parameters for closestBefore
		float an = fromNext.acceleration;
		float un = fromNext.speed;
		double dn = (fromNext.raceProgress * trackLengthKm * 1000);
		float tn = fromNext.time;

		// all parameters for closestAfter
		float am = closestAfter.acceleration;
		float um = closestAfter.speed;
		double dm = (closestAfter.raceProgress * trackLengthKm * 1000);
		float tm = closestAfter.time;

		double coercedRaceProgress = raceProgress;

		if (repeats) {
			// Wrapped comparison so progress values a whole lap apart are treated as the same
			// point.
			Progress rp = new Progress(raceProgress);

			// if inside startingProgress and endProgress then will assume source and destination mean the same thing as startProgress and endProgress
			if (!rp.isBetween(startProgress, endProgress, true)) {
				// try to work out which one is the closer branch and find the time from that one

				// then, determine if it's closer to the end than the start
				if (endProgress.distanceTo(rp) > rp.distanceTo(startProgress)) {
					// it's closer to the start
					// if this is not a start then attribute it to preceeding track
					if (noSource) {
						// if this is a start then attribute it to the beginning of this track
						rp = startProgress;
					} else if (source != this) {
						return source.getTimeAtRaceProgress(raceProgress);
					}
				} else {
                    // it's closer to the end
                    // if this is not an end then attribute it to succeeding track
                    if (noDestination) {
						// if this is an end then attribute it to the ending of this track
						rp = endProgress;
					} else if (destination != this) {
						return destination.getTimeAtRaceProgress(raceProgress);
					}

				}
			}
			coercedRaceProgress = rp.getValue();

			foreach (CarStateFrame f in frames) {
				if (new Progress(f.raceProgress).equals(rp)) {
					//exact match
					closestLast = false;
					return f.time;
				} else if (new Progress(f.raceProgress).isBetween(startProgress, rp) && (f != frames.Last() || !new Progress(f.raceProgress).equals(startProgress))) {
					//not in exact place, but in an earlier position and hasn't found a new point yet
					closestBefore = f;
				} else if (new Progress(f.raceProgress).isBetween(rp, endProgress, true)) {
					//all other times after will be greater than this
					fromNext = closestBefore;
					closestAfter = f;
					closestLast = false;
					break;
				}
			}

			// once loop is closed that value becomes the closest frame
			if (closestLast) {
				closestAfter = destination.getFrameAtRaceProgress(endRaceProgress);
			}

			// if the preceding frame is an abort due to crash then just return that
			if (fromNext.stopped) {
				return totalTime;
			}

			// get all relevant parameters from the closest two frames
			an = fromNext.acceleration;
			un = fromNext.speed;
			// C# % keeps the sign of the dividend, so a negative progress needs +1 to land in
			// 0..1; e.g. -0.25 % 1 = -0.25, becoming 0.75.
			double fromNextProgress = fromNext.raceProgress % 1;
			if (fromNextProgress < 0) {
				fromNextProgress++;
			}
			dn = fromNextProgress * trackLengthKm * 1000;
			tn = fromNext.time;

			am = closestAfter.acceleration;
			um = closestAfter.speed;
			double closestAfterProgress = closestAfter.raceProgress % 1;
			if (closestAfterProgress < 0) {
				closestAfterProgress++;
			}
			// When the upper frame has wrapped past the lap line it is moved forward a lap so
			// distances increase across the bracket.
			if (closestAfterProgress < fromNextProgress) {
				closestAfterProgress++;
			}
			dm = closestAfterProgress * trackLengthKm * 1000;
			// The target is shifted a lap too when it lies just after the wrap, keeping it between
			// the two frames.
			if (coercedRaceProgress < fromNextProgress) {
				coercedRaceProgress++;
			}
			tm = closestAfter.time;

			if (closestLast) {
				// A borrowed end frame is on the next pass, so its time is offset by one full lap
				// here rather than replaced.
				tm += totalTime;
			}

			float timeGap = Mathf.Abs(tm - tn);

			// work out how much it is changing per second
			float rateChange = (am - an) / (timeGap);

			// whatever you do with these formulae don't touch them because I've done the calculus by hand so there is a possibility that you will break it
			double A = (1.0 / 6.0) * rateChange;
			double B = (1f / 2f) * an;
			double C = un;
			// Solves A t³ + B t² + u t + (d0 - target) = 0 for t seconds after the lower frame,
			// starting Newton's method at the middle of the bracket.
			double D = dn - coercedRaceProgress * trackLengthKm * 1000;
			double r1 = NewtonMethod.cubicSolver(A, B, C, D, (tm + tn) / 2.0 - tn);
			//will give two roots with imaginary numbers that we can discard

			if (r1 < 0) {
				r1 = 0;
			} else if (r1 > 10) {
				r1 = 10;
			}

			return (float)(tn + r1);

		} else {
			// Open benchmarks use raw unwrapped progress, so ordinary less/greater comparisons
			// suffice.
			if (raceProgress < startRaceProgress) {
				if (noSource) {
					coercedRaceProgress = startRaceProgress;
				} else if (source != this) {
					return source.getTimeAtRaceProgress(raceProgress);
				}
			} else if (raceProgress > endRaceProgress) {
				if (noDestination) {
					coercedRaceProgress = endRaceProgress;
				} else if (destination != this) {
					return destination.getTimeAtRaceProgress(raceProgress);
				}
			}

			foreach (CarStateFrame f in frames) {
				if (f.raceProgress < coercedRaceProgress) {
					closestBefore = f;
				} else if (f.raceProgress > coercedRaceProgress) {
					//all other times after will be greater than this
					fromNext = closestBefore;
					closestAfter = f;
					closestLast = false;

					break;
				} else {
					//exact match
					closestLast = false;
					return f.time;
				}
			}


			// if the preceding frame is an abort due to crash then just return that
			if (fromNext.stopped) {
				return totalTime;
			}

			an = fromNext.acceleration;
			un = fromNext.speed;
			dn = fromNext.raceProgress * trackLengthKm * 1000;
			tn = fromNext.time;

			am = closestAfter.acceleration;
			um = closestAfter.speed;
			dm = closestAfter.raceProgress * trackLengthKm * 1000;
			tm = closestAfter.time;

			if (closestLast) {
				tm = totalTime;
			}

			float timeGap = Mathf.Abs(tm - tn);

			// work out how much it is changing per second
			float rateChange = (am - an) / (timeGap);

			// whatever you do with these formulae don't touch them because I've done the calculus by hand so there is a possibility that you will break it
			double A = (1.0 / 6.0) * rateChange;
			double B = (1f / 2f) * an;
			double C = un;
			double D = dn - coercedRaceProgress * trackLengthKm * 1000;
			double r1 = NewtonMethod.cubicSolver(A, B, C, D, (tm + tn) / 2.0 - tn);
			//will give two roots with imaginary numbers that we can discard

			if (r1 < 0) {
				r1 = 0;
			} else if (r1 > 10) {
				r1 = 10;
			}

			return (float)(tn + r1);
		}
	}

	/**
	 * Assumes that the Car inhabiting the initFrame will not change its current acceleration from the initFrame
	 * and determines how long it will take the Car to reach the endRaceProgress from initFrame
	 * 
	 * @param initFrame the reference point for the Car to be assumed to have that acceleration, speed and raceProgress
	 * @param raceProgress the race progress to be reached
	 */
	public float getTimeToReachRaceProgress(CarStateFrame initFrame, double raceProgress) {
		// args for cubicSolver
		float A = initFrame.acceleration;
		float B = initFrame.speed;
		double C = initFrame.raceProgress * trackLengthKm * 1000;

		double D = raceProgress * trackLengthKm * 1000;
		// Raises the target a lap at a time until it is not behind the start, so the solve
		// always looks forward.
		for (; D < C; D += trackLengthKm * 1000) {
		}

		double xA = 0;
		double xB = 0.5 * A;
		double xC = B;
		double xD = C - D;
		// With the cubic term zero this is a quadratic in time from constant acceleration, solved
		// from t = 0.
		double r1 = NewtonMethod.cubicSolver(xA, xB, xC, xD, 0);
		//will give two roots with imaginary numbers that we can discard

		// do not allow it to take more than 10 seconds to reach the end
		if (r1 > 10) {
			r1 = 0;
		}

		return (float)(r1);
	}

	/**
	 * Given a raceProgress argument the function returns a Frame which lies closest
	 * to it which may be from an incomplete lap or a lap in progress.
	 * 
	 * If the frame for a given position at this particular moment is needed the function
	 * getFrameAtCurrentProgress() must be called which is separate to this function.
	 * 
	 * @param double raceProgress
	 * 
     * @return CarStateFrame the frame at the specified race progress
	 */
	public CarStateFrame getFrameAtRaceProgress(double raceProgress) {
		double coercedRaceProgress = raceProgress;

		if (repeats) {
			Progress rp = new Progress(raceProgress);

			// if inside startingProgress and endProgress then will assume source and destination mean the same thing as startProgress and endProgress
			if (!rp.isBetween(startProgress, endProgress, true)) {

				// try to work out which one is the closer branch and find the time from that one

				// then, determine if it's closer to the end than the start
				if (endProgress.distanceTo(rp) > rp.distanceTo(startProgress)) {
					// it's closer to the start
					// if this is not a start then attribute it to preceeding track
					if (noSource) {
						rp = startProgress;
					} else {
						return source.getFrameAtRaceProgress(rp.getValue());
					}
				} else {
                    // it's closer to the end
                    // if this is not an end then attribute it to succeeding track
                    if (noDestination) {
						rp = endProgress;
					} else {
						return destination.getFrameAtRaceProgress(rp.getValue());
					}
				}

			}
			coercedRaceProgress = rp.getValue();
		} else {
			// handle invalid coords error
			if (raceProgress < startRaceProgress) {
				if (noSource) {
					// Clamped ends recurse once with an in-range value, which then passes these
					// checks.
					return getFrameAtRaceProgress(startRaceProgress);
				} else {
					return source.getFrameAtRaceProgress(raceProgress);
				}
			} else if (raceProgress > endRaceProgress) {
				if (noDestination) {
					return getFrameAtRaceProgress(endRaceProgress);
				} else {
					return destination.getFrameAtRaceProgress(raceProgress);
				}
			}

			coercedRaceProgress = raceProgress;
		}

		//get the time from getTimeAtRaceProgress
		float timeAtRaceProgress = this.getTimeAtRaceProgress(coercedRaceProgress);
		//get the frame from getFrameAtTime
		return this.getFrameAtTime(timeAtRaceProgress);
	}

	/**
	 * Starting from the given race progress, returns the frame the car
	 * reaches after the given time.
	 * 
	 * @param double initRaceProgress the race progress to start from
	 * @param float time the time in seconds to step forward
	 * 
	 * @return CarStateFrame the frame reached after the given time
	 */
	public CarStateFrame getRaceProgressStep(double initRaceProgress, float time) {
		double coercedRaceProgress = initRaceProgress;

		if (repeats) {
			Progress irp = new Progress(initRaceProgress);

			//if inside startingProgress and endProgress then will assume source and destination mean the same thing as startProgress and endProgress
			if (!irp.isBetween(startProgress, endProgress, true)) {
                // try to work out which one is the closer branch and find the time from that one

                //then, determine if it's closer to the end than the start
                if (endProgress.distanceTo(irp) > irp.distanceTo(startProgress)) {
                    //it's closer to the start
                    //if this is not a start then attribute it to preceeding track
                    if (noSource) {
                        irp = startProgress;
                    } else if (source != this) {
                        return source.getRaceProgressStep(irp.getValue(), time);
                    }
                } else {
                    //it's closer to the end
                    //if this is not an end then attribute it to succeeding track
                    if (noDestination) {
                        irp = endProgress;
                    } else if (destination != this) {
                        return destination.getRaceProgressStep(irp.getValue(), time);
                    }
                }

            }

			coercedRaceProgress = irp.getValue();
		} else {
            //handle invalid coords error
            if (initRaceProgress < startRaceProgress) {
				if (noSource) {
					return getRaceProgressStep(startRaceProgress, time);
				} else if (source != this) {
					return source.getRaceProgressStep(initRaceProgress, time);
				}
			} else if (initRaceProgress > endRaceProgress) {
				if (noDestination) {
					return getRaceProgressStep(endRaceProgress, time);
				} else if (destination != this) {
					return destination.getRaceProgressStep(initRaceProgress, time);
				}
			}

			coercedRaceProgress = initRaceProgress;
		}
		//get the time from getTimeAtRaceProgress
		float timeAtRaceProgress = this.getTimeAtRaceProgress(coercedRaceProgress);
		float goalTime = timeAtRaceProgress + time;

		if (goalTime > totalTime) {
			// Only ends that cannot be passed clamp the target time; otherwise getFrameAtTime
			// hands the overshoot to the destination.
			if (stoppedEnd || noDestination) {
				goalTime = totalTime;
			}
		}

		CarStateFrame arrivingFrame = getFrameAtTime(goalTime);
		// A copy, so that the laps added below do not change a frame that the benchmark holds.
		arrivingFrame = new CarStateFrame(arrivingFrame.time, arrivingFrame.raceProgress, arrivingFrame.speed, arrivingFrame.acceleration, arrivingFrame.braking, arrivingFrame.stopped);

		// The result may come from a wrapped lap or another benchmark, so whole laps are added
		// until it is not behind the starting point.
		while (arrivingFrame.raceProgress < initRaceProgress) {
			arrivingFrame.raceProgress++;
		}

		//get the frame from getFrameAtTime
		return arrivingFrame;
	}

	/**
	 * @return CarStateFrame the frame after the provided frame by the time provided
	 */
	public CarStateFrame getFrameAfterTime(CarStateFrame initFrame, float time) {
		//if the frame given is a car crash then any time after it will be the same frame
		if (initFrame.stopped) {
			return initFrame;
		}

		// get variables from initFrame
		float a = initFrame.acceleration;
		double u = initFrame.speed;
		double d = initFrame.raceProgress * trackLengthKm * 1000;
		float t = initFrame.time;
		float s = time;

		// v = u + at
		float v = (float)(u + a * s);
		// d = ut + 0.5 * at * t
		float e = (float)(d + u * s + 0.5 * a * s * s);

		return new CarStateFrame(t + s, e / (trackLengthKm * 1000), v, a, initFrame.braking, false);
	}

	/**
	 * Returns the second input which is between or inside totalTime
	 * If closed then this will make sure seconds is no bigger than totalTime
	 */
	private float sanitiseTime(float seconds) {
		float sanitisedTime = seconds;

		// Closed repeating loops wrap time into 0..totalTime; e.g. with totalTime 90, -10 becomes
		// 80 and 200 becomes 20.
		if (repeats && closed) {
			// manipulate seconds into the format of being within the lap of this benchmark
			sanitisedTime = seconds % totalTime;

			if (sanitisedTime < 0) {
				sanitisedTime += totalTime;
			}
		} else {
			// Open benchmarks clamp only at flagged ends; elsewhere out-of-range times pass
			// through so callers can delegate them.
			if (sanitisedTime < 0 && noSource) {
				sanitisedTime = 0;
			} else if (sanitisedTime > totalTime && noDestination) {
				sanitisedTime = totalTime;
			}
		}
		return sanitisedTime;
	}

	/**
	 * Returns the race progress as a value between 0 and 1 if this repeats,
	 * otherwise returns it unchanged
	 */
	private double sanitiseRaceProgress(double raceProgress) {
		if (repeats) {
            // make them between 0 and 1
            double sanitisedProgress = Progress.raceProgressToProgressValue(raceProgress);
			return sanitisedProgress;
		}
		return raceProgress;
	}

	//================ IO functions =======================

	public Network.MessageStruct saveData() {
		Network.MessageStruct data = new Network.MessageStruct();

		// change booleans into bytes
		byte noSource = 0;
		if (this.noSource) {
			noSource = 1;
		}

		byte noDestination = 0;
		if (this.noDestination) {
			noDestination = 1;
		}

		byte stoppedEnd = 0;
		if (this.stoppedEnd) {
			stoppedEnd = 1;
		}

		byte closed = 0;
		if (this.closed) {
			closed = 1;
		}

		byte repeats = 0;
		if (this.repeats) {
			repeats = 1;
		}

		// Field order here is the wire format and must match loadData read for read.
		data.writeByte(noSource);
		data.writeByte(noDestination);
		data.writeByte(stoppedEnd);
		data.writeByte(closed);
		data.writeByte(repeats);

		data.writeInt(id);
		data.writeInt(sourceId);
		data.writeInt(destinationId);
		data.writeFloat(trackLengthKm);
		data.writeFloat(totalTime);

		data.writeDouble(startRaceProgress);
		data.writeDouble(endRaceProgress);

		data.writeInt(frames.Count);

		foreach (CarStateFrame f in frames) {
			Network.MessageStruct frame = f.saveData();
			data.writeBytes(frame);
		}

		return data;
	}

	public void loadData(Network.MessageStruct input) {
		// read through the byte message
		byte noSource = input.getByte();
		byte noDestination = input.getByte();
		byte stoppedEnd = input.getByte();
		byte closed = input.getByte();
		byte repeats = input.getByte();
		id = input.getInt();
		sourceId = input.getInt();
		destinationId = input.getInt();
		trackLengthKm = input.getFloat();
		float totalTime = input.getFloat();
		startRaceProgress = input.getDouble();
		endRaceProgress = input.getDouble();
		int framesLength = input.getInt();

		// addFrame re-sorts and resets totalTime from the last frame, so the loaded totalTime is
		// set again after the frames.
		for (int i = 0; i < framesLength; ++i) {
			CarStateFrame newFrame = new CarStateFrame();
			newFrame.loadData(input);
			this.addFrame(newFrame);
		}
		this.totalTime = totalTime;

		// apply changes
		this.noSource = (noSource == 1);
		this.noDestination = (noDestination == 1);
		this.stoppedEnd = (stoppedEnd == 1);
		this.closed = (closed == 1);
		this.repeats = (repeats == 1);
		this.startProgress = new Progress(startRaceProgress);
		this.endProgress = new Progress(endRaceProgress);
	}

	public string toString() {
		string returnString = "Benchmark[totalTime:" + totalTime + ", frames:";
		if (frames.Count > 0)
			returnString += "[\n";
		foreach (CarStateFrame f in frames) {
			returnString += ("    " + f.toString() + "\n");
		}
		if (frames.Count > 0)
			returnString += "]";
		returnString += "]";

		return returnString;
	}

}
