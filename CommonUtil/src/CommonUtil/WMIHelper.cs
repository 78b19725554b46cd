using System;
using System.Collections.Generic;
using System.Management;
using System.Linq;
using System.ServiceProcess;


namespace CommonUtil
{
    public class WMIHelper : IDisposable
    {
        /// <summary>
        /// Every query method checks this controller's status first and returns null when the
        /// management service is not running.
        /// </summary>
        private readonly ServiceController _sc = new ServiceController("winmgmt");
        private ManagementObjectSearcher _ms;
        private bool _disposed;

        public WMIHelper() {}

        public WMIHelper(string wmiQuery)
        {
            SetWMIQuery(wmiQuery);
        }

        /// <summary>
        /// Checks whether the WMI service is running
        /// </summary>
        /// <returns>Whether the WMI service is running</returns>
        public bool IsWMIServiceRunnning()
        {
            return _sc.Status == ServiceControllerStatus.Running;
        }

        /// <summary>
        /// Gets the WMI service status
        /// </summary>
        /// <returns>The WMI service status</returns>
        public ServiceControllerStatus GetWMIServiceStatus()
        {
            return _sc.Status;
        }

        /// <summary>
        /// Sets the WMI query
        /// </summary>
        public void SetWMIQuery(string wmiQuery)
        {
            // The first call creates the searcher; later calls only replace its query text, so the
            // indexer and any defaulted query use the latest one.
            if (_ms == null)
                _ms = new ManagementObjectSearcher(wmiQuery);
            else
                _ms.Query.QueryString = wmiQuery;
        }

        /// <summary>
        /// Gets a specific WMI property value
        /// </summary>
        /// <param name="propertyName">The WMI property name</param>
        /// <returns>The corresponding WMI query property value</returns>
        public object this[string propertyName]
        {
            // Returns the named property of the first instance only. It yields null when the
            // service is not running, nothing matches, or the query throws ManagementException. A
            // query must have been set beforehand.
            get
            {
                try
                {
                    if (_sc.Status != ServiceControllerStatus.Running)
                        return null;

                    using (ManagementObjectCollection mobjects = _ms.Get())
                    {
                        foreach (ManagementObject mobject in mobjects)
                        {
                            // Each object is disposed as it is visited, including when the return
                            // leaves the loop early.
                            using (mobject)
                            {
                                foreach (PropertyData property in mobject.Properties)
                                {
                                    if (property.Name != propertyName)
                                        continue;

                                    return property.Value;
                                }
                            }
                        }
                    }
                }
                catch (ManagementException)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a specific property across all instances of the specified WMI class
        /// </summary>
        /// <param name="propertyName">The WMI property name</param>
        /// <param name="wmiQuery">The WMI query</param>
        /// <returns>A List of Dictionary objects containing the propery name and its value across all instances of the specified WMI class</returns>
        public List<Dictionary<string, object>> GetWMIProperty(string propertyName, string wmiQuery = null)
        {
            var WMIProperties = new List<Dictionary<string, object>>();
            try
            {
                // Null here means the service is not running, while an empty list means no
                // instance had the property or the query failed.
                if (_sc.Status != ServiceControllerStatus.Running)
                    return null;

                // A separate searcher leaves the shared query untouched. A null query falls back
                // to the shared one, so one must have been set.
                using (var ms = new ManagementObjectSearcher(wmiQuery ?? _ms.Query.QueryString))
                {
                    foreach (ManagementObject mo in ms.Get())
                    {
                        var WMIProperty = new Dictionary<string, object>();
                        using (mo)
                        {
                            foreach (PropertyData property in mo.Properties)
                            {
                                if (property.Name != propertyName)
                                    continue;

                                WMIProperty.Add(property.Name, property.Value);
                            }
                        }

                        // Instances without the property are skipped, so list positions need not
                        // match instance positions.
                        if (WMIProperty.Count > 0)
                            WMIProperties.Add(WMIProperty);
                    }
                }
            }
            catch (ManagementException)
            {
            }

            return WMIProperties;
        }

        /// <summary>
        /// Gets a all or specific properties across all instances of the specified WMI class
        /// </summary>
        /// <param name="properties">The WMI property names or null for all WMI properties in the class</param>
        /// <param name="wmiQuery">The WMI query</param>
        /// <returns>A List of Dictionary objects containing the propery name and its value across all instances of the specified WMI class</returns>
        public List<Dictionary<string, object>> GetWMIProperties(string[] properties, string wmiQuery = null)
        {
            var WMIProperties = new List<Dictionary<string, object>>();
            try
            {
                // Same null-versus-empty rule as GetWMIProperty.
                if (_sc.Status != ServiceControllerStatus.Running)
                    return null;

                using (var ms = new ManagementObjectSearcher(wmiQuery ?? _ms.Query.QueryString))
                {
                    foreach (ManagementObject mo in ms.Get())
                    {
                        var WMIProperty = new Dictionary<string, object>();
                        using (mo)
                        {
                            foreach (PropertyData property in mo.Properties)
                            {
                                // get all WMI properties if there is nothing specified in the properties param
                                if (properties == null || properties.Count() == 0)
                                {
                                    WMIProperty.Add(property.Name, property.Value);
                                }
                                else if (properties.Contains(property.Name))
                                {
                                    WMIProperty.Add(property.Name, property.Value);
                                }
                            }
                        }

                        if (WMIProperty.Count > 0)
                            WMIProperties.Add(WMIProperty);
                    }
                }
            }
            catch (ManagementException)
            {
            }

            return WMIProperties;
        }
            #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Releases both handles once; repeated calls leave them alone.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_sc != null) _sc.Dispose();
                    if (_ms != null) _ms.Dispose();
                }
            }
            _disposed = true;
        }

        #endregion
    }
}
