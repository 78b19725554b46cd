using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// Statistics about the Tenant
    /// </summary>
    public class TenantActionStatistics
    {
        /// <summary>
        /// From when the statistics are displayed
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// To when the statistics are displayed
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Contains information about actions used in the given tenant
        /// </summary>
        public IEnumerable<ActionStatistics> ActionStatistics { get; set; }
    }

    /// <summary>
    /// Action statistics about a certain action used in the tenant
    /// </summary>
    public class ActionStatistics
    {
        /// <summary>
        /// The action type code of the given action
        /// </summary>
        public int ActionTypeCode { get; set; }

        /// <summary>
        /// Display name of the action
        /// </summary>
        public string ActionTypeName { get; set; }

        /// <summary>
        /// How often the action was used in the given timespan
        /// </summary>
        public int ActionCount { get; set; }
    }
}
