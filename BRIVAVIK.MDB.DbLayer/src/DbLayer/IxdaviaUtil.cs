using System;
using System.Security.Cryptography;
using System.Text;

namespace BRIVAVIK.DbLayer
{
    public class IxdaviaUtil
    {
        /// <summary>
        /// The same input always gives the same GUID, so it can serve as a stable key across runs.
        /// </summary>
        public static Guid GetDeterministicGuid(string input)
        {
            //Add a custom string identifier
            string input2 = "ValvaVexSync-" + input;

            //Use input string to calculate MD5 hash
            MD5 md5 = new MD5CryptoServiceProvider();
            // Encoding.Default is the machine's ANSI code page, so non-ASCII input can hash
            // differently on other machines.
            byte[] inputBytes = System.Text.Encoding.Default.GetBytes(input2);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // The 16-byte MD5 digest fills the GUID directly, with no version bits set.
            return new Guid(hashBytes);
        }
    }
}
