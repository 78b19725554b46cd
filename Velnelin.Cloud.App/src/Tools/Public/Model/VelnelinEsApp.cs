using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// Payload entity for registering a velnelin es app under a tenant
    /// </summary>
    public class VelnelinEsApp
    {
        /// <summary>
        /// The Product Name of the VELNELIN es app
        /// </summary>
        [Required]
        public string ProductName { get; set; }
        /// <summary>
        /// The Product Version of the VELNELIN es app
        /// </summary>
        [Required]
        public string ProductVersion { get; set; }
        /// <summary>
        /// The company who implemented the VELNELIN es app
        /// </summary>
        [Required]
        public string CompanyName { get; set; }
        /// <summary>
        /// The contact email of the VELNELIN es app
        /// </summary>
        [Required]
        public string ContactEmail { get; set; }
        /// <summary>
        /// The contact phone number of the VELNELIN es app
        /// </summary>
        public string ContactPhoneNumber { get; set; }
        /// <summary>
        /// The type of the velnelin es app: Either the VELNELIN es app has their own ui or is just a business system interface
        /// </summary>
        public VelnelinEsAppType AppType { get; set; }
        /// <summary>
        /// The business system specific module id used by the velnelin es app
        /// </summary>
        public int ModuleId { get; set; }
        /// <summary>
        /// The url under which the VELNELIN es app can be reached
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// The data of the button dll
        /// </summary>
        public string ButtonDllData { get; set; }
        /// <summary>
        /// The date when it was connected
        /// </summary>
        public DateTime ConnectedDate { get; set; }
        /// <summary>
        /// The Action Data Types the velnelin es app uses
        /// </summary>
        public IEnumerable<short> DataTypes { get; set; }
    }

    /// <summary>
    /// Defines what type of velnelin es app it is: Either the VELNELIN es app has their own ui or is just a business system interface
    /// </summary>
    public enum VelnelinEsAppType
    {
        /// <summary>
        /// The VELNELIN es app has their own ui
        /// </summary>
        UserInteractive,
        /// <summary>
        /// The VELNELIN es app is just a business system interface
        /// </summary>
        BusinessSystemUserInteractive
    }
}
