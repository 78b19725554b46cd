/*
 * Carries three settable strings, an identifier, a version and a server name, with no validation,
 * so callers may leave any of them null.
 */
using System;
namespace CommonUtil
{
    /// <summary>
    /// Runtime serialization copies the private backing fields; the constant below is not part of
    /// that state.
    /// </summary>
    [Serializable]
    public class Payload
    {
        private const string version = "1.0.0.0";
        private string _guid;
        public string Guid { get { return _guid; } set { _guid = value; } }
        private string _noahVersion;
        public string NoahVersion { get { return _noahVersion; } set { _noahVersion = value; } }
        private string _serverName;
        public string ServerName { get { return _serverName; } set { _serverName = value; } }
    }
}
