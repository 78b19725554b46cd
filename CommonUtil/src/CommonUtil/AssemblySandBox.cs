using System;
using System.IO;
using System.Reflection;

namespace CommonUtil
{
    /// <summary>
    /// Loads an assembly into an application domain of its own, so that reading its resources
    /// leaves nothing loaded here; Dispose unloads the domain.
    /// </summary>
    public sealed class AssemblySandBox : IDisposable
    {
        private AppDomain _domain;
        private readonly Loader _loader;

        public AssemblySandBox(string appDomainName)
        {
            _domain = AppDomain.CreateDomain(appDomainName, null,
                new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(Loader).Assembly.Location) });
            _loader = (Loader)_domain.CreateInstanceAndUnwrap(typeof(Loader).Assembly.FullName, typeof(Loader).FullName);
        }

        /// <summary>
        /// False when the file does not exist.
        /// </summary>
        public bool LoadAssembly(string path)
        {
            return _loader.Load(path);
        }

        /// <summary>
        /// A copy of the manifest resource, or null when the loaded assembly has no such resource.
        /// </summary>
        public Stream GetResourceStream(string manifestResourceName)
        {
            byte[] data = _loader.GetResource(manifestResourceName);
            return data == null ? null : new MemoryStream(data);
        }

        public void Dispose()
        {
            if (_domain == null) return;
            AppDomain.Unload(_domain);
            _domain = null;
        }

        internal sealed class Loader : MarshalByRefObject
        {
            private Assembly _assembly;

            public bool Load(string path)
            {
                if (!File.Exists(path)) return false;
                _assembly = Assembly.LoadFrom(path);
                return true;
            }

            public byte[] GetResource(string manifestResourceName)
            {
                using (Stream stream = _assembly.GetManifestResourceStream(manifestResourceName))
                {
                    if (stream == null) return null;
                    using (var memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        return memoryStream.ToArray();
                    }
                }
            }
        }
    }
}
