/*
 * MessageStruct's byte format is checked by writing values, building a reader from getBytes and
 * reading them back in the same order, and by what reads give when too few bytes remain.
 */
using Network;
using Xunit;

public class MessageStructTests
{
    [Fact]
    public void ValuesComeBackInTheOrderWritten()
    {
        MessageStruct m = new MessageStruct();
        m.writeInt(-7);
        m.writeFloat(1.5f);
        m.writeDouble(2.25);
        m.writeLong(1L << 40);
        m.writeShort(300);
        m.writeByte(9);
        m.writeBool(true);
        m.writeChar((char)WeatherType.Overcast);
        m.writeString("Monza São Paulo");

        MessageStruct r = new MessageStruct(m.getBytes());
        Assert.Equal(-7, r.getInt());
        Assert.Equal(1.5f, r.getFloat());
        Assert.Equal(2.25, r.getDouble());
        Assert.Equal(1L << 40, r.getLong());
        Assert.Equal(300, r.getShort());
        Assert.Equal(9, r.getByte());
        Assert.True(r.getBool());
        Assert.Equal(WeatherType.Overcast, (WeatherType)r.getChar());
        Assert.Equal("Monza São Paulo", r.getString());
        Assert.Equal(0, r.getBytesLeft());
    }

    [Fact]
    public void ShortReadsGiveTheirMarkersAndKeepTheIndex()
    {
        MessageStruct empty = new MessageStruct(new byte[0]);
        // An int read from no bytes gives -1.
        Assert.Equal(-1, empty.getInt());

        MessageStruct three = new MessageStruct(new byte[] { 1, 2, 3 });
        // With three bytes it gives 0 and consumes none of them.
        Assert.Equal(0, three.getInt());
        Assert.Equal(3, three.getBytesLeft());

        MessageStruct bad = new MessageStruct();
        bad.writeInt(50);
        bad.writeByte(65);
        MessageStruct r = new MessageStruct(bad.getBytes());
        // The length 50 is read but only one byte follows, so the string comes back empty and that
        // byte stays unread.
        Assert.Equal(string.Empty, r.getString());
        Assert.Equal(1, r.getBytesLeft());
    }
}
