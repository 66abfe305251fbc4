/// <summary>
/// Holds three points: invec, knot and outvec. The constructor that takes points keeps the given
/// references, while scale and offset assign new Point2D.Float objects, so they leave a caller's
/// point objects unchanged. scale multiplies every coordinate about the origin, so (2, 3) scaled by
/// 1.5 gives (3, 4.5). offset adds the same shift to all three points and narrows the results to
/// float. saveData writes six floats in the order invec x, y, knot x, y, outvec x, y. loadData
/// reads them back in that order, relying on C#'s left-to-right argument evaluation to pair each x
/// with its y.
/// </summary>
public class Knot
{
    public Point2D invec, knot, outvec;
    public Knot()
    {
        this.invec = new Point2D.Float();
        this.knot = new Point2D.Float();
        this.outvec = new Point2D.Float();
    }

    public Knot(Point2D invec, Point2D knot, Point2D outvec)
    {
        this.invec = invec;
        this.knot = knot;
        this.outvec = outvec;
    }

    public Knot(float invecX, float invecY, float knotX, float knotY, float outvecX, float outvecY)
    {
        this.invec = new Point2D.Float(invecX, invecY);
        this.knot = new Point2D.Float(knotX, knotY);
        this.outvec = new Point2D.Float(outvecX, outvecY);
    }

    public void scale(float scaleFactor)
    {
        invec = new Point2D.Float((float)this.invec.getX() * scaleFactor, (float)this.invec.getY() * scaleFactor);
        knot = new Point2D.Float((float)this.knot.getX() * scaleFactor, (float)this.knot.getY() * scaleFactor);
        outvec = new Point2D.Float((float)this.outvec.getX() * scaleFactor, (float)this.outvec.getY() * scaleFactor);
    }

    public void offset(double offX, double offY)
    {
        invec = new Point2D.Float((float)(this.invec.getX() + offX), (float)(this.invec.getY() + offY));
        knot = new Point2D.Float((float)(this.knot.getX() + offX), (float)(this.knot.getY() + offY));
        outvec = new Point2D.Float((float)(this.outvec.getX() + offX), (float)(this.outvec.getY() + offY));
    }

    public Network.MessageStruct saveData()
    {
        Network.MessageStruct returnOutput = new Network.MessageStruct();
        returnOutput.writeFloat((float)invec.getX());
        returnOutput.writeFloat((float)invec.getY());
        returnOutput.writeFloat((float)knot.getX());
        returnOutput.writeFloat((float)knot.getY());
        returnOutput.writeFloat((float)outvec.getX());
        returnOutput.writeFloat((float)outvec.getY());
        return returnOutput;
    }

    public void loadData(Network.MessageStruct input)
    {
        invec = new Point2D.Float(input.getFloat(), input.getFloat());
        knot = new Point2D.Float(input.getFloat(), input.getFloat());
        outvec = new Point2D.Float(input.getFloat(), input.getFloat());
    }

    public string toString()
    {
        return "Knot[(" + invec.getX() + ", " + invec.getY() + "), (" + knot.getX() + ", " + knot.getY() + "), (" + outvec.getX() + ", " + outvec.getY() + ")";
    }
}
