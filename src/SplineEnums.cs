/// <summary>
/// Spline options for end-point mode, orientation source and wrap behaviour.
/// </summary>
public enum eEndPointsMode
{
	AUTO,
	AUTOCLOSED,
	EXPLICIT
}

public enum eOrientationMode
{
	NODE,
	TANGENT
}

public enum eWrapMode
{
	ONCE,
	LOOP
}
