using System;

/// <summary>
/// A point in 2D, kept in float or double precision by the nested Float and Double classes.
/// </summary>
public abstract class Point2D
{
    public abstract double getX();

    public abstract double getY();

    public abstract void setLocation(double x, double y);

    public void setLocation(Point2D p)
    {
        setLocation(p.getX(), p.getY());
    }

    public double distance(Point2D p)
    {
        double dx = p.getX() - getX();
        double dy = p.getY() - getY();
        return Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// A new point of the same precision at the same place.
    /// </summary>
    public Point2D clone()
    {
        return (Point2D)MemberwiseClone();
    }

    public override string ToString()
    {
        return GetType().Name + "[" + getX() + ", " + getY() + "]";
    }

    public class Float : Point2D
    {
        public float x, y;

        public Float()
        {
        }

        public Float(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override double getX() { return x; }

        public override double getY() { return y; }

        // Stored as float, so precision beyond float is dropped.
        public override void setLocation(double x, double y)
        {
            this.x = (float)x;
            this.y = (float)y;
        }
    }

    public class Double : Point2D
    {
        public double x, y;

        public Double()
        {
        }

        public Double(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public override double getX() { return x; }

        public override double getY() { return y; }

        public override void setLocation(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
