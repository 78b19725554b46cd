using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
namespace App.Licensing
{
    internal class ResourceMapTable
    {
        internal static readonly byte[] EmbeddedData = null;

        internal static readonly Dictionary<int, int> OffsetMap = null;

        internal readonly int Marker;
        static ResourceMapTable()
        {
            // A static constructor runs once per type, so the table is loaded and parsed a single
            // time before any member is used.
            if (EmbeddedData == null)
            {
                string resourceName = "SGFycHkuQmFzaWMq";
                byte[] nameBytes = Convert.FromBase64String(resourceName);
                // Only as many decoded bytes as ben.isr reports are turned into the resource name.
                resourceName = Encoding.UTF8.GetString(nameBytes, 0, (int)ben.isr(nameBytes));
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                EmbeddedData = StreamBuffers.ReadAll(97L, stream);
                OffsetMap = new Dictionary<int, int>();
                using (BinaryReader reader = new BinaryReader(new MemoryStream(EmbeddedData, false)))
                {
                    // Expected layout is an Int32 count, then count pairs of Int32 key and value.
                    // Data that is too short throws EndOfStreamException.
                    for (int count = reader.ReadInt32(), index = 0; index < count; index++)
                    {
                        int key = reader.ReadInt32();
                        int value = reader.ReadInt32();
                        // A repeated key keeps the last value read.
                        OffsetMap[key] = value;
                    }
                }
            }
        }

        #region Nested Class: ILReader
        public sealed class ILReader
        {
            private static OpCode[] oneByteOpCodes;

            private static OpCode[] twoByteOpCodes;

            private int position;

            private byte[] ilBytes;

            private DynamicILInfo dynamicILInfo;

            private Module module;

            private Type[] methodGenericArguments;

            private Type[] typeGenericArguments;
            static ILReader()
            {
                oneByteOpCodes = abx.gtb(256);
                twoByteOpCodes = abx.gtb(256);
                FieldInfo[] fields = Type.GetTypeFromHandle(bds.irg()).GetFields(BindingFlags.Static | BindingFlags.Public);
                int index = 0;
                while (index < (int)alf.hju(fields))
                {
                    FieldInfo field = fields[index];
                    OpCode opCode = cgg.ksg(field.GetValue(EmptyObjects.Value));
                    ushort value = (ushort)opCode.Value;
                    // Values below 256 are one-byte opcodes. Two-byte opcodes start with 0xFE and
                    // are stored by their second byte; for example, 0xFE01 goes in slot 1.
                    if (value < 256)
                    {
                        oneByteOpCodes[value] = opCode;
                    }
                    else if ((value & 65280) == 65024)
                    {
                        twoByteOpCodes[value & 255] = opCode;
                    }

                    index++;
                }
            }

            public ILReader(MethodBase method, byte[] ilBytes, DynamicILInfo dynamicILInfo)
            {
                this.dynamicILInfo = dynamicILInfo;
                this.ilBytes = ilBytes;
                // Reading starts at the first IL byte.
                position = 0;
                module = method.Module;
                if (bkr.jdx(method) == null)
                {
                    methodGenericArguments = method.GetGenericArguments();
                }
                else
                {
                    methodGenericArguments = SharedHolder163.Types;
                }

                // Methods with no declaring type, such as global module methods, take
                // SharedHolder163.Types instead.
                typeGenericArguments = method.DeclaringType == null ? SharedHolder163.Types : method.DeclaringType.GetGenericArguments();
            }
        }
        #endregion
    }
}
