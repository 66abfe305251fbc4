/// <summary>
/// Holds one car's condition values: a tyre temperature stored as an int and seven float conditions
/// for tyres, engine, front wing, rear wing, sidepods, suspension and internals, each read and
/// written through its own get/set pair. The constructor assigns nothing, so every value starts at
/// 0 until its setter is called. Setters store whatever they are given, with no range check or
/// clamping.
/// </summary>
public class CarCondition
{
    /// <summary>
    /// The only int field, and setTyreTemperature takes an int, so a fractional temperature cannot
    /// be held here.
    /// </summary>
    private int tyreTemperature;
    private float tyreCondition;
    private float engineCondition;
    private float frontWingCondition;
    private float rearWingCondition;
    private float sidepodsCondition;
    private float suspensionCondition;
    private float internalsCondition;

    public CarCondition()
    {
    }

    public int getTyreTemperature()
    {
        return tyreTemperature;
    }

    public void setTyreTemperature(int tyreTemperature)
    {
        this.tyreTemperature = tyreTemperature;
    }

    public float getTyreCondition()
    {
        return tyreCondition;
    }

    public void setTyreCondition(float tyreCondition)
    {
        this.tyreCondition = tyreCondition;
    }

    public float getEngineCondition()
    {
        return engineCondition;
    }

    public void setEngineCondition(float engineCondition)
    {
        this.engineCondition = engineCondition;
    }

    public float getFrontWingCondition()
    {
        return frontWingCondition;
    }

    public void setFrontWingCondition(float frontWingCondition)
    {
        this.frontWingCondition = frontWingCondition;
    }

    public float getRearWingCondition()
    {
        return rearWingCondition;
    }

    public void setRearWingCondition(float rearWingCondition)
    {
        this.rearWingCondition = rearWingCondition;
    }

    public float getSidepodsCondition()
    {
        return sidepodsCondition;
    }

    public void setSidepodsCondition(float sidepodsCondition)
    {
        this.sidepodsCondition = sidepodsCondition;
    }

    public float getSuspensionCondition()
    {
        return suspensionCondition;
    }

    public void setSuspensionCondition(float suspensionCondition)
    {
        this.suspensionCondition = suspensionCondition;
    }

    public float getInternalsCondition()
    {
        return internalsCondition;
    }

    public void setInternalsCondition(float internalsCondition)
    {
        this.internalsCondition = internalsCondition;
    }
}
