/// <summary>
/// The points are held by reference, so translate moves any Point2D shared with other objects.
/// </summary>
public class Segment2D{
    Point2D p1, p2;

    /// <summary>
    /// Constructor for Segment2D object.
    /// </summary>
    /// <param name="p1">First point.</param>
    /// <param name="p2">Seconds point.</param>
    public Segment2D(Point2D p1, Point2D p2){
        this.p1 = p1;
        this.p2 = p2;
    }

    /// <summary>
    /// Sets the point1.
    /// </summary>
    /// <param name="p1">Point.</param>
    public void setPoint1(Point2D p1){
        this.p1 = p1;
    }

    /// <summary>
    /// Sets the point2.
    /// </summary>
    /// <param name="p2">Point.</param>
    public void setPoint2(Point2D p2){
        this.p2 = p2;
    }

    /// <summary>
    /// Gets the point1.
    /// </summary>
    /// <returns>The point1.</returns>
    public Point2D getPoint1(){
        return this.p1;
    }

    /// <summary>
    /// Gets the point2.
    /// </summary>
    /// <returns>The point2.</returns>
    public Point2D getPoint2(){
        return this.p2;
    }

    /// <summary>
    /// Gets the closest point on this Segment2D object to a given Point2D object.
    /// </summary>
    /// <returns>The closest point.</returns>
    /// <param name="point">Point.</param>
    public Point2D getClosestPoint(Point2D point) {
        double x1 = this.p1.getX();
        double y1 = this.p1.getY();
        double x2 = this.p2.getX();
        double y2 = this.p2.getY();
        double px = point.getX();
        double py = point.getY();

        double x_diff = x2 - x1;
        double y_diff = y2 - y1;

        // u is the projection of point onto the segment, where 0 is p1 and 1 is p2. For p1 (0,0),
        // p2 (10,0) and point (4,3), u is 0.4 and the result is (4,0). A zero-length segment
        // divides by zero, so callers check the distance first.
        double u = ((px - x1) * x_diff + (py - y1) * y_diff) / (x_diff * x_diff + y_diff * y_diff);

        Point2D ret;
        // u is clamped to [0, 1], so the result always lies on the segment and never on the
        // extended line.
        if (u < 0){
            ret = new Point2D.Double(x1, y1);
        } else if (u > 1){
            ret = new Point2D.Double(x2, y2);
        } else {
            ret = new Point2D.Double(x1 + u * x_diff, y1 + u * y_diff);
        }
        return ret;
    }

    /// <summary>
    /// Translate both points separately along the x and y axes according to given values.
    /// </summary>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public void translate(double x, double y){
        p1.setLocation(p1.getX()+x, p1.getY()+y);
        p2.setLocation(p2.getX()+x, p2.getY()+y);
    }
}
