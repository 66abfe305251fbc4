/*
 * Represents a 2D pose: a position, a heading angle in radians, a focal length that defaults to
 * infinity, and a value s. getMidPose and getTPose blend two poses, while scale and offset change
 * a pose in place. saveData writes five floats and loadData reads them back in the same order.
 */
using UnityEngine;

public class Pose2D
{
    public Point2D position;
    public float angle, focalLength, s;

    public Pose2D(Point2D position, float angle, float focalLength, float s)
    {
        this.position = position;
        this.angle = angle;
        this.focalLength = focalLength;
        this.s = s;
    }

    public Pose2D(Point2D position, float angle, float s)
    {
        this.position = position;
        this.angle = angle;
        this.focalLength = float.PositiveInfinity;
        this.s = s;
    }

    public Pose2D()
    {
        this.position = new Point2D.Float();
        this.angle = 0;
        this.focalLength = float.PositiveInfinity;
        this.s = 0;
    }

    public void scale(float scaleFactor)
    {
        position = new Point2D.Float((float)this.position.getX() * scaleFactor, (float)this.position.getY() * scaleFactor);
        // Position and focal length scale together; angle and s stay unchanged.
        focalLength *= scaleFactor;
    }

    public void offset(double offX, double offY)
    {
        position = new Point2D.Float((float)(this.position.getX() + offX), (float)(this.position.getY() + offY));
    }

    public Pose2D getMidPose(Pose2D next)
    {
        return getTPose(next, 0.5f);
    }

    public Pose2D getTPose(Pose2D next, float t)
    {

        // t is wrapped into [0, 1). C#'s % keeps the sign of t, so -0.25 stays -0.25 and is then
        // lifted to 0.75. A t of 1.5 gives 0.5, and t = 1 gives 0, which returns this pose's own
        // values.
        float posT = t % 1;
        if (posT < 0)
        {
            posT += 1;
        }
        float angleDelta = next.angle - this.angle;
        // The angle turns the short way round. From 3.0 to -3.0, the raw delta of -6.0 becomes
        // about 0.28, so the midpose angle is near 3.14 rather than 0. The result is not wrapped
        // back into any range.
        if (Mathf.Abs(angleDelta) > Mathf.PI)
        {
            if (angleDelta > 0)
            {
                angleDelta -= 2 * Mathf.PI;
            }
            else
            {
                angleDelta += 2 * Mathf.PI;
            }

        }
        return new Pose2D(new Point2D.Float((float)((1 - posT) * this.position.getX() + posT * next.position.getX()),
            (float)((1 - posT) * this.position.getY() + posT * next.position.getY())),
            (this.angle + posT * angleDelta),
            (1 - posT) * this.focalLength + posT * next.focalLength,
            (1 - posT) * this.s + posT * next.s);
    }

    public Network.MessageStruct saveData()
    {
        Network.MessageStruct returnOutput = new Network.MessageStruct();
        returnOutput.writeFloat((float)position.getX());
        returnOutput.writeFloat((float)position.getY());
        returnOutput.writeFloat(angle);
        returnOutput.writeFloat(focalLength);
        returnOutput.writeFloat(s);
        return returnOutput;
    }

    public void loadData(Network.MessageStruct input)
    {
        position = new Point2D.Float(input.getFloat(), input.getFloat());
        angle = input.getFloat();
        focalLength = input.getFloat();
        s = input.getFloat();
    }
}
