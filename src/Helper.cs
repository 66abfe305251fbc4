using UnityEngine;
using System;

public class Helper
{
    private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Class constructor
    /// </summary>
    public Helper()
    {

    }

    /// <summary>
    /// Gets the current time of the system currently running the application in java standard format
    /// </summary>
    /// <returns>Returns the number of milliseconds elapsed since the Epoch (00:00:00 GMT, January 1, 1970)</returns>
    public static long CurrentTimeMillisKERS()
    {
        // Casting truncates the fractional milliseconds toward zero.
        return (long)(System.DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
    }

    /// <summary>
    /// Gets the current time of the system currently running the application in java standard format
    /// </summary>
    /// <returns>Returns the number of milliseconds elapsed since the Epoch (00:00:00 GMT, January 1, 1970)</returns>
    public static long CurrentTimeMillis()
    {

        return (long)(System.DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
    }

    /// <summary>
    /// Is colour too dark to read text on?
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static bool tooDark(Color color)
    {
        // Relative luminance from linear weights on the 0 to 1 channels, scaled to 0 to 100; 40 or
        // below counts as too dark, so mid grey (0.5) gives 50 and passes.
        float l = (0.2126f * color.r + 0.7152f * color.g + 0.0722f * color.b) * 100f;
        if (l > 40f)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
