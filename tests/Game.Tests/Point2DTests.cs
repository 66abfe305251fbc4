/*
 * Checks that a Point2D measures distance, clones into an independent point of the same subtype,
 * and copies another point with setLocation, rounding to float in a Float point.
 */
using Xunit;

public class Point2DTests
{
    [Fact]
    public void DistanceCloneAndSetLocation()
    {
        Point2D a = new Point2D.Float(0f, 0f);
        Point2D b = new Point2D.Double(3, 4);
        Assert.Equal(5, a.distance(b), 6);

        Point2D copy = b.clone();
        copy.setLocation(1, 1);
        Assert.Equal(3, b.getX());
        Assert.IsType<Point2D.Double>(copy);

        a.setLocation(b);
        Assert.Equal(4, a.getY());
        // A Float point keeps float precision.
        a.setLocation(0.1, 0);
        Assert.Equal((double)0.1f, a.getX());
    }
}
