// Stand-in for the Noah SDK's NoahDataInterfaces (the SDK is not served by any registry): the
// database interface that the Noah 4 server loads (015 implements it) and what its calls pass.
namespace NoahDataInterfaces
{
    /// <summary>
    /// The Noah 4 database interface; its members come with the database layer (015).
    /// </summary>
    public interface INoah4Database
    {
    }

    public class DatabaseNotification
    {
        public object NotificationData { get; set; }
    }

    public delegate void DatabaselayerNotification(DatabaseNotification notification);

    public delegate void ServiceAppEventCallback(object eventData);
}
