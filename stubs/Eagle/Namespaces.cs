/*
 * Namespaces.cs --
 *
 * Part of the script engine stand-in: namespaces that the add-on imports but takes nothing from. Each holds one
 * empty internal marker, so that the imports resolve.
 */

namespace Eagle._Components.Private.Delegates { internal static class NamespaceMarker { } }
namespace Eagle._Components.Public.Delegates.Plugin { internal static class NamespaceMarker { } }
namespace Eagle._Constants { internal static class NamespaceMarker { } }
namespace Eagle._Containers.Private { internal static class NamespaceMarker { } }
namespace Eagle._Enumerations.Public { internal static class NamespaceMarker { } }
namespace Eagle._Extensions { internal static class NamespaceMarker { } }
namespace Eagle._Interfaces.Private { internal static class NamespaceMarker { } }
namespace Eagle._Scripts { internal static class NamespaceMarker { } }
namespace Eagle._Shared { internal static class NamespaceMarker { } }
namespace Eagle._Subclasses { internal static class NamespaceMarker { } }
namespace Eagle._Tests { internal static class NamespaceMarker { } }
