using System;

namespace Licensing.Components.Private
{
    /// <summary>
    /// An event wait handle that a licence object shares with the code it runs; nothing in the add-on creates one.
    /// </summary>
    internal sealed class SharedEventWaitHandle : IDisposable
    {
        public void Dispose()
        {
            // do nothing.
        }
    }
}
