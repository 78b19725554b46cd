using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;
using System.IO;
using static log4net.l;

namespace PRIVEVEX.Noah.CommonUtil
{
    public static class LegacyFormatToJSON
    {
        /// <summary>
        /// Reads the struct.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        public static T ReadStruct<T>(byte[] bytes)
        {
            // The size is computed but never used here. A byte array shorter than the marshalled
            // size of T makes PtrToStructure read past the array.
            var size = Marshal.SizeOf(typeof(T));
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            T data = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            // The pin must last until PtrToStructure has copied the data into the managed value.
            // An exception thrown by PtrToStructure skips Free and leaves the array pinned.
            handle.Free();
            return data;
        }

        /// <summary>
        /// Converts to json.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="legacyFormat">The legacy format.</param>
        /// <returns></returns>
        public static string ToJSON<T>(byte[] legacyFormat)
        {
            // The logged size is the marshalled layout size of T, not the length of the input
            // array.
            log.DebugFormat("LegacyFormatToJSON.ToJSON: Type {0} converted from legacy format, size {1} bytes", typeof(T), Marshal.SizeOf(typeof(T)));
            //convert the bytes into the struct type we expect
            GCHandle handle = GCHandle.Alloc(legacyFormat, GCHandleType.Pinned);
            // The bytes must follow T's exact StructLayout, including packing and field order.
            // Otherwise fields come out shifted or garbled rather than failing.
            T data = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();

            //return the serialized version of that structure
            return JsonConvert.SerializeObject(data, Formatting.Indented);
        }

        /// <summary>
        /// Converts the legacy format to json.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static string ToJSON<T>(string filePath)
        {
            using (var f = File.OpenRead(filePath))
            {
                // Exactly one record of the marshalled size of T is read from the start of the
                // file, and any trailing bytes are ignored.
                var buffer = new byte[Marshal.SizeOf(typeof(T))];

                for (int n = 0; n < buffer.Length;)
                {
                    // Stream.Read may return fewer bytes than requested, so the loop keeps reading
                    // until the buffer is full or end of file.
                    int read = f.Read(buffer, n, buffer.Length - n);
                    // A file shorter than the record leaves the rest of the buffer as zeros, and
                    // those zeros are converted as if they were data.
                    if (read == 0)
                        break;
                    n += read;
                }

                return ToJSON<T>(buffer);
            }
        }
    }
}
