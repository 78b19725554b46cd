// Stand-in for the PC/SC reader list (winscard; no card reader here): the readers are the slots of the
// PKCS#11 module eps2003csp11.dll (SoftHSM2 under the vendor's module name) that hold an initialised token,
// each named by its slot description, the name CryptoAPI finds a reader's token by.
using System;
using System.Linq;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace SmartCardLib
{
    public class CardNative : IDisposable
    {
        /// <summary>
        /// Reader names, or null when no reader holds a token.
        /// </summary>
        public string[] ListReaders()
        {
            var factories = new Pkcs11InteropFactories();
            using (IPkcs11Library library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, "eps2003csp11.dll", AppType.SingleThreaded))
            {
                string[] readers = library.GetSlotList(SlotsType.WithTokenPresent)
                    .Where(x => x.GetTokenInfo().TokenFlags.TokenInitialized)
                    .Select(x => x.GetSlotInfo().SlotDescription).ToArray();
                return readers.Length > 0 ? readers : null;
            }
        }

        public void Dispose()
        {
        }
    }
}
