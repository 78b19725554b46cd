namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// Stored as its number, so existing values must keep their numbers.
    /// </summary>
    public enum ActivityLogActivityType
    {
        /// <summary>
        /// User management actions, such as login or logout.
        /// </summary>
        User = 0,

        /// <summary>
        /// Patient management actions, such as patient data examination
        /// </summary>
        Patient = 1,

        /// <summary>
        /// Actions that create workflow events, such as print jobs, export jobs, prescription issuance
        /// </summary>
        Action = 2,

        /// <summary>
        /// For events triggered from the outside world, like barcode scanner, uploaders, external APIs, Demo etc.
        /// </summary>
        External = 3,

        /// <summary>
        /// For events triggered by the Velnelin Cloud Infrastructure without any external influence
        /// </summary>
        System = 4
    }
}
