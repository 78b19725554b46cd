using System;
using System.Threading;

namespace Licensing.Components.Private
{
    /// <summary>
    /// An event wait handle that a licence object shares with the code it runs; disposing it closes the event.
    /// </summary>
    internal sealed class SharedEventWaitHandle : IDisposable
    {
        private EventWaitHandle waitHandle;

        public SharedEventWaitHandle(
            EventWaitHandle waitHandle /* in */
            )
        {
            this.waitHandle = waitHandle;
        }

        public void Dispose()
        {
            if (waitHandle != null)
            {
                waitHandle.Close();
                waitHandle = null;
            }
        }
    }
}
