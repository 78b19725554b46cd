using System;
using System.Globalization;
using Eagle._Components.Public;
using Eagle._Interfaces.Public;

namespace App.Licensing
{
    /// <summary>
    /// Base of the licence objects. It keeps what the object was created for (client data,
    /// interpreter, plug-in, tag, policy type and execution policy) and its culture, and carries the
    /// dispose pattern: after Dispose, every member that checks refuses with ObjectDisposedException.
    /// As an IClientContext, a licence object can itself be the client data of a command.
    /// </summary>
    internal abstract class LicenseObjectBase : IClientContext, SandboxInterpreter
    {
        #region Private Data
        /// <summary>
        /// Guards every field below except disposed. It is readonly and never cleared, so Dispose
        /// can still lock on it after nulling the others.
        /// </summary>
        private readonly object syncRoot = new object();
        private object clientData;
        private Interpreter interpreter;
        private IPlugin plugin;
        private string tag;
        private PolicyType? policyType;
        private ExecutionPolicy? executionPolicy;
        private CultureInfo cultureInfo;
        private bool disposed;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Protected Constructors
        protected LicenseObjectBase(
            object clientData,                  /* in */
            Interpreter interpreter,            /* in */
            IPlugin plugin,                     /* in */
            string tag,                         /* in */
            PolicyType? policyType,             /* in */
            ExecutionPolicy? executionPolicy    /* in */
            )
        {
            this.clientData = clientData;
            this.interpreter = interpreter;
            this.plugin = plugin;
            this.tag = tag;
            this.policyType = policyType;
            this.executionPolicy = executionPolicy;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Properties
        public object ClientData
        {
            // The disposed check runs before the lock, so after Dispose this throws
            // ObjectDisposedException instead of returning the nulled field.
            get { CheckDisposed(); lock (syncRoot) { return clientData; } }
        }

        ///////////////////////////////////////////////////////////////////////

        public PolicyType? PolicyType
        {
            get { CheckDisposed(); lock (syncRoot) { return policyType; } }
        }

        ///////////////////////////////////////////////////////////////////////

        public ExecutionPolicy? ExecutionPolicy
        {
            get { CheckDisposed(); lock (syncRoot) { return executionPolicy; } }
        }

        ///////////////////////////////////////////////////////////////////////

        public CultureInfo CultureInfo
        {
            // Null until SetCultureInfo is called, because the constructor takes no culture.
            get { CheckDisposed(); lock (syncRoot) { return cultureInfo; } }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Methods
        public void SetCultureInfo(
            CultureInfo cultureInfo /* in */
            )
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // Null is accepted and simply clears the culture.
                this.cultureInfo = cultureInfo;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public Interpreter GetInterpreter()
        {
            CheckDisposed();

            lock (syncRoot)
            {
                return interpreter;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public IPlugin GetPlugin()
        {
            CheckDisposed();

            lock (syncRoot)
            {
                return plugin;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The tag the object was created with.
        /// </summary>
        public string GetDomainName()
        {
            // Null when the object was created without a tag.
            CheckDisposed();

            lock (syncRoot)
            {
                return tag;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region SandboxInterpreter Members
        Interpreter SandboxInterpreter.Interpreter
        {
            // Goes through GetInterpreter so that this view of the object also throws after
            // Dispose.
            get { return GetInterpreter(); }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region IClientContext Members
        /// <summary>
        /// Permissions come from a verified licence. This build holds no licence verification, so
        /// none is granted.
        /// </summary>
        public bool CheckPermission(
            string name /* in */
            )
        {
            CheckDisposed();
            // Always false for any name, null included, but a disposed object still throws first.
            return false;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region IDisposable "Pattern" Members
        protected void CheckDisposed()
        {
            // GetType().Name puts the derived class's name in the exception, not this base name.
            if (disposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        ///////////////////////////////////////////////////////////////////////

        protected virtual void Dispose(
            bool disposing /* in */
            )
        {
            if (!disposed)
            {
                // Only an explicit Dispose clears the references. A call with false just marks the
                // object disposed.
                if (disposing)
                {
                    lock (syncRoot)
                    {
                        clientData = null;
                        interpreter = null;
                        plugin = null;
                        tag = null;
                        policyType = null;
                        executionPolicy = null;
                        cultureInfo = null;
                    }
                }

                // Set on both paths, so every checked member refuses from now on, and a second
                // Dispose does nothing.
                disposed = true;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public void Dispose()
        {
            Dispose(true);
            // Keeps a finalizer that a derived class declares from running again after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// A licence object seen as the interpreter it was created for (the sandbox commands read it
    /// so).
    /// </summary>
    internal interface SandboxInterpreter
    {
        Interpreter Interpreter { get; }
    }
}
