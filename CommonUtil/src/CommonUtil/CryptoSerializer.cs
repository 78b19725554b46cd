/*
 * Writes an object graph to a file as BinaryFormatter output passed through a DES encryptor, and
 * reads it back through the matching decryptor. Both methods set the key and IV from the same two
 * ASCII constants, so a file is readable by Deserialize only while those constants are unchanged.
 * The optional assembly style is applied to the formatter on each side.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

namespace CommonUtil
{
    public class CryptoSerializer
    {
        /// <summary>
        /// DES takes an 8-byte key and IV, and ASCII gives one byte per character, so assigning
        /// DES.Key or DES.IV throws if either constant changes length.
        /// </summary>
        private const string DES_Key = "DESKEY__"; //exactly 8 caracters!!
        private const string DES_IV = "DES_IV__";


        public static void Serialize(string filename, Object data, FormatterAssemblyStyle? assemblyFormat = null)
        {
            // Null data writes nothing, so no existing file is created or truncated.
            if (data == null) return;

            BinaryFormatter bf = new BinaryFormatter();
            if (assemblyFormat.HasValue) bf.AssemblyFormat = assemblyFormat.Value;

            using (FileStream fileStream = new FileStream(filename, FileMode.Create))
            using (DESCryptoServiceProvider DES = new DESCryptoServiceProvider())
            {
                DES.Key = Encoding.ASCII.GetBytes(DES_Key);
                DES.IV = Encoding.ASCII.GetBytes(DES_IV);
                // Disposing the CryptoStream at the end of this block flushes the final padded DES
                // block; the file is incomplete until then.
                using (var cryptoStream = new CryptoStream(fileStream, DES.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    bf.Serialize(cryptoStream, data);
                }
            }
        }

        public static Object Deserialize(string filename, FormatterAssemblyStyle? assemblyFormat = null)
        {

            Object result = null;

            // A missing file yields null rather than an exception.
            if (File.Exists(filename))
            {
                using (FileStream fileStream = new FileStream(filename, FileMode.Open))
                using (DESCryptoServiceProvider DES = new DESCryptoServiceProvider())
                {
                    DES.Key = Encoding.ASCII.GetBytes(DES_Key);
                    DES.IV = Encoding.ASCII.GetBytes(DES_IV);
                    using (var cryptoStream = new CryptoStream(fileStream, DES.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        if (assemblyFormat.HasValue) binaryFormatter.AssemblyFormat = assemblyFormat.Value;
                        result = binaryFormatter.Deserialize(cryptoStream);
                    }
                }
            }
            return result;
        }
    }
}
