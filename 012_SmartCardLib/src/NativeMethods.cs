using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SmartCardLib
{
    /// <summary>
    /// The CryptoAPI (advapi32) functions and constants that CryptoAPI calls.
    /// </summary>
    internal static class NativeMethods
    {
        public const uint ERROR_NO_MORE_ITEMS = 259;

        public enum ProviderType : uint
        {
            PROV_RSA_FULL = 1
        }

        [Flags]
        public enum ContextFlags : uint
        {
            CRYPT_FIRST = 1,
            CRYPT_NEXT = 2,
            CRYPT_NEWKEYSET = 0x8,
            CRYPT_DELETEKEYSET = 0x10,
            CRYPT_DEFAULT_CONTAINER_OPTIONAL = 0x80,
            CRYPT_VERIFYCONTEXT = 0xF0000000
        }

        public enum ProviderParamType : uint
        {
            PP_ENUMCONTAINERS = 2,
            PP_CONTAINER = 6
        }

        public enum KeySpec : uint
        {
            AT_KEYEXCHANGE = 1
        }

        public enum KeyParameter : uint
        {
            KP_CERTIFICATE = 26
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, ProviderType dwProvType, ContextFlags dwFlags);

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool CryptGetProvParam(IntPtr hProv, ProviderParamType dwParam, StringBuilder pbData, ref uint dwDataLen, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptGenKey(IntPtr hProv, KeySpec Algid, uint dwFlags, ref IntPtr phKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDestroyKey(IntPtr hKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptGetUserKey(IntPtr hProv, KeySpec dwKeySpec, ref IntPtr phUserKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptSetKeyParam(IntPtr hKey, KeyParameter dwParam, byte[] pbData, uint dwFlags);
    }
}
