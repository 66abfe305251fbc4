/*
 * Evaluates a cubic Bezier segment whose four control points are start.knot, start.outvec,
 * end.invec and end.knot, with the weights from B. getLength sums the chords between `resolution`
 * evenly spaced t samples to approximate the arc length. getPoseByS walks the same chords to find
 * where a given fraction of that length is reached. getPoseByT instead takes its heading from a
 * short chord centred on t.
 */
using UnityEngine;

public class Bezier
{
  public Knot start;
  public Knot end;

  public Bezier(Knot start, Knot end)
  {
    this.start = start;
    this.end = end;
  }
  public Bezier()
  {
    start = new Knot();
    end = new Knot();
  }

  public Point2D getPointByT(double t)
  {
    double x = B(3, 0, t) * start.knot.getX() + B(3, 1, t) * start.outvec.getX() + B(3, 2, t) * end.invec.getX() + B(3, 3, t) * end.knot.getX(), 
           y = B(3, 0, t) * start.knot.getY() + B(3, 1, t) * start.outvec.getY() + B(3, 2, t) * end.invec.getY() + B(3, 3, t) * end.knot.getY();
    
    return new Point2D.Float((float)x, (float)y);
  }

  /// <summary>
  /// Bernstein weight C(n,m)·t^m·(1−t)^(n−m): the first loop builds a = m! and b = n·(n−1)…(n−m+1),
  /// so b/a = C(n,m). Example: B(3,1,0.5) = 3·0.5·0.25 = 0.375; n &lt; m returns −1.
  /// </summary>
  private static float B(int n, int m, double t)
  {
    if(n < m)
      return -1;
    int a = 1, b = 1; double t1 = 1, t2 = 1;
    for(int i = 0; i < m; i++)
    {
      a *= (i + 1);
      b *= (n - i);
      t1 *= t;
    }
    for(int i = 0; i < (n - m); i++)
      t2 *= (1 - t);
    return (float)((double)b / a * t1 * t2);
  }

  /// <summary>
  /// s is a fraction of the whole length (0..1), and getLength is run first to normalise each
  /// chord. The loop stops at the first chord whose running fraction passes s, or at the last
  /// chord. The pose is that chord's midpoint and direction, carrying the fraction reached.
  /// </summary>
  public Pose2D getPoseByS(double s, int resolution)
  {
    float sum = 0;
    Point2D p_start = start.knot, p_end = end.knot;
    float length = getLength(resolution);

    for(int i = 1; i <= resolution; i++)
    {
      float t = (float)i / resolution;
      p_end = getPointByT(t);
      sum += (float)p_end.distance(p_start) / length;
      if(sum > s || i == resolution)
        break;
      p_start = p_end;
    }

    float x = (float)(p_end.getX() + p_start.getX()) / 2;
    float y = (float)(p_end.getY() + p_start.getY()) / 2;
    Point2D p = new Point2D.Float(x, y);
    float angle = Mathf.Atan2((float)(p_end.getY() - p_start.getY()), (float)(p_end.getX() - p_start.getX()));

    return new Pose2D(p, angle, sum);
  }

  /// <summary>
  /// The heading chord spans 1/resolution in t, clamped to [0,1], so at t = 0 it spans only
  /// 0..0.5/resolution. The third argument is −1 where getPoseByS passes its fraction.
  /// </summary>
  public Pose2D getPoseByT(double t, int resolution)
  {
    float s = 0;
    double t1 = t - 0.5 / resolution;
    double t2 = t + 0.5 / resolution;

    if(t1 < 0)
      t1 = 0;
    if(t2 > 1)
      t2 = 1;

    Point2D center = getPointByT(t), p_start = getPointByT(t1), p_end = getPointByT(t2);
    float angle = Mathf.Atan2((float)(p_end.getY()- p_start.getY()), (float)(p_end.getX() - p_start.getX()));

    return new Pose2D(center, angle, -1);
  }

  /// <summary>
  /// With resolution 1 this is just the straight distance between the two knots; higher values
  /// follow the curve more closely.
  /// </summary>
  public float getLength(int resolution)
  {
    float sum = 0;
    Point2D p = start.knot;

    for(int i = 1; i <= resolution; i++)
    {
      float t = (float)i / resolution;
      Point2D c = getPointByT(t);
      sum += (float)c.distance(p);
      p = c;
    }
    return sum;
  }
}
