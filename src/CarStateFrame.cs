/// <summary>
/// Holds a car's motion at one moment: time, race progress, speed, acceleration and braking and
/// stopped flags. It can be written to and read back from a Network.MessageStruct.
/// </summary>
public class CarStateFrame
{
    public float time;
    public double raceProgress;
    public float speed;
    public float acceleration;
    public bool braking;
    public bool stopped;
    public CarStateFrame()
    {
        time = 0f;
        raceProgress = 0;
        speed = 0f;
        acceleration = 0f;
        braking = false;
        stopped = false;
    }

    public CarStateFrame(float time, double raceProgress, float speed, float acceleration, bool braking, bool stopped)
    {
        this.time = time;
        this.raceProgress = raceProgress;
        this.speed = speed;
        this.acceleration = acceleration;
        this.braking = braking;
        this.stopped = stopped;
    }

    public Network.MessageStruct saveData() //Total of 22 bytes
    {
        Network.MessageStruct mes = new Network.MessageStruct();
        byte brakingByte = 0x0;
        if (braking)
            brakingByte = 0x1;

        byte stoppedByte = 0x0;
        if (stopped)
            stoppedByte = 0x1;

        // Layout: braking byte, stopped byte, then time, speed and acceleration as floats and
        // raceProgress as a double, for 1 + 1 + 4 + 4 + 4 + 8 bytes. loadData reads in this same
        // order, so changing one side alone misaligns every later field.
        mes.writeByte(brakingByte);
        mes.writeByte(stoppedByte);

        mes.writeFloat(time);
        mes.writeFloat(speed);
        mes.writeFloat(acceleration);
        mes.writeDouble(raceProgress);

        return mes;
    }

    public void loadData(Network.MessageStruct input)
    {
        // Any byte other than 0x1 reads as false.
        byte brakingByte = input.getByte();
        braking = (brakingByte == 0x1);

        byte stoppedByte = input.getByte();
        stopped = (stoppedByte == 0x1);

        time = input.getFloat();
        speed = input.getFloat();
        acceleration = input.getFloat();
        raceProgress = input.getDouble();
    }

    public string toString()
    {
        return "CarStateFrame[time:" + time + "s, raceProgress:" + raceProgress + ", speed:"
            + speed + "mps, acceleration:" + acceleration
            + "mps^s, braking:" + braking + ", stopped:" + stopped + "]";
    }
}
