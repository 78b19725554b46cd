using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// A status of the existing velnelin esapps, consisting of a list of VelnelinEsApps and all Module Ids
    /// </summary>
    public class ConnectedAppsResponse 
    {
        /// <summary>
        /// A list of all Module Ids
        /// </summary>
        public IEnumerable<int> AllModuleIds { get; set; }

        /// <summary>
        /// A list of VelnelinEsApps
        /// </summary>
        public IEnumerable<VelnelinEsApp> VelnelinEsApps { get; set; }
    }
}
