using UnityEngine;
using System;
using System.Text;

namespace Network {
    //auto expanding array.
    public class MessageStruct {
        //this is the bit that houses everything.
        private byte[] _bytes;
        private int index;

        #region constructorsAndEverything
        public MessageStruct() {
            _bytes = new byte[0];//don't bother preallocating. we auto expand anyway.
        }

        /// <summary>
        /// Wraps the given array for reading. index starts at 0.
        /// </summary>
        public MessageStruct(byte[] byteArray) {
            _bytes = byteArray;
        }

        /// <summary>
        /// Copies the whole buffer on every append, so building a message is quadratic in its size.
        /// </summary>
        private void addToArray(byte[] addMe) {
            byte[] buf = new byte[_bytes.Length + addMe.Length];
            //this is not as ominous as it looks.
            //all it does is shove new data on the end.
            Buffer.BlockCopy(_bytes, 0, buf, 0, _bytes.Length); //block 1 is all the old data
            Buffer.BlockCopy(addMe, 0, buf, _bytes.Length, addMe.Length);// block two is the new data
            _bytes = buf;//and whamo we've jsut added data.
        }

        /// <summary>
        /// Moves index by (bytes left - ind). Example: length 10, index 2, ind 3 gives index 7,
        /// which leaves 3 bytes to read.
        /// </summary>
        public void setIndex(int ind) {
            index += (getBytesLeft()) - ind;
        }
        #endregion //constructorsAndEverything

        #region Write
        //THESE ARE THE WRITE OPS

        public void writeBytes(byte[] data) {//bytes get their own function because they're special.
            addToArray(data);
        }

        public void writeBytes(MessageStruct data) {//bytes get their own function because they're special.
            addToArray(data._bytes);
        }

        public void writeByte(byte data) {
            //since we've no way to append a byte, we put it in as an array.
            byte[] oneByte = new byte[1];
            oneByte[0] = data;
            addToArray(oneByte);
        }

        public void writeBool(bool data) {
            addToArray(BitConverter.GetBytes(data));
        }

        public void writeShort(short data) {
            addToArray(BitConverter.GetBytes(data));
        }

        public void writeInt(int data) {
            addToArray(BitConverter.GetBytes(data));
        }
        public void writeLong(long data) {
            addToArray(BitConverter.GetBytes(data));
        }

        public void writeChar(char data) {
            // One byte, as getChar reads it.
            addToArray(new byte[] { (byte)data });
        }

        public void writeString(string data) {
            // The prefix is the UTF-8 byte count, as getString reads it.
            UTF8Encoding ue = new UTF8Encoding();
            byte[] result = ue.GetBytes(data);
            writeInt(result.Length);//this is needed for network ops
            addToArray(result);//do it directly.
        }

        public void writeFloat(float data) {
            addToArray(BitConverter.GetBytes(data));
        }

        public void writeDouble(double data) {
            addToArray(BitConverter.GetBytes(data));
        }
        #endregion
        #region Read

        public int getLength() {
            return _bytes.Length;
        }

        public int getBytesLeft() {
            return _bytes.Length - index;
        }

        public byte getByte() {
            byte temp = _bytes[index];
            index++;
            return temp;
        }

        public bool getBool() {
            bool nextVal = BitConverter.ToBoolean(_bytes, index);
            index++;//1 8bit.
            return nextVal;
        }

        public short getShort() {
            // A short read that runs past the end gives 0 and leaves index where it was.
            if (index + 1 >= _bytes.Length) return 0x0;
            short nextVal = BitConverter.ToInt16(_bytes, index);
            index += 2;//2*8bit short
            return nextVal;
        }

        public int getInt() {
            // -1 means the buffer is used up. 0 means fewer than 4 bytes are left. In both cases
            // index does not move.
            if (index >= _bytes.Length) return -1;
            if (index + 3 >= _bytes.Length) return 0x0;

            int nextVal = BitConverter.ToInt32(_bytes, index);
            index += 4;//32bit int
            return nextVal;
        }
        public long getLong() {
            if (index + 7 >= _bytes.Length) return 0x0;
            long nextVal = BitConverter.ToInt64(_bytes, index);
            index += 8;//64bit long
            return nextVal;
        }
        public char getChar() {
            char nextVal = (char)_bytes[index];
            index += 1;//1*8bit char
            return nextVal;
        }
        public char getChar(byte _byte) {
            char nextVal = (char)_byte;
            return nextVal;
        }

        public string getString() {
            int arrLen = getInt();
            // A length that is zero, negative or larger than the bytes left gives an empty string,
            // and only the 4 prefix bytes are used up.
            if (arrLen <= 0 || arrLen > getBytesLeft()) return string.Empty;
            byte[] x = new byte[arrLen];
            for (int i = 0; i < arrLen; i++) {
                x[i] = getByte();
            }
            UTF8Encoding u8 = new UTF8Encoding();
            String retVal = u8.GetString(x);
            return retVal;
        }

        public float getFloat() {
            if (index + 3 >= _bytes.Length) return 0.0f;
            float nextVal = BitConverter.ToSingle(_bytes, index);
            index += 4;//32bit float
            return nextVal;
        }
        public double getDouble() {
            if (index + 7 >= _bytes.Length) return 0.0f;
            double nextVal = BitConverter.ToDouble(_bytes, index);
            index += 8;//64bit double
            return nextVal;
        }

        /// <summary>
        /// Returns the buffer itself, not a copy.
        /// </summary>
        public byte[] getBytes() {
            return _bytes;
        }
        #endregion //READ
    }
}
