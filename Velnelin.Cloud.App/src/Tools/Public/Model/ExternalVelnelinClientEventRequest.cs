using Velnelin.Cloud.App.Public.Model.VelnelinClient;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// Payload entity for an event request for external velnelin clients
    /// </summary>
    public class ExternalVelnelinClientEventRequest
    {
        /// <summary>
        /// The type of the event sent by the VelnelinClient
        /// </summary>
        public VelnelinClientEventType EventType { get; set; }

        /// <summary>
        /// The currently selected PatientId, if any
        /// </summary>
        public int? PatientId { get; set; }

    }
}
