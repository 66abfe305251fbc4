/// <summary>
/// Holds race state for the client. A new Race starts in Phase.UNKNOWN, the first enum member, with
/// id 0 and 0 laps until they are set.
/// </summary>
public class Race{
    private int id;

    /// <summary>
    /// This represents the phase of the race for the game client.
    /// </summary>
    public enum Phase {UNKNOWN, STARTED, FINISHED, NOT_OPEN, WAITING, SET};

    private Phase phase;
    private int totalLaps;

    /// <summary>
    /// Constructor for Race object.
    /// </summary>
    public Race(){}

    /// <summary>
    /// Retrieves the total laps associated with this race object.
    /// </summary>
    /// <returns>The total laps.</returns>
    public int getTotalLaps(){
        return this.totalLaps;
    }

    /// <summary>
    /// Sets the total laps associated with this race object.
    /// </summary>
    /// <param name="totalLaps">Total number of of laps.</param>
    public void setTotalLaps(int totalLaps){
        this.totalLaps = totalLaps;
    }

    /// <summary>
    /// Sets the phase.
    /// </summary>
    /// <param name="phase">Phase.</param>
    public void setPhase(Phase phase){
        this.phase = phase;
    }

    /// <summary>
    /// Gets the phase.
    /// </summary>
    /// <returns>The phase.</returns>
    public Phase getPhase(){
        return this.phase;
    }

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <returns>The identifier.</returns>
    public int getId(){
        return this.id;
    }

    /// <summary>
    /// Sets the identifier.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void setId(int id){
        this.id = id;
    }
}
