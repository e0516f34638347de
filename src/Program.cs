using System;
using System.IO;

namespace FLVMerge {
    class Program {
        static void Main(string[] args) {

            uint offset = 0;
            uint PreviousTagSize=0;
            BinaryWriter w = new BinaryWriter(new FileStream("merge.flv", FileMode.Create));
            // FLV file header, 9 bytes long, matching the 9 bytes skipped in each input.
            w.Write( new byte[]{0x46,0x4C,0x56,0x1,
                0x5,0,0,0,
                0x09
                });
            foreach (string filename in args) {
                BinaryReader r = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
                // Assumes every input header is exactly 9 bytes.
                r.BaseStream.Seek(9, SeekOrigin.Begin);
                FLVFile flvR = new FLVFile(r);
                uint last=0;
                while (r.BaseStream.Position < r.BaseStream.Length) {
                    uint size = flvR.ReadBUint32();
                    // No tag's size is 0: a later file's leading size of 0 keeps the last size read.
                    if(size!=0) {
                        PreviousTagSize = size;
                    }
                    FLVFile.Write32(w, PreviousTagSize);
                    if(r.BaseStream.Position<r.BaseStream.Length) {
                        Console.Write("pretag:{0}", PreviousTagSize);
                        last=flvR.ReadTag(offset,w);
                    }
                    else {
                        w.Flush();
                        // This back-up makes the next file's leading size land over the trailing
                        // size just written, which it keeps.
                        w.BaseStream.Seek(-4, SeekOrigin.Current);
                    }
                }
                r.Close();
                // The next file's timestamps start from this file's last timestamp.
                offset = last;
            }
            // Writes the last size read as the trailing size of the output.
            FLVFile.Write32(w, PreviousTagSize);
            w.Close();
        }
    }
}
