/*
 * A name and value pair for an activity log's Properties list; both parts are Required.
 */
using System.ComponentModel.DataAnnotations;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    public class ActivityLogProperty
    {
        [Required]
        public string Name { get; set; }

        [Required]
        public string Value { get; set; }
    }
}
