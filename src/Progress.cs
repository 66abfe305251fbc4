using System;

/// <summary>
/// Holds a position around a lap as a fraction kept in [0, 1). Every public way of setting it
/// wraps, so 1.0 and 0.0 are the same position.
/// </summary>
public class Progress{
    float fraction;

    /// <summary>
    /// Constructor for Progress object.
    /// </summary>
    public Progress(){
        this.fraction = 0;
    }

    /// <summary>
    /// Constructor for Progress object.
    /// </summary>
    public Progress(double fraction){
        // Wraps the input into [0, 1). For example 1.25 becomes 0.25, -0.25 becomes 0.75, and 1.0
        // becomes 0.
        this.fraction = raceProgressToProgressValue(fraction);
    }

    /// <summary>
    /// Retrieve the fraction associated with this Progress object.
    /// </summary>
    /// <returns>Floating point fraction.</returns>
    public double getValue(){
        return this.fraction;
    }

    /// <summary>
    /// Compare the fraction associated with this Progress object, with that of another Progress object.
    /// If comparison proves true, return true.
    /// </summary>
    /// <param name="compProgress">Comp progress.</param>
    public bool equals(Progress compProgress){
        if (compProgress.fraction == this.fraction){
            return true;
        }
        return false;
    }

    /// <summary>
    /// Normalise this Progress object by,
    /// assuring the fraction associated with it is always between 0 and 1 at all times.
    /// </summary>
    void normalise(){
        // C# % keeps the sign of the dividend, so -0.3 % 1 is -0.3. Adding 1 brings it to 0.7.
        this.fraction %= 1;
        if (this.fraction<0){
            this.fraction++;
        }
    }

    /// <summary>
    /// Increment the fraction associated with this Progress object by a given fraction amount.
    /// </summary>
    /// <param name="fraction">Amount by.</param>
    public void move(float fraction){
        this.fraction += fraction;
        this.normalise();
    }

    /// <summary>
    /// Determines whether this instance is between the specified startProgress endProgress.
    /// </summary>
    /// <returns><c>true</c> if this instance is between the specified startProgress endProgress; otherwise, <c>false</c>.</returns>
    /// <param name="startProgress">Start progress.</param>
    /// <param name="endProgress">End progress.</param>
    public Boolean isBetween(Progress startProgress, Progress endProgress){
        // When end is below start, the range crosses the lap seam. For start 0.9 and end 0.1, both
        // 0.95 and 0.05 count as between.
        if (endProgress.fraction >= startProgress.fraction){
            return (this.fraction >= startProgress.fraction && this.fraction <= endProgress.fraction);
        } else {
            return (this.fraction >= startProgress.fraction || this.fraction <= endProgress.fraction);
        }
    }

    /// <summary>
    /// Determines whether this instance is between the specified startProgress endProgress.
    /// 
    /// Includes the option of fixing progress so that it cannot be equal with startProgress or endProgress
    /// if the fixGap flag is set to true.
    /// </summary>
    /// <returns><c>true</c> if this instance is between the specified startProgress endProgress; otherwise, <c>false</c>.</returns>
    /// <param name="startProgress">Start progress.</param>
    /// <param name="endProgress">End progress.</param>
    /// <param name="assureGap">If set to <c>true</c> assure gap.</param>
    public Boolean isBetween(Progress startProgress, Progress endProgress, bool assureGap){
        // With assureGap, equal start and end mean the range covers the whole lap, so every
        // position is inside it.
        if (assureGap && startProgress.equals(endProgress)){
            return true;
        }
        if (endProgress.fraction >= startProgress.fraction){
            return (this.fraction >= startProgress.fraction 
                    && this.fraction <= endProgress.fraction);
        } else {
            return (this.fraction >= startProgress.fraction 
                || this.fraction <= endProgress.fraction);
        }
    }

    /// <summary>
    /// Distance to the Progress object specified,
    /// including all distance between it and this Progress object,
    /// including where the loop completes.
    /// </summary>
    /// <returns>Floating point distance.</returns>
    /// <param name="aheadProgress">Ahead progress.</param>
    public float distanceTo(Progress aheadProgress){
        // Measures forward only and wraps past the seam. From 0.9 to 0.1 the distance is 0.2, not
        // 0.8.
        if (aheadProgress.fraction >= this.fraction){
            return(aheadProgress.fraction - this.fraction);
        } else {
            return (1-this.fraction + aheadProgress.fraction);
        }
    }

    /// <summary>
    /// Given a race progress, convert the progress value to a floating point fraction.
    /// </summary>
    /// <returns>Floating point fraction associated with given race progress.</returns>
    /// <param name="raceProgress">Double formatted race progress.</param>
    public static float raceProgressToProgressValue(double raceProgress){
        // Same wrapping as normalise, kept static so callers can convert a raw race progress
        // without making an object.
        float val = (float)(raceProgress % 1f);
        if (val < 0){
            val++;
        }
        return val;
    }

    /// <summary>
    /// Convert this progress object to a string.
    /// </summary>
    /// <returns>The string.</returns>
    public string toString(){
        return ""+(this.fraction);
    }
}
