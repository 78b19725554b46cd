using System;

namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// A legacy action (a measurement or fitting record of a session).
    /// </summary>
    public class Action
    {
        public int LegacyActionId { get; set; }

        public int LegacySessionId { get; set; }

        public int ModuleId { get; set; }

        public short DataTypeCode { get; set; }

        public string Description { get; set; }

        public byte[] PublicData { get; set; }

        public byte[] PrivateData { get; set; }

        public DateTime LastModifiedDate { get; set; }
    }
}
