using System;
using _Licensing = Licensing.Components;

namespace App.Licensing
{
    /// <summary>
    /// The method half of LicenseIdentifier.
    /// </summary>
    internal sealed partial class LicenseIdentifier
    {
        #region Private Methods
        /// <summary>
        /// Replaces the shared wait handle; with dispose set, a different old handle is disposed.
        /// </summary>
        private void SetSharedEventWaitHandle(
            _Licensing.Private.SharedEventWaitHandle waitHandle, /* in */
            bool dispose                                         /* in */
            )
        {
            lock (syncRoot)
            {
                if (dispose && (this.waitHandle != null) &&
                    !Object.ReferenceEquals(this.waitHandle, waitHandle))
                {
                    this.waitHandle.Dispose();
                }

                this.waitHandle = waitHandle;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Releases the rule set, when it holds anything to release, and then drops it.
        /// </summary>
        private void DisposeRules()
        {
            lock (syncRoot)
            {
                IDisposable disposable = rules as IDisposable;

                if (disposable != null)
                    disposable.Dispose();

                rules = RuleSetHolder.RuleSetProvider;
            }
        }
        #endregion
    }
}
