namespace Licensing.Policies
{
    /// <summary>
    /// The policy of the harpy command (Licensing.Commands.Harpy).
    /// </summary>
    internal static class Harpy
    {
        /// <summary>
        /// The sub-commands allowed where the command is restricted. None is known to be safe
        /// there, so none is allowed.
        /// </summary>
        internal static readonly string[] AllowedSubCommandNames = new string[0];
    }
}
