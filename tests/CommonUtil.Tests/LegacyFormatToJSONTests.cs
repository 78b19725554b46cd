using System;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    public class LegacyFormatToJSONTests
    {
        /// <summary>
        /// Pack = 1 gives 4 + 2 + 6 = 12 bytes with no padding, matching the record array. Id is at
        /// offset 0, Level at 4 and Ear at 6.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct LegacyRecord
        {
            public int Id;
            public short Level;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string Ear;
        }

        [Fact]
        public void LegacyRecordBecomesJson()
        {
            byte[] record = new byte[12];
            BitConverter.GetBytes(4711).CopyTo(record, 0);
            BitConverter.GetBytes((short)-10).CopyTo(record, 4);
            // Ear holds 6 bytes; the two zero bytes after "Left" end the string.
            new byte[] { (byte)'L', (byte)'e', (byte)'f', (byte)'t' }.CopyTo(record, 6);

            JObject json = JObject.Parse(LegacyFormatToJSON.ToJSON<LegacyRecord>(record));
            Assert.Equal(4711, (int)json["Id"]);
            Assert.Equal(-10, (int)json["Level"]);
            Assert.Equal("Left", (string)json["Ear"]);
            Assert.Equal(4711, LegacyFormatToJSON.ReadStruct<LegacyRecord>(record).Id);

            using (var temp = new TempFolder())
            {
                // A short file: the missing bytes read as zeros.
                string file = Path.Combine(temp.Path, "record.bin");
                // Two bytes { 1, 0 } read as Id 1 little-endian; Level and Ear come out zero.
                File.WriteAllBytes(file, new byte[] { 1, 0 });
                Assert.Equal(1, (int)JObject.Parse(LegacyFormatToJSON.ToJSON<LegacyRecord>(file))["Id"]);
            }
        }
    }
}
