/*
 * Simulates one car along the track's racing lines. raceProgress counts laps in its integer part
 * and the position on the lap in its fraction, and getProgress reduces it to the fraction. step
 * advances the car in one of two ways: in replay mode it follows benchmark frames, and otherwise
 * it integrates a simple power, traction and drag model, with braking chosen by a recursive
 * look-ahead. The mode methods (park, race, enterPit, garage, leaveGarage and others) switch
 * drivingMode and the stop/stopped flags, and some load benchmark frames through setState. Local
 * cars also pass pit decisions to Strategy and play sounds.
 */
using UnityEngine;

public class Car
{
  public Car()
  {
  }

  /// <summary>
  /// The strategy is the Driver's own object, so setStrategy and setStint below write into the
  /// driver made here.
  /// </summary>
  public Car(Track track, int driverId, int carNumber)
  {
    id = driverId;
    this.carNumber = carNumber;
    raceProgress = 0;
    racingLineId = 0;
    this.track = track;

    driver = new Driver();
    driver.setId(id);
    strategy = driver.getStrategy();
  }

  public CarCondition getCarCondition()
  {
    return conditions;
  }

  public Driver getDriver()
  {
    return driver;
  }

  public void playPassSound()
  {
    car_interface.playSound("Pass");
  }

  public int getTyreCompound()
  {
    return tyreCompound;
  }

  public void setTyreCompound(int tyreCompound)
  {
    this.tyreCompound = tyreCompound;
  }

  public static float getMaxSpeed()
  {
    return maxSpeed;
  }

  public void setName(string name)
  {
    this.name = name;
  }

  public string getName()
  {
    return name;
  }

  public Strategy getStrategy()
  {
    return strategy;
  }

  public void setLocal()
  {
    local = true;
  }

  public bool isLocal()
  {
    return local;
  }

  public int getNumber()
  {
    return carNumber;
  }

  public int getPlace()
  {
    return position;
  }

  /// <summary>
  /// A change of place marks the appearance's images stale. Before initAppearance runs there is
  /// nothing to mark.
  /// </summary>
  public void setPosition(int position)
  {
    this.position = position;
    if(appearanceInitialised)
      appearance.haveImages = false;
  }

  public DrivingMode getDrivingMode()
  {
    return drivingMode;
  }

  /// <summary>
  /// Updates older than the last applied activation time are dropped, so out-of-order messages
  /// cannot undo a newer state; equal times are still applied.
  /// </summary>
  public void setKersActive(bool active, float activationTime)
  {
    if(activationTime < lastKersActivateTime) return;
    kersActivated = active;
    if(appearanceInitialised)
      appearance.setKersActive(active);
    lastKersActivateTime = activationTime;
  }

  /// <summary>
  /// Reaching a full fraction sets the charged flag, but this never clears it; only
  /// setKersCharged(false) does.
  /// </summary>
  public void setKersFraction(float fraction)
  {
    kersFraction = fraction;
    if(appearanceInitialised)
      appearance.setKersJuice(fraction);
    if(!kersCharged && kersFraction >= 1.0f)
      setKersCharged(true);
  }

  public float getKersFraction()
  {
    return kersFraction;
  }

  public void setKersCharged(bool charged)
  {
    kersCharged = charged;
  }

  public bool isKersCharged()
  {
    return kersCharged;
  }

  /// <summary>
  /// Same ordering rule as setKersActive, with its own timestamp.
  /// </summary>
  public void setDrsActive(bool active, float activationTime)
  {
    if(activationTime < lastDrsActivateTime) return;
    drsActivated = active;
    if(appearanceInitialised)
      appearance.setDrsActive(active);
    lastDrsActivateTime = activationTime;
  }

  public void setStrategy(float generalRisk, int rainStartLap, int rainStartTyre, int rainStopLap, int rainStopTyre, bool letTeamPass, int unscheduledFuelWithinLaps)
  {
    strategy.setStrategy(generalRisk, rainStartLap, rainStartTyre, rainStopLap, rainStopTyre, letTeamPass, unscheduledFuelWithinLaps);
  }

  public void setStint(int number, int tyreType, int fuelLitres, int tyreAge = 0)
  {
    strategy.setStint(number, tyreType, fuelLitres, tyreAge);
  }

  public void setTelemetry(int fuelLitres, int healthPcnt, int tyrePcnt)
  {
    this.fuelLitres = fuelLitres;
    this.healthPcnt = healthPcnt;
    this.tyrePcnt = tyrePcnt;
  }

  public void setFuelLitres(double litres)
  {
    fuelLitres = (float)litres;
  }

  public float getFuelLitres()
  {
    return fuelLitres;
  }

  public float getHealthPcnt()
  {
    return healthPcnt;
  }

  public float getTyrePcnt()
  {
    return tyrePcnt;
  }

  public void setTyreTemperature(int centigrade)
  {
    tyreTemp = centigrade;
  }

  public int getTyreTemperature()
  {
    return tyreTemp;
  }

  /// <summary>
  /// Requests a stop at this car's pit box, indexed by getPitPosition, which may fall back to the
  /// team garage number.
  /// </summary>
  public void doPitStop()
  {
    goToPits = true;
    stop = true;
    _stopAt = track.getPitPositions()[getPitPosition()];
  }

  public void setReplayMode(bool on)
  {
    replayMode = on;
  }

  public void stopAt(Progress stopHere)
  {
    _stopAt = stopHere;
    stop = true;
  }

  public bool isStopped()
  {
    return stopped;
  }

  public void park()
  {
    drivingMode = DrivingMode.CAR_PARKED;
  
    stopped = true;
  }

  public void ready()
  {
    drivingMode = DrivingMode.CAR_READY;
   
    stopped = true;
  }

  public void warmup()
  {
    drivingMode = DrivingMode.CAR_WARMUP;
    stopped = false;
  }

  public void race()
  {
    drivingMode = DrivingMode.CAR_RACING;
    stopped = false;
  }

  public void pit()
  {
    goToPits = true;
    if(local)
      strategy.setGoToPits(true, false);
  }

  public void dontPit()
  {
    goToPits = false;
    if(local)
      strategy.setGoToPits(false, false);
  }

  /// <summary>
  /// Switches to the pit line and requests a stop. For local cars, strategy is told the car is in
  /// the pits and any pending pit request is cleared.
  /// </summary>
  public void enterPit()
  {
    drivingMode = DrivingMode.CAR_ENTERINGPIT;
    racingLineId = PIT_LINE;
    Benchmark pitBench = track.getTrackBenchmark().getPitInBenchmark(getPitPosition());
    CarStateFrame frame = pitBench.getFirstFrame();
    frame.raceProgress += Mathf.Floor((float)raceProgress); //Catch up with this lap.
    stop = true;
    stopped = false;
    if(local)
    {
      strategy.setInPits(true);
      strategy.setGoToPits(false, false);
      car_interface.playSound("PitIn");
    }
  }

  public void garage()
  {
    drivingMode = DrivingMode.CAR_GARAGE;
    racingLineId = PIT_LINE;
    Benchmark pitBench = track.getTrackBenchmark().getPitOutBenchmark(getPitPosition());
    CarStateFrame frame = pitBench.getFirstFrame();
    frame.raceProgress += Mathf.Floor((float)raceProgress); //Catch up with this lap.
    // The shifted frame is applied, so a car at raceProgress 3.8 with a frame at 0.95 lands at
    // 3.95.
    setState(frame);
    stopped = true;
    if(local)
    {
      // Random.value times 2, truncated, is 0 below 0.5, so Pit1 plays about half the time and
      // Pit2 otherwise.
      if((int)(UnityEngine.Random.value * 2f) == 0)
        car_interface.playSound("Pit1");
      else
        car_interface.playSound("Pit2");
    }
  }

  public void leaveGarage()
  {
    drivingMode = DrivingMode.CAR_EXITINGGARAGE;
    Benchmark pitBench = track.getTrackBenchmark().getPitOutBenchmark(getPitPosition());
    CarStateFrame frame = pitBench.getFirstFrame();
    frame.raceProgress += Mathf.Floor((float)raceProgress); //Catch up with this lap.  
    setState(frame);
    stop = false;
    stopped = false;
    if(local)
      car_interface.playSound("PitOut");
  }

  public void exitPits()
  {
    if(local)
      strategy.setInPits(false);
    stopped = false;
  }

  public void cooloff()
  {
    drivingMode = DrivingMode.CAR_COOLOFF;
    stopped = false;
  }

  /// <summary>
  /// The guard keeps disappearAt from moving on repeated calls. In replay mode step marks the car
  /// out once runSeconds passes this time, _outDelay (20 s) after retiring.
  /// </summary>
  public void retire()
  {
    if(drivingMode != DrivingMode.CAR_RETIRED)
    {
      disappearAt = (float)runSeconds + _outDelay;
      drivingMode = DrivingMode.CAR_RETIRED;
    }
  }

  public void finish()
  {
    drivingMode = DrivingMode.CAR_FINISHED;
  }

  /// <summary>
  /// In replay mode a stopped car is re-seeded from the benchmark at its current progress before it
  /// moves again, so it resumes where the recording says.
  /// </summary>
  public void go()
  {
    if(replayMode && stopped)
    {
      Benchmark bench = track.getTrackBenchmark().getBenchmarkFor(gridPosition, getPitPosition(), racingLineId, raceProgress, true);
      CarStateFrame frame = bench.getFirstFrame();
      frame.raceProgress += Mathf.Floor((float)raceProgress);
      setState(frame);
    }
    stop = false;
    stopped = false;
  }

  public bool isInDRSZone()
  {
    return getProgress().isBetween(track.getDrsStart(), track.getDrsEnd());
  }

  public int getId()
  {
    return id;
  }

  public void setTeamId(int teamId)
  {
    this.teamId = teamId;
  }

  public int getTeamId()
  {
    return teamId;
  }

  public void setWeight(float kg)
  {
    weight = kg;
  }

  public float getWeight()
  {
    return weight;
  }

  /// <summary>
  /// Example: a slot at 0.98 of the lap becomes −0.02, just behind the line.
  /// </summary>
  public void setGridPosition(int gridPosition)
  {
    this.gridPosition = gridPosition;
    Progress startProgress = track.getGridPositionProgress(gridPosition);
    startRaceProgress = startProgress.getValue();
    if(startRaceProgress > 0.5d) //-less than half a lap
      startRaceProgress--; //One lap behind.
  }

  public int getGridPosition()
  {
    return gridPosition;
  }

  public void setPitPosition(int pitPosition)
  {
    this.pitPosition = pitPosition;
    pitPositionSet = true;
  }

  /// <summary>
  /// An explicit setPitPosition wins; otherwise the team's garage number is read once and kept.
  /// This needs getTeam to return a team the first time.
  /// </summary>
  public int getPitPosition()
  {
    if(!pitPositionSet)
    {
      pitPosition = getTeam().getGarageNum();
      pitPositionSet = true;
    }

    return pitPosition;
  }

  public double getStartRaceProgress()
  {
    return startRaceProgress;
  }

  /// <summary>
  /// Example: 3.25 gives 0.25.
  /// </summary>
  public Progress getProgress()
  {
    return new Progress((float)(raceProgress % 1d));
  }

  /// <summary>
  /// Also snaps the render position to the racing-line point at the new progress.
  /// </summary>
  public void setRaceProgress(double progress)
  {
    raceProgress = progress;
    interpolatedPosition = getPosition();
  }

  public double getRaceProgress()
  {
    return raceProgress;
  }

  public void setRacingLine(int ID)
  {
    if(racingLineId == PIT_LINE && ID != PIT_LINE)
      drivingMode = DrivingMode.CAR_RACING;
    if(ID == PIT_LINE)
    {
      racingLineId = PIT_LINE;
      drivingMode = DrivingMode.CAR_ENTERINGPIT;
    }
    else
      racingLineId = 0;
  }

  public int getRacingLineId()
  {
    return racingLineId;
  }

  public float getCurrentAcceleration()
  {
    return acceleration;
  }

  public float getCurrentSpeed()
  {
    return speed;
  }

  public void setBraking(bool brake)
  {
    braking = brake;
  }

  public bool isBraking()
  {
    return braking;
  }

  public void setIndependent(bool independent)
  {
    this.independent = independent;
  }

  public void setSpeedLimit(float limit)
  {
    speedLimit = limit;
  }

  public float getSpeedLimit()
  {
    return speedLimit;
  }

  public void setSpeed(float speed)
  {
    this.speed = speed;
  }

  public float getSpeed()
  {
    return speed;
  }

  /// <summary>
  /// Picks a target gear from fixed m/s bands, e.g. 30 m/s falls under to4 (39) and gives gear 3. A
  /// new target restarts the timer, and the returned gear only changes once the target has held for
  /// gearChangeBufferMs. previousReportedGear is updated by step, not here.
  /// </summary>
  public int getGear()
  {
    int newGear = previousReportedGear;

    float mps = getSpeed();
    int tempTarget = targetGear;
    if(mps < to2) targetGear = 1;
    else if(mps < to3) targetGear = 2;
    else if(mps < to4) targetGear = 3;
    else if(mps < to5) targetGear = 4;
    else if(mps < to6) targetGear = 5;
    else if(mps < to7) targetGear = 6;
    else targetGear = 7;

    long time = Helper.CurrentTimeMillis();
    if(targetGear != tempTarget)
      targetGearSetAt = time;
    if(time - targetGearSetAt >= gearChangeBufferMs)
      newGear = targetGear;

    return newGear;
  }

  public RacingLine getRacingLine()
  {
    return track.getRacingLine(racingLineId);
  }

  //ms-2
  public float getTractionAtSpeed(float speed)
  {
    // Negative speed counts as zero. Example: 50 m/s gives 10 + 50·0.2 = 20.
    float mps = Mathf.Max(speed, 0f);
    return stoppedTraction + (mps * tractionPerMps);
  }

  //ms-2
  public float getTraction()
  {
    return getTractionAtSpeed(speed);
  }

  //ms-2
  public float getEngineAccelerationAtSpeed(float speed)
  {
    // a is the time to reach this speed from rest at constant power (½mv²/P), and deltaV is a 0.01
    // s step. The result is the speed gain over that step at constant power: about 24 at 50 m/s.
    double deltaV = 10.0 * 0.001;
    double a = (weight * speed * speed) / (2 * enginePower);
    double a1 = Mathf.Sqrt(2 * (float)(a + deltaV) * enginePower / weight);
    double maxAccel = (a1 - speed) / deltaV;
    return (float)maxAccel;
  }

  //ms-2
  public float getEngineAcceleration()
  {
    return getEngineAccelerationAtSpeed(speed);
  }

  //ms-2
  public float getDragAtSpeed(float speed)
  {
    // Always opposes the sign of speed. Example: 50 m/s gives −1.026·2500/605 ≈ −4.24.
    if(speed < 0)
      return (dragConstant * speed * speed) / weight;
    else
      return -(dragConstant * speed * speed) / weight;
  }

  //ms-2
  public float getDrag()
  {
    return getDragAtSpeed(speed);
  }

  /// <summary>
  /// Speeding up for half a phase and slowing for the other half moves the car
  /// phaseAccel·(phaseLength/2)² further. Solving for phaseAccel makes that shift equal metres,
  /// e.g. 0.5 m over 1 s needs 2. A new phase cannot start until 1.5 phase lengths later.
  /// </summary>
  public void phase(double metres)
  {
    if(runSeconds < nextPhaseSec)
      return;

    phasing = true;
    phaseEndSec = runSeconds + phaseLength;
    phaseMidSec = runSeconds + phaseLength / 2;
    phaseAccel = (float)metres / ((phaseLength / 2) * (phaseLength / 2));
    nextPhaseSec = runSeconds + (phaseLength * 1.5d);
  }

  /// <summary>
  /// The same sum as getAcceleration, at a given speed.
  /// </summary>
  public float getAccelerationAtSpeed(float speed)
  {
    return Mathf.Min(getEngineAccelerationAtSpeed(speed), getTractionAtSpeed(speed)) + getDragAtSpeed(speed);
  }

  public float getDecelerationAtSpeed(float speed)
  {
    return -getTractionAtSpeed(speed) + getDragAtSpeed(speed);
  }

  /// <summary>
  /// Priority runs phasing, then braking, then the ramp toward a speed limit, then full
  /// acceleration. The ramp only applies when the limit is below maxSpeed. Example: limit 28 at 21
  /// m/s gives a quarter of full acceleration.
  /// </summary>
  public float getAccelDecel()
  {
    // A phase speeds the car up for its first half and slows it back down for the second.
    if(phasing && runSeconds >= phaseEndSec)
      phasing = false;
    if(phasing)
    {
      return runSeconds < phaseMidSec ? phaseAccel : -phaseAccel;
    }
    else if(braking)
    {
      return getDeceleration();
    }
    else if(speedLimit < maxSpeed && speed <= speedLimit)
    {
      return getAcceleration() * (Mathf.Abs(speed - speedLimit) / speedLimit);
    }
    return getAcceleration();
  }

  public float getAcceleration()
  {
    return Mathf.Min(getEngineAcceleration(), getTraction()) + getDrag();
  }

  public float getDeceleration()
  {
    return -getTraction() + getDrag();
  }

  /// <summary>
  /// Smoothed with one third new value and two thirds old; it returns 0 pressure while braking.
  /// </summary>
  public float getThrottleAmount()
  {
    float pressure = 0f;
    float mSpeed = speed;
    if(!braking)
      pressure = Mathf.Max(0f, Mathf.Min(1f, (getTractionAtSpeed(mSpeed) - getDragAtSpeed(mSpeed)) / getEngineAccelerationAtSpeed(mSpeed)));
    previousThrottle = (pressure + previousThrottle * 2) / 3f;
    return previousThrottle;
  }

  /// <summary>
  /// Averaged half and half with the previous value, then squared, so light braking reads low.
  /// </summary>
  public float getBrakePressure()
  {
    float pressure = 0f;
    float mSpeed = getSpeed();
    if(braking)
      pressure = Mathf.Max(0f, Mathf.Min(1f, -(getDecelerationAtSpeed(mSpeed) - getDragAtSpeed(mSpeed)) / maxBrakePower));
    previousBrakePressure = (pressure + previousBrakePressure) / 2f;
    return (previousBrakePressure * previousBrakePressure);
  }

  /// <summary>
  /// Order matters: pit-line switching by progress window comes first, then replay or physics, then
  /// interpolation, then the reported values. A stopped replay car returns early and skips all
  /// later steps.
  /// </summary>
  public void step(double seconds, bool interpolate)
  {
    runSeconds += seconds;

    if(racingLineId == PIT_LINE)
    {
      Progress pitStart = track.getRacingLine(PIT_LINE).getStartProgress();
      Progress pitEnd = track.getRacingLine(PIT_LINE).getEndProgress();
      // Once progress leaves the pit-line window the car returns to the main line.
      if(!getProgress().isBetween(pitStart, pitEnd, true))
        setRacingLine(MAIN_LINE);
    }
    else if(goToPits)
    {
      Progress pitStart = track.getRacingLine(PIT_LINE).getStartProgress();
      Progress pitEnd = track.getRacingLine(PIT_LINE).getEndProgress();
      // A pending pit request is taken up only when progress enters the pit-line window.
      if(getProgress().isBetween(pitStart, pitEnd, true))
      {
        setRacingLine(PIT_LINE);
        goToPits = false;
      }
    }

    if(replayMode)
    {
      if(drivingMode == DrivingMode.CAR_RETIRED)
      {
        if(runSeconds > disappearAt)
          _out = true;
      }
      else if(drivingMode == DrivingMode.CAR_FINISHED)
      {
        _out = true;
      }
      else
      {
        if(stopped) return;
        Benchmark bench = track.getTrackBenchmark().getBenchmarkFor(gridPosition, getPitPosition(), racingLineId, raceProgress, !stop);
        // The benchmark step's time is scaled by efficiency.
        CarStateFrame newStateFrame = bench.getRaceProgressStep(raceProgress, (float)(seconds * efficiency));
        setState(newStateFrame);
      }
    }
    else
    {
      // Braking is decided before the stop test and the integration so getAccelDecel sees it.
      braking = mustBrakeNow();
      // A requested stop is reached within stopWithinMetres (1 m) of _stopAt. Lap fraction is
      // converted to km and then to metres.
      if(stop && track.sToKm(Mathf.Abs(getProgress().distanceTo(_stopAt))) * 1000 < stopWithinMetres)
      {
        acceleration = 0f;
        speed = 0f;
        stopped = true;
      }
      else
      {
        acceleration = getAccelDecel();
        speed = speed + (float)(acceleration * seconds);
        // The cap is skipped while phasing so a phase can briefly push past it.
        if(speed > maxSpeed && !phasing)
          speed = maxSpeed;
        float metres = (float)(speed * seconds);
        moveMetres(metres);
      }
    }

    if(interpolate)
      interpolate_func();

    float throttle = getThrottleAmount();
    if(throttle != previousReportedThrottle)
    {
      previousReportedThrottle = throttle;
    }

    float brake = getBrakePressure();
    if(brake != previousReportedBrakePressure)
    {
      previousReportedBrakePressure = brake;
    }

    if(speed != previousReportedSpeed)
    {
      previousReportedSpeed = speed;
    }

    int gear = getGear();
    if(gear != previousReportedGear)
    {
      previousReportedGear = gear;
    }
  }

  /// <summary>
  /// Samples the racing line at the current fraction and 0.0001 further on. The car is placed at
  /// the further point and faces from the current point toward it, with track Y mapped to Unity −Z.
  /// The pit line is used only inside its window, and a car strategy marks as in the pits uses it
  /// there.
  /// </summary>
  public void interpolate_func()
  {
    Progress curInterProg = new Progress(raceProgress % 1d);
    Progress pastInterProg = new Progress(raceProgress % 1d + 0.0001d);
    RacingLine line = getRacingLine();
    if(racingLineId == PIT_LINE)
    {
      Progress pitStart = track.getRacingLine(PIT_LINE).getStartProgress();
      Progress pitEnd = track.getRacingLine(PIT_LINE).getEndProgress();
      if(!curInterProg.isBetween(pitStart, pitEnd, true))
        line = track.getRacingLine(MAIN_LINE);
    }
    else if(strategy.isInPits())
    {
      Progress pitStart = track.getRacingLine(PIT_LINE).getStartProgress();
      Progress pitEnd = track.getRacingLine(PIT_LINE).getEndProgress();
      if(curInterProg.isBetween(pitStart, pitEnd, true))
        line = track.getRacingLine(PIT_LINE);

    }

    Pose2D pastPose = line.getPoseAtProgress(pastInterProg);
    Pose2D curPose = line.getPoseAtProgress(curInterProg);
    Point2D pastPosition = pastPose.position.clone();
    Point2D curPos = curPose.position.clone();
    // Rotation is only updated when the positions differ; a zero-length look direction would
    // give no usable rotation.
    if(pastPosition.getX() != curPos.getX() || pastPosition.getY() != curPos.getY())
    {
      interpolatedRotation = Quaternion.LookRotation(new Vector3((float)pastPosition.getX(), 0, -(float)pastPosition.getY()) - new Vector3((float)curPos.getX(), 0, -(float)curPos.getY()));
    }
    interpolatedPosition.setLocation(pastPosition);

    float throttle = getThrottleAmount();
    if(throttle != previousReportedThrottle)
    {
      previousReportedThrottle = throttle;
    }

    float brake = getBrakePressure();
    if(brake != previousReportedBrakePressure)
    {
      previousReportedBrakePressure = brake;
    }

    float speed = getSpeed();
    if(speed != previousReportedSpeed)
    {
      previousReportedSpeed = speed;
    }

    int gear = getGear();
  }

  /// <summary>
  /// Moves the displayed progress toward the live progress by Time.smoothDeltaTime each call, and
  /// snaps to serverRaceProgress when that runs more than 0.05 lap ahead. It then takes the rest of
  /// the state from the benchmark at the current progress with a zero-length step.
  /// </summary>
  public void f_interpolate()
  {
    curProgress = raceProgress % 1d;
    // At a lap rollover, e.g. last 0.98 and current 0.02, last becomes −0.02 so the lerp moves
    // forward across the line.
    if(l_interRaceProgress > curProgress)
      l_interRaceProgress--;
    interRaceProgress = Mathf.Lerp((float)l_interRaceProgress, (float)curProgress,(Time.smoothDeltaTime));
    repInterRaceProgress = interRaceProgress;
    if(serverRaceProgress % 1d - interRaceProgress > 0.05d)
      interRaceProgress = serverRaceProgress % 1d;
    // Brings a negative result back into 0..1.
    if(interRaceProgress < 0d)
      interRaceProgress++;
    Progress curInterProg = new Progress(interRaceProgress);
    Progress pastInterProg = new Progress(interRaceProgress + 0.0001d);
    RacingLine line = getRacingLine();
    if(racingLineId == PIT_LINE)
    {
      Progress pitStart = track.getRacingLine(PIT_LINE).getStartProgress();
      Progress pitEnd = track.getRacingLine(PIT_LINE).getEndProgress();
      if(!curInterProg.isBetween(pitStart, pitEnd, true))
        line = track.getRacingLine(MAIN_LINE);
    }
    else if(strategy.isInPits())
    {
      Progress pitStart = track.getRacingLine(PIT_LINE).getStartProgress();
      Progress pitEnd = track.getRacingLine(PIT_LINE).getEndProgress();
      if(curInterProg.isBetween(pitStart, pitEnd, true))
        line = track.getRacingLine(PIT_LINE);

    }

    Pose2D pastPose = line.getPoseAtProgress(pastInterProg);
    Pose2D curPose = line.getPoseAtProgress(curInterProg);
    Point2D pastPosition = pastPose.position.clone();
    Point2D curPos = curPose.position.clone();
    if(pastPosition.getX() != curPos.getX() || pastPosition.getY() != curPos.getY())
    {
      interpolatedRotation = Quaternion.LookRotation(new Vector3((float)pastPosition.getX(), 0, -(float)pastPosition.getY()) - new Vector3((float)curPos.getX(), 0, -(float)curPos.getY()));
    }
    interpolatedPosition.setLocation(pastPosition);
    l_interRaceProgress = interRaceProgress;

    curInterProg = null; pastInterProg = null; line = null;

    Benchmark bench = track.getTrackBenchmark().getBenchmarkFor(gridPosition, getPitPosition(), racingLineId, raceProgress, !stop);
    CarStateFrame newStateFrame = bench.getRaceProgressStep(raceProgress, 0);
    // A live car's progress is the server's: the benchmark gives the rest of its state there.
    newStateFrame.raceProgress = raceProgress;
    setState(newStateFrame);

    float throttle = getThrottleAmount();
    if(throttle != previousReportedThrottle)
    {
      previousReportedThrottle = throttle;
    }

    float brake = getBrakePressure();
    if(brake != previousReportedBrakePressure)
    {
      previousReportedBrakePressure = brake;
    }

    float speed = getSpeed();
    if(speed != previousReportedSpeed)
    {
      previousReportedSpeed = speed;
    }

    int gear = getGear();
  }

  public void moveMetres(float metres)
  {
    // Metres become km, then track.kmToS turns them into a lap fraction.
    move(track.kmToS((float)(metres / 1000d)));
  }

  public void move(float fraction)
  {
    raceProgress += fraction;
  }

  /// <summary>
  /// Distance from v² − u² = 2ad, using the mean of the rates at current and target speed. Example:
  /// 50 down to 30 m/s averages about −20.9 and needs about 38 m, plus anticipationMetres. Equal
  /// speeds return only the anticipation.
  /// </summary>
  public float getSpeedAdjustDistance(float targetMps, float anticipationMetres)
  {
    if(targetMps < 0)
      targetMps = 0;

    if(targetMps > speed)
    {
      float acceleration = (getAcceleration() + getAccelerationAtSpeed(targetMps)) / 2;
      return ((targetMps * targetMps) - (speed * speed)) / (2 * acceleration)
          + anticipationMetres;
    }
    else
    {
      float deceleration = (getDeceleration() + getDecelerationAtSpeed(targetMps)) / 2;

      return ((targetMps * targetMps) - (speed * speed)) / (2 * deceleration)
          + anticipationMetres;
    }
  }

  /// <summary>
  /// Binary subdivision over speeds: each midpoint speed is tested where the car would be after
  /// changing to it. It is a hazard if the corner there, or the pit-lane limit, allows less, or if
  /// the stop target lies before that point. levels 4 tests up to 15 speeds and stops at the first
  /// hazard.
  /// </summary>
  public bool checkHazardInRange(float highMps, float lowMps, int levels)
  {
    if(levels < 1)
      return false;

    float testMps = (highMps + lowMps) / 2;
    Progress testProgress = new Progress(
                                  track.kmToS(getSpeedAdjustDistance(testMps, m_fAnticipation) / 1000)
                                  + getProgress().getValue());
    float speedLimit = 1000f;
    if(racingLineId == PIT_LINE && testProgress.isBetween(track.getPitSpeedLimitStart(), track.getPitSpeedLimitEnd()))
    {
      speedLimit = speedLimitInPitLane;
    }

    Pose2D pose = getRacingLine().getPoseAtProgress(testProgress);
    float maxMps = maxMpsAtPoseAtSpeed(pose, testMps);
    maxMps = Mathf.Min(maxMps, speedLimit);


    if(testMps >= maxMps || (stop && _stopAt.isBetween(getProgress(), testProgress)))
    {
      return true;
    }

    bool highHazard = checkHazardInRange(highMps, testMps, levels - 1);
    bool lowHazard = checkHazardInRange(testMps, lowMps, levels - 1);

    if(highHazard || lowHazard)
      return true;

    return false;
  }

  /// <summary>
  /// Cornering limit v = √(r·traction). Example: r = 100 at 30 m/s (traction 16) gives 40 m/s.
  /// </summary>
  public float maxMpsPerRadiusAtSpeed(float radius, float speed)
  {
    return Mathf.Sqrt(radius * getTractionAtSpeed(speed));
  }

  public float maxMpsAtPoseAtSpeed(Pose2D pose, float speed)
  {
    return maxMpsPerRadiusAtSpeed(pose.focalLength, speed);
  }

  /// <summary>
  /// Checks run in order: over the speed limit, still moving after retiring or finishing, then the
  /// look-ahead from the current speed down to zero.
  /// </summary>
  public bool mustBrakeNow()
  {
    if(speedLimit < maxSpeed && speed > speedLimit)
      return true;
    if(speed > 0f && (drivingMode == DrivingMode.CAR_RETIRED || drivingMode == DrivingMode.CAR_FINISHED))
    {
      return true;
    }
    return checkHazardInRange(speed, 0f, m_iRecurseLevels);
  }

  public Point2D getPosition()
  {
    Progress progress = getProgress();
    RacingLine line = getRacingLine();
    Pose2D pose = line.getPoseAtProgress(progress);
    return pose.position.clone();
  }

  public Point2D getInterpolatedPosition()
  {
    return interpolatedPosition.clone();
  }

  public void setHighlighted(bool highlighted)
  {
    if(!appearanceInitialised)
      initAppearance();
    appearance.highlighted = highlighted;
  }

  /// <summary>
  /// Team colour is read as 0xRRGGBB. Without a team, 255 gives (0, 0, 255).
  /// </summary>
  private void initAppearance()
  {
    Team team = getTeam();
    int color = 255;
    if(team != null)
      color = team.getColor();
    appearance = new CarAppearance(this, new Color32((byte)(color >> 16), (byte)(color >> 8), (byte)color, 255));
    appearanceInitialised = true;
  }

  public Team getTeam()
  {
    return track.getTeam(teamId);
  }

  /// <summary>
  /// The render position is only snapped on the first frame; later frames leave it to the
  /// interpolation methods.
  /// </summary>
  public void setState(CarStateFrame frame)
  {
    acceleration = frame.acceleration;
    speed = frame.speed;
    raceProgress = frame.raceProgress;
    if(!initPositionSet)
      interpolatedPosition = getPosition();
    braking = frame.braking;
    initPositionSet = true;
  }

  /// <summary>
  /// Static, so every car shares the same cap.
  /// </summary>
  private static float maxSpeed = 100f;

  private const int MAIN_LINE = 0;
  private const int PIT_LINE = 1;

  public enum DrivingMode
  {
    CAR_PARKED = 0,
    CAR_READY = 1,
    CAR_WARMUP = 2,
    CAR_RACING = 3,
    CAR_ENTERINGPIT = 4,
    CAR_GARAGE = 5,
    CAR_EXITINGGARAGE = 6,
    CAR_EXITINGPIT = 7,
    CAR_COOLOFF = 8,
    CAR_RETIRED = 9,
    CAR_FINISHED = 10,
  }

  private Driver driver;
  private int id;
  private int carNumber;
  private int teamId;
  private int gridPosition;
  private int pitPosition;
  private int position;
  private bool pitPositionSet;
  public bool raceProgressSet;
  /// <summary>
  /// Laps in the integer part, position on the lap in the fraction; it is negative before the start
  /// line.
  /// </summary>
  public double raceProgress;
  public double serverRaceProgress;
  private int racingLineId;
  private Track track;
  private double runSeconds;
  private bool replayMode;
  public double l_interRaceProgress;
  private bool local;
  private bool appearanceInitialised;
  private CarAppearance appearance;
  public bool AllowCamera;
  private bool braking;
  private bool stopped;
  private float acceleration;
  private float speed;
  private bool phasing;
  private bool phaseDown;
  private float phaseAccel;
  private double phaseMidSec;
  private double phaseEndSec;
  private double nextPhaseSec;
  public bool goToPits;
  /// <summary>
  /// stop is the request to halt at _stopAt; stopped is set once the car has actually halted.
  /// </summary>
  public bool stop;
  private Progress _stopAt;
  private double startRaceProgress;
  private bool _out;
  private float disappearAt;
  public bool initPositionSet;
  private RectTransform offsetTrans;
  private float fuelLitres;
  private int healthPcnt;
  private int tyrePcnt;
  private float previousReportedThrottle;
  private float previousThrottle;
  private float previousReportedBrakePressure;
  private float previousBrakePressure;
  private float previousReportedSpeed;
  private long targetGearSetAt;
  private int gearChangeBufferMs;
  private bool kersCharged;
  public bool kersActivated;
  public bool drsActivated;
  private float lastKersActivateTime;
  private float lastDrsActivateTime;
  public float fuelPerLap;
  public float tyreConditionPerLap;
  public float healthPerLap;
  public CarInterface car_interface;
  private Strategy strategy;
  private float m_fAnticipation;
  public double repInterRaceProgress;
  public double interRaceProgress;
  public double curProgress;

  private CarCondition conditions = new CarCondition();
  private DrivingMode drivingMode = DrivingMode.CAR_READY;
  private float weight = 605f;
  private float dragConstant = 1.026f;
  public double efficiency = 1d;
  private string name = string.Empty;
  public float pushAmount = 0.6f;
  private float speedLimit = 1000f;
  private float speedLimitInPitLane = 28f;
  private float enginePower = 750000f;
  private float stoppedTraction = 10f;
  private float tractionPerMps = 0.2f;
  private float maxBrakePower = 23f;
  private bool independent = true;
  private int m_iRecurseLevels = 4;
  private float phaseLength = 1f;
  private float stopWithinMetres = 1f;
  private float _outDelay = 20f;
  private Point2D interpolatedPosition = new Point2D.Float();
  public Quaternion interpolatedRotation = new Quaternion();

  public float positioningLooseness = 0.3f;

  //To gears
  private int to7 = 78;
  private int to6 = 65;
  private int to5 = 52;
  private int to4 = 39;
  private int to3 = 26;
  private int to2 = 13;

  //gear
  private int previousReportedGear = 1;

  private int targetGear = 1;

  private int tyreCompound = 1;

  public bool driverControlsKers = true;

  private int tyreTemp;

  private float kersFraction;

  public double lastPositionMessageTime = -1d;
}
