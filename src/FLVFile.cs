/*
 * Copies FLV tags one at a time from a wrapped reader to a writer, shifting each timestamp by a
 * caller-supplied offset. It also provides big-endian read and write helpers for 8-, 24- and
 * 32-bit fields, and ReadTag uses these to decode and re-encode the tag header.
 */
using System.IO;

namespace FLVMerge {
    internal class FLVFile {
        private BinaryReader file;
        public FLVFile(BinaryReader br) {
            file = br;
        }

        /// <summary>
        /// Writes the low 24 bits most significant byte first, so 0x012345 becomes 01 23 45; bits
        /// above 24 are dropped.
        /// </summary>
        public void Write24(BinaryWriter bw, uint data) {
            byte[] b4=new byte[3];
            b4[2] =( byte)( data&255);
            b4[1] = (byte)((data>>8)&255);
            b4[0] = (byte)((data>>16)&255);
            bw.Write(b4, 0, 3);
        }
    
    
        public void Write8(BinaryWriter bw, uint data) {
            bw.Write((byte)data);
        }

        static public void Write32(BinaryWriter bw, uint data) {
            byte[] b4 = new byte[4];
            b4[3] = (byte)(data  & 255);
            b4[2] = (byte)((data >>8)&255);
            b4[1] = (byte)((data >> 16) & 255);
            b4[0] = (byte)((data >> 24) & 255);
            bw.Write(b4,0,4);
        }
        /// <summary>
        /// Returns the shifted timestamp; adding the offset wraps on uint overflow.
        /// </summary>
        public uint ReadTag(uint offset,BinaryWriter bw) {
            uint tagType =rbyte();
            uint DataSize =ReadBUInt24();
            uint Timestamp =ReadBUInt24();
            // The fourth timestamp byte holds bits 24 to 31, above the 24-bit field.
            Timestamp |=rbyte()<<24;
            uint streamID=ReadBUInt24();
            byte[] data = file.ReadBytes((int)DataSize);
            Timestamp += offset;
            Write8(bw,tagType);
            Write24(bw,DataSize);
            Write24(bw,Timestamp);
            // The byte cast in Write8 keeps only those upper bits.
            Write8(bw,Timestamp>>24);
            Write24(bw,streamID);
            bw.Write(data);
            return Timestamp;

        }

                public uint ReadBUInt24() {
            byte[] data = new byte[3];
            data[2] = file.ReadByte();
            data[1] = file.ReadByte();
            data[0] = file.ReadByte();
            // Bytes read as AA BB CC give 0xAABBCC.
            return (uint)(data[0] | (data[1] << 8) | (data[2] << 16));
        }

        public uint ReadBUint32() {
            byte[] data = new byte[4];
            data[3] = file.ReadByte();
            data[2] = file.ReadByte();
            data[1] = file.ReadByte();
            data[0] = file.ReadByte();

            return (uint)(data[0] | (data[1] << 8) | (data[2] << 16) | (data[3] << 24));
        }
        public uint rbyte() {
            return file.ReadByte();
        }
    }
}
