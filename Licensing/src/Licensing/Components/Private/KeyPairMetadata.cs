#region Harpy Libraries
using Eagle._Components.Public;
using Eagle._Containers.Public;
using App.Licensing;
#endregion

#region System Libraries
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
#endregion

namespace Licensing.Components.Private
{
    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The metadata half of a key pair: its public key, its place in a chain of key nodes, and the
    /// settings that KeyPair serializes. The settings come from the key file readers, which are not
    /// in this build; nothing here verifies a key against a signature.
    /// </summary>
    [Serializable()]
    internal class KeyPairMetadata : IKeyNode, IKeyMetadata
    {
        #region Serialization Names
        /// <summary>
        /// These are the entry names under which the settings are serialized. Renaming one leaves
        /// data written under the old name out of reach of the new one.
        /// </summary>
        protected const string SerializeName = "Name";
        protected const string SerializeIdentifier = "Identifier";
        protected const string SerializeEncoding = "Encoding";
        protected const string SerializeSecondaryEncoding = "SecondaryEncoding";
        protected const string SerializeOriginalUri = "OriginalUri";
        protected const string SerializeSalt = "Salt";
        protected const string SerializeAcceptQuery = "AcceptQuery";
        protected const string SerializeTimeStamp = "TimeStamp";
        protected const string SerializeEntryAssemblyLocations = "EntryAssemblyLocations";
        protected const string SerializeSupports = "Supports";
        protected const string SerializeAlgorithm = "Algorithm";
        protected const string SerializeOptions = "Options";
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Private Data
        /// <summary>
        /// Every key pair gets its identifier when it is created.
        /// </summary>
        private readonly Guid identifier = Guid.NewGuid();
        /// <summary>
        /// Only SetPublicKey writes this field, and it keeps the caller's array rather than a copy.
        /// </summary>
        private byte[] publicBytes;
        private string encoding;
        private string secondaryEncoding;
        private string originalUri;
        private byte[] salt;
        private string acceptQuery;
        private DateTime? timeStamp;
        private StringList entryAssemblyLocations;
        private StringList supports;
        private string algorithm;
        private object options;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Properties
        public byte[] PublicBytes
        {
            // This returns the stored array itself, so changing its elements changes the key this
            // object holds.
            get { return publicBytes; }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Protected Methods
        protected Guid GetIdentifier() { return identifier; }
        protected string GetEncoding() { return encoding; }
        protected string GetSecondaryEncoding() { return secondaryEncoding; }
        protected string GetOriginalUri() { return originalUri; }
        protected byte[] GetSalt() { return salt; }
        protected string GetAcceptQuery() { return acceptQuery; }
        protected DateTime? GetTimeStamp() { return timeStamp; }
        protected StringList GetEntryAssemblyLocations() { return entryAssemblyLocations; }
        protected StringList GetSupports() { return supports; }
        protected string GetAlgorithm() { return algorithm; }
        protected object GetOptions() { return options; }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region IKeyMetadata Members
        public string KeyUsage { get; set; }
        public DateTime? KeyExpiration { get; set; }
        public IList<string> KeyDomains { get; set; }
        public IList<byte[]> KeyGroups { get; set; }

        ///////////////////////////////////////////////////////////////////////

        public bool IsValid()
        {
            // Expiry is checked against the clock on each call, so a key that is valid now can
            // turn invalid later without any change to this object.
            return (publicBytes != null) && !IsExpired();
        }

        ///////////////////////////////////////////////////////////////////////

        public void SetKeyOwner(string keyOwner)
        {
            // do nothing: no key here is named after its owner.
        }

        ///////////////////////////////////////////////////////////////////////

        public bool TryValidate(Uri uriValue, CultureInfo cultureInfo, ref Result error)
        {
            // Validating a key takes its signature, and no key here carries one, so every key is
            // refused.
            if (!HasSignature())
            {
                error = "key has no signature";
                return false;
            }

            return IsValid();
        }

        ///////////////////////////////////////////////////////////////////////

        public void SetPublicKey(byte[] publicKey)
        {
            publicBytes = publicKey;
            // An empty, non-null array still counts as a public key here.
            HavePublicKey = (publicKey != null);
        }

        ///////////////////////////////////////////////////////////////////////

        public bool MatchesPublicKey(byte[] publicKey)
        {
            // With no stored key this is false, even when the argument is null too.
            return (publicBytes != null) && MarshalOps.SequenceEqual(publicBytes, publicKey);
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsExpired()
        {
            // No expiration means the key never expires. The key counts as expired from the
            // expiration instant itself, so an expiration of 12:00 UTC is already expired at
            // 12:00:00 UTC. ToUniversalTime treats a value of unspecified kind as local time.
            return (KeyExpiration != null) &&
                (KeyExpiration.Value.ToUniversalTime() <= DateTime.UtcNow);
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsEssential()
        {
            return false;
        }

        ///////////////////////////////////////////////////////////////////////

        public bool HasSignature()
        {
            return false;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region IKeyNode Members
        public KeyPairType KeyPairType { get; set; }
        public KeyFileFormat KeyFileFormat { get; set; }
        public byte[] PublicKeyToken { get; set; }
        public bool HavePublicKey { get; set; }
        public bool HavePrivateKey { get; set; }
        public string FileName { get; set; }
        public IKeyNode Parent { get; set; }

        ///////////////////////////////////////////////////////////////////////

        public string MakeName()
        {
            // Only the last extension is dropped, so "keys/app.key.xml" gives "app.key". A null
            // file name gives null.
            return (FileName != null) ? Path.GetFileNameWithoutExtension(FileName) : null;
        }
        #endregion
    }
}
