// Stand-in for the CryptoAPI functions (advapi32 with the card's CSP; neither card nor CryptoAPI is here) that
// CryptoAPI calls, in managed code. A reader is one CardNative lists; its key containers are listed in a file of
// its own, <ApplicationData>/.mono/smartcards/<reader>, and their keys kept in Mono's key store under the
// container's name. A certificate written to a container goes into the user's My store with the container's
// private key. Failures set the last Win32 error, as advapi32 does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SmartCardLib
{
    internal static class NativeMethods
    {
        public const uint ERROR_NO_MORE_ITEMS = 259;
        private const int ERROR_INVALID_HANDLE = 6;
        private const int NTE_NO_KEY = unchecked((int)0x8009000D);
        private const int NTE_EXISTS = unchecked((int)0x8009000F);
        private const int NTE_BAD_PUBLIC_KEY = unchecked((int)0x80090015);
        private const int NTE_BAD_KEYSET = unchecked((int)0x80090016);
        private const int SCARD_E_UNKNOWN_READER = unchecked((int)0x80100009);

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

        /// <summary>What a provider or key handle stands for: a reader, one of its containers (or none) and the enumeration position.</summary>
        private class Context
        {
            public string Reader;
            public string Container;
            public string Provider;
            public int NextContainer;
        }

        private static readonly Dictionary<IntPtr, Context> Handles = new Dictionary<IntPtr, Context>();
        private static int _lastHandle;

        private static string ReadersFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "smartcards");

        /// <summary>
        /// pszContainer is \\.\reader\container, or \\.\reader\ for the reader alone (a new container is then
        /// named by the provider), or a bare container name, looked for on every reader.
        /// </summary>
        public static bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, ProviderType dwProvType, ContextFlags dwFlags)
        {
            string reader = null;
            string container = pszContainer ?? "";
            if (container.StartsWith(@"\\.\"))
            {
                int end = container.IndexOf('\\', 4);
                reader = end < 0 ? container.Substring(4) : container.Substring(4, end - 4);
                container = end < 0 ? "" : container.Substring(end + 1);
                if (!(new CardNative().ListReaders() ?? new string[0]).Contains(reader))
                    return Fail(SCARD_E_UNKNOWN_READER);
            }
            else if (Directory.Exists(ReadersFolder))
            {
                reader = Directory.GetFiles(ReadersFolder).Where(x => File.ReadAllLines(x).Contains(container)).Select(Path.GetFileName).FirstOrDefault();
            }
            if (reader == null)
                return Fail(NTE_BAD_KEYSET);

            List<string> containers = Containers(reader);
            bool exists = containers.Contains(container);
            if ((dwFlags & ContextFlags.CRYPT_NEWKEYSET) != 0)
            {
                if (container.Length == 0)
                    container = Guid.NewGuid().ToString("B");
                else if (exists)
                    return Fail(NTE_EXISTS);
                containers.Add(container);
                Save(reader, containers);
            }
            else if (container.Length > 0 && !exists)
                return Fail(NTE_BAD_KEYSET);

            var context = new Context { Reader = reader, Container = container, Provider = pszProvider };
            if ((dwFlags & ContextFlags.CRYPT_DELETEKEYSET) != 0)
            {
                try
                {
                    using (var key = OpenKey(context))
                    {
                        key.PersistKeyInCsp = false;
                    }
                }
                catch (CryptographicException)
                {
                    // no key was generated in the container
                }
                containers.Remove(container);
                Save(reader, containers);
                hProv = IntPtr.Zero;
            }
            else
            {
                hProv = NewHandle(context);
            }
            return true;
        }

        /// <summary>
        /// PP_CONTAINER gives the container's name; PP_ENUMCONTAINERS the reader's containers one by one from
        /// CRYPT_FIRST, or with no buffer the size the longest name needs.
        /// </summary>
        public static bool CryptGetProvParam(IntPtr hProv, ProviderParamType dwParam, StringBuilder pbData, ref uint dwDataLen, uint dwFlags)
        {
            if (!Handles.TryGetValue(hProv, out Context context))
                return Fail(ERROR_INVALID_HANDLE);

            string value = context.Container;
            if (dwParam == ProviderParamType.PP_ENUMCONTAINERS)
            {
                List<string> containers = Containers(context.Reader);
                if (pbData == null)
                {
                    dwDataLen = (uint)containers.Select(x => x.Length + 1).DefaultIfEmpty(1).Max();
                    return true;
                }
                if ((dwFlags & (uint)ContextFlags.CRYPT_FIRST) != 0)
                    context.NextContainer = 0;
                if (context.NextContainer >= containers.Count)
                    return Fail((int)ERROR_NO_MORE_ITEMS);
                value = containers[context.NextContainer++];
            }
            pbData?.Clear().Append(value);
            dwDataLen = (uint)value.Length + 1;
            return true;
        }

        /// <summary>
        /// The key pair is generated into Mono's key store under the container's name; the key size is the
        /// upper 16 bits of dwFlags. Mono's store cannot give a certificate a private key one of whose parameters
        /// begins with a zero byte (its certificate then shows no key), so such a pair is dropped and made again.
        /// </summary>
        public static bool CryptGenKey(IntPtr hProv, KeySpec Algid, uint dwFlags, ref IntPtr phKey)
        {
            if (!Handles.TryGetValue(hProv, out Context context) || context.Container.Length == 0)
                return Fail(NTE_BAD_KEYSET);

            bool usable = false;
            while (!usable)
            {
                using (var key = new RSACryptoServiceProvider((int)(dwFlags >> 16), Parameters(context)))
                {
                    RSAParameters p = key.ExportParameters(true);
                    usable = new[] { p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ }.All(x => x[0] != 0);
                    key.PersistKeyInCsp = usable;
                }
            }
            phKey = NewHandle(context);
            return true;
        }

        public static bool CryptDestroyKey(IntPtr hKey)
        {
            return Handles.Remove(hKey) || Fail(ERROR_INVALID_HANDLE);
        }

        public static bool CryptReleaseContext(IntPtr hProv, uint dwFlags)
        {
            return Handles.Remove(hProv) || Fail(ERROR_INVALID_HANDLE);
        }

        public static bool CryptGetUserKey(IntPtr hProv, KeySpec dwKeySpec, ref IntPtr phUserKey)
        {
            if (!Handles.TryGetValue(hProv, out Context context))
                return Fail(ERROR_INVALID_HANDLE);
            try
            {
                OpenKey(context).Dispose();
            }
            catch (CryptographicException)
            {
                return Fail(NTE_NO_KEY);
            }
            phUserKey = NewHandle(context);
            return true;
        }

        /// <summary>
        /// KP_CERTIFICATE: the certificate of the container's key goes into the user's My store, its private key
        /// into Mono's key store under the hex of Mono's certificate hash, where Mono's store looks for it.
        /// </summary>
        public static bool CryptSetKeyParam(IntPtr hKey, KeyParameter dwParam, byte[] pbData, uint dwFlags)
        {
            if (!Handles.TryGetValue(hKey, out Context context))
                return Fail(ERROR_INVALID_HANDLE);

            var certificate = new X509Certificate2(pbData);
            using (var key = OpenKey(context))
            {
                if (certificate.PublicKey.Key.ToXmlString(false) != key.ToXmlString(false))
                    return Fail(NTE_BAD_PUBLIC_KEY);

                object monoCertificate = Activator.CreateInstance(Type.GetType("Mono.Security.X509.X509Certificate, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756", true), pbData);
                byte[] hash = (byte[])monoCertificate.GetType().GetProperty("Hash").GetValue(monoCertificate);
                using (var storeKey = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = BitConverter.ToString(hash).Replace("-", "") }))
                {
                    storeKey.ImportParameters(key.ExportParameters(true));
                    storeKey.PersistKeyInCsp = true;
                }
            }
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
            }
            return true;
        }

        private static List<string> Containers(string reader)
        {
            string file = Path.Combine(ReadersFolder, reader);
            return File.Exists(file) ? File.ReadAllLines(file).ToList() : new List<string>();
        }

        private static void Save(string reader, List<string> containers)
        {
            Directory.CreateDirectory(ReadersFolder);
            File.WriteAllLines(Path.Combine(ReadersFolder, reader), containers);
        }

        private static CspParameters Parameters(Context context)
        {
            return new CspParameters((int)ProviderType.PROV_RSA_FULL, context.Provider, context.Container);
        }

        private static RSACryptoServiceProvider OpenKey(Context context)
        {
            CspParameters parameters = Parameters(context);
            parameters.Flags = CspProviderFlags.UseExistingKey;
            return new RSACryptoServiceProvider(parameters);
        }

        private static IntPtr NewHandle(Context context)
        {
            var handle = new IntPtr(++_lastHandle);
            Handles[handle] = context;
            return handle;
        }

        /// <summary>Sets the last Win32 error (Mono's own setter; Marshal has no public one in .NET Framework) and returns false.</summary>
        private static bool Fail(int error)
        {
            typeof(Marshal).GetMethod("SetLastWin32Error", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { error });
            return false;
        }
    }
}
