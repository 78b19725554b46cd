using System;

namespace SmartCardLib
{
    /// <summary>
    /// The smart-card readers attached to this machine. Placeholder: reader access is not written yet,
    /// so it lists none.
    /// </summary>
    public class CardNative : IDisposable
    {
        /// <summary>
        /// Reader names, or null when no reader is attached.
        /// </summary>
        public string[] ListReaders()
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
