/*
 * Stores one car's race plan: risk and push levels, a rain plan of start/stop laps and tyres, pit
 * flags, and a table of stints keyed by stint number. A stint counter marks which stint is
 * running. The "current" and "next" stints are read by looking up that counter and the counter
 * plus one. setStint either creates a stint or changes one in place, so other code can keep a
 * Stint reference and still see later edits.
 */
using System.Collections.Generic;

public class Strategy
{
    private float generalRisk = 0.5f;
    private float driverPush = 0.5f;
    private int rainStartLap;
    private int rainStartTyre;
    private int rainStopLap;
    private int rainStopTyre;
    private bool letTeamPass;
    private int unscheduledFuelWithinLaps;

    /// <summary>
    /// Stint numbers need not be contiguous, but hasNextStint, getNextStint and getNextStintNum
    /// only ever look at currentStintNum + 1, so a gap stops "next" lookups at the gap.
    /// </summary>
    private Dictionary<int, Stint> stints = new Dictionary<int, Stint>();
    /// <summary>
    /// Starts at 0, so getCurrentStint throws until setCurrentStintNum names a stored stint, unless
    /// a stint 0 was added.
    /// </summary>
    private int currentStintNum;
    private bool followWeatherStrategy = true;
    private bool unscheduledStop = false;
    private bool goToPits;
    private bool inPits;

    public Strategy()
    {
        stints = new Dictionary<int, Stint>();
    }

    public bool isFollowWeatherStrategy() {
        return followWeatherStrategy;
    }

    public void setFollowWeatherStrategy(bool followWeatherStrategy) {
        this.followWeatherStrategy = followWeatherStrategy;
    }

    public bool isGoToPits()
    {
        return goToPits;
    }

    public void setGoToPits(bool goToPits, bool manualOrder)
    {
        this.goToPits = goToPits;
    }

    public bool isInPits()
    {
        return inPits;
    }

    public void setInPits(bool inPits)
    {
        this.inPits = inPits;
    }

    /// <summary>
    /// Stores the rain plan and fuel setting, then passes risk through setGeneralRisk with remote
    /// set to true; driverPush, the stint table and the pit flags are left as they were.
    /// </summary>
    public void setStrategy(float generalRisk, int rainStartLap, int rainStartTyre, int rainStopLap,
        int rainStopTyre, bool letTeamPass, int unscheduledFuelWithinLaps)
    {
        this.rainStartLap = rainStartLap;
        this.rainStartTyre = rainStartTyre;
        this.rainStopLap = rainStopLap;
        this.rainStopTyre = rainStopTyre;
        this.letTeamPass = letTeamPass;
        this.unscheduledFuelWithinLaps = unscheduledFuelWithinLaps;
        setGeneralRisk(generalRisk, true);
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when no stint has the current number;
    /// getStint and getNextStint return null instead.
    /// </summary>
    public Stint getCurrentStint()
    {
        return stints[currentStintNum];
    }

    public bool hasNextStint()
    {
        return stints.ContainsKey(currentStintNum + 1);
    }

    public Stint getNextStint()
    {
        if (stints.ContainsKey(currentStintNum + 1))
        {
            return stints[currentStintNum + 1];
        }
        return null;
    }

    public float getGeneralRisk()
    {
        return generalRisk;
    }

    public float getDriverPush()
    {
        return driverPush;
    }

    public void setGeneralRisk(float generalRisk, bool remote)
    {
        this.generalRisk = generalRisk;
    }

    public void setDriverPush(float push, bool remote)
    {
        driverPush = push;
    }

    public int getRainStartLap()
    {
        return rainStartLap;
    }

    public void setRainStartLap(int rainStartLap)
    {
        this.rainStartLap = rainStartLap;
    }

    public int getRainStartTyre()
    {
        return rainStartTyre;
    }

    public void setRainStartTyre(int rainStartTyre)
    {
        this.rainStartTyre = rainStartTyre;
    }

    public int getRainStopLap()
    {
        return rainStopLap;
    }

    public void setRainStopLap(int rainStopLap)
    {
        this.rainStopLap = rainStopLap;
    }

    public int getRainStopTyre()
    {
        return rainStopTyre;
    }

    public void setRainStopTyre(int rainStopTyre)
    {
        this.rainStopTyre = rainStopTyre;
    }

    public bool isLetTeamPass()
    {
        return letTeamPass;
    }

    public void setLetTeamPass(bool letTeamPass)
    {
        this.letTeamPass = letTeamPass;
    }

    /// <summary>
    /// An existing number keeps its Stint object and only tyre, fuel and age are overwritten, so
    /// references already handed out see the change. For example, setStint(2, 3, 40) then
    /// setStint(2, 4, 55) leaves one stint 2 with tyre 4 and 55 litres. tyreAge defaults to 0 on
    /// both paths.
    /// </summary>
    public void setStint(int number, int tyreType, int fuelLitres, int tyreAge = 0)
    {
        if (stints.ContainsKey(number))
        {
            stints[number].update(tyreType, fuelLitres,tyreAge);
        }
        else
        {
            stints.Add(number, new Stint(number, tyreType, fuelLitres, tyreAge));
        }
    }

    public int getCurrentStintNum()
    {
        return currentStintNum;
    }

    /// <summary>
    /// This is plain arithmetic, so the number it returns may have no stint; check it with hasStint
    /// before using it.
    /// </summary>
    public int getNextStintNum()
    {
        return currentStintNum + 1;
    }

    public void setCurrentStintNum(int number)
    {
        currentStintNum = number;
    }

    public bool hasStint(int number)
    {
        return stints.ContainsKey(number);
    }

    public int getNumStints()
    {
        return stints.Count;
    }

    public Stint getStint(int number)
    {
        if (stints.ContainsKey(number))
        {
            return stints[number];
        }
        return null;
    }

    /// <summary>
    /// Plain data for one stint. update changes tyre, fuel and age but never the number, so the
    /// number stays equal to its dictionary key unless setNumber is called.
    /// </summary>
    public class Stint
    {
        private int number = 1;
        private int tyreType;
        private int fuelLitres;
        private int tyreAge;

        public Stint(int number, int tyreType, int fuelLitres,int tyreAge)
        {
            this.number = number;
            this.tyreType = tyreType;
            this.fuelLitres = fuelLitres;
            this.tyreAge = tyreAge;
        }

        public void update(int tyreType, int fuelLitres,int tyreAge)
        {
            this.tyreType = tyreType;
            this.fuelLitres = fuelLitres;
            this.tyreAge = tyreAge;
        }

        public int getNumber()
        {
            return number;
        }

        public void setNumber(int number)
        {
            this.number = number;
        }

        public int getTyreType()
        {
            return tyreType;
        }

        public void setTyreType(int tyreType)
        {
            this.tyreType = tyreType;
        }

        public int getFuelLitres()
        {
            return fuelLitres;
        }
        public int getTyreAge()
        {
            return tyreAge;
        }

        public void setTyreAge(int tyreAge)
        {
            this.tyreAge = tyreAge;
        }

        public void setFuelLitres(int fuelLitres)
        {
            this.fuelLitres = fuelLitres;
        }
    }
}
