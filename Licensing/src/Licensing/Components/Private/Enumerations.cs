namespace Licensing.Components.Private
{
    /// <summary>
    /// Which halves of a key pair a key file holds.
    /// </summary>
    internal enum KeyPairType
    {
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The layout of a key file.
    /// </summary>
    internal enum KeyFileFormat
    {
    }
}

namespace Licensing.Components.Private
{
    /// <summary>
    /// The kinds of start-up work; the values are in the hidden resource store.
    /// </summary>
    internal enum BootstrapType
    {
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Which configuration files of a plug-in to name.
    /// </summary>
    [System.Flags()]
    internal enum ConfigurationFileFlags
    {
        None = 0x0,
        Plugin = 0x1,
        Related = 0x2,
        CurrentPlugin = 0x4,
        Link = 0x8
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Which of the policy URIs to check or show.
    /// </summary>
    [System.Flags()]
    internal enum UriType
    {
        None = 0x0
    }
}
