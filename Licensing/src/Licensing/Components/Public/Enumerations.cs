using System;

namespace Licensing.Components.Public
{
    /// <summary>
    /// The stage at which a licence object was configured.
    /// </summary>
    public enum ConfigurationPhase
    {
        None = 0,
        Manual = 1,
        CheckLicense = 2
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The kind of entity that a policy entry or a signed text applies to.
    /// </summary>
    public enum EntityType
    {
        None = 0,
        Environment = 1,
        Script = 2
    }
}

namespace Licensing.Components.Public
{
    /// <summary>
    /// Where licence data is kept; the add-on's code names no kind.
    /// </summary>
    public enum StorageType
    {
        None = 0
    }
}

namespace Licensing.Components.Public.Delegates
{
    /// <summary>
    /// Called when a licence is to be renewed. Nothing in the add-on calls it; it is only held and compared.
    /// </summary>
    public delegate void RenewCallback();
}
