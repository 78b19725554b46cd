namespace Licensing.Components.Private
{
    /// <summary>
    /// Which halves of a key pair a key file holds.
    /// </summary>
    internal enum KeyPairType
    {
        None = 0
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The layout of a key file.
    /// </summary>
    internal enum KeyFileFormat
    {
        None = 0
    }
}
