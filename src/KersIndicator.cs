/// <summary>
/// Holds an indicator's size, fill fraction and visibility. setKersFraction clamps into 0 to 1, so
/// 1.5 becomes 1 and -0.2 becomes 0. setKersActivated and show write the same flag, so whichever is
/// called last wins.
/// </summary>
public class KersIndicator
{
    private int backgroundArcs = 6;
    private int width = 32;
    private int height = 8;
    private int wborder = 2;
    private int hborder = 1;

    private float kersFraction = 1f;
    private bool visible = true;

    public void setWidth(int width)
    {
        this.width = width;
    }

    public void setHeight(int height)
    {
        this.height = height;
    }

    public void setKersFraction(float fraction)
    {
        this.kersFraction = fraction <= 0 ? 0 : fraction >= 1 ? 1 : fraction;
    }

    public void setKersActivated(bool activated)
    {
        this.visible = activated;
    }

    public void show(bool show)
    {
        this.visible = show;
    }
}
