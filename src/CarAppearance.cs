/*
 * Holds renderer-side state for one Car. Car drives the KERS and DRS indicators and the haveImages
 * and highlighted flags through its setters, and only creates this object when it is first
 * highlighted.
 */
using UnityEngine;
 //Helper class for the renderer.
public class CarAppearance
{
    /// <summary>
    /// Car clears this whenever its place changes so the images are rebuilt.
    /// </summary>
    public bool haveImages;
    public bool highlighted;

    private Car car;
    private RectTransform offsetTrans;
    private RectTransform carImgTrans;

    private double angle;

    private KersIndicator kersIndicator = new KersIndicator();
    private DrsIndicator drsIndicator = new DrsIndicator();
    private Point2D kIndOffset = new Point2D.Float(-1f, -13f);
    private Point2D circleCentre = new Point2D.Float();

    private int imgSize = 32;
    private int imgTextSpace = 200;
    private float circleSize = 12f;
    private float borderThickness = 2f;
    private int nameFontSize = 14;
    private int positionFontSize = 9;

    private int carImageW = 34;
    private int carImageH = 85;
    private int carImageHOff = -60;

    /// <summary>
    /// Both indicators start hidden.
    /// </summary>
    public CarAppearance(Car car, UnityEngine.Color teamColor)
    {
      this.car = car;
      kersIndicator.show(false);
      drsIndicator.show(false);
    }

    public void setKersActive(bool active)
    {
      kersIndicator.setKersActivated(active);
    }

    public void setKersJuice(float fraction)
    {
      kersIndicator.setKersFraction(fraction);
    }

    public void setDrsActive(bool active)
    {
      drsIndicator.setDrsActivated(active);
    }
}
