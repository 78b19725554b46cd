using System;
using System.ComponentModel;
using System.Text;

namespace CommonLib.Common
{
    public static class Extensions
    {
        /// <summary>
        /// The message of the exception and of each inner exception, outermost first, one per line.
        /// </summary>
        public static string GetAllErrorMessages(this Exception ex)
        {
            var sb = new StringBuilder();
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (sb.Length > 0)
                    sb.AppendLine();
                sb.Append(e.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The [Description] text of the enum value, or its name when it has none.
        /// </summary>
        public static string DescriptionAttr(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr?.Description ?? value.ToString();
        }
    }
}
