/*
 * A serializable key pair that adds salt, magic and bit length to KeyPairMetadata and writes its
 * metadata out for the key file interfaces. LoadKeyGroups hands the encoding and salt to
 * EncodeOps.Serialize in byte-array or string form. GetDomainList builds an ordered list of
 * name/value pairs in which the type name and identifier always appear and every other entry
 * appears only when its getter returns a value. Nested options are written through their own
 * LoadKeyGroups.
 */
#region Harpy Libraries
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Components.Private.Delegates;
using Eagle._Containers.Public;
using Eagle._Constants;
using Eagle._Interfaces.Public;
using Module = Eagle._Components.Public.Module;
using App.Licensing;
#endregion

#region System Libraries
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
#endregion

namespace Licensing.Components.Private
{
    ///////////////////////////////////////////////////////////////////////////

    [Serializable()]
    [ObjectId("91d22c0a-3c6b-4b31-a336-eaf6b5f82beb")]
    internal class KeyPair : KeyPairMetadata, IKeyFile, IKeyNode, IKeyMetadata
    {
        public KeyPair()
        {
            // do nothing.
        }

        ///////////////////////////////////////////////////////////////////////
        #region Licensing And Key Pair Support

        #region Properties
        private byte[] salt;
        /// <summary>
        /// Get and set pass the array reference itself, so a caller that changes the returned bytes
        /// changes this object's salt.
        /// </summary>
        public byte[] Salt
        {
            get { return salt; }
            set { salt = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        private uint magic;
        public uint Magic
        {
            get { return magic; }
            set { magic = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        private uint bitLength;
        public uint BitLength
        {
            get { return bitLength; }
            set { bitLength = value; }
        }
        #endregion

        #region IKeyFile Members
        /// <summary>
        /// Both overloads write the same inputs, GetEncoding and GetSalt, and differ only in
        /// whether the list holds byte arrays or strings.
        /// </summary>
        public void LoadKeyGroups(ref IList<byte[]> list)
        {
            EncodeOps.Serialize(GetEncoding(), GetSalt(), ref list);
        }

        ///////////////////////////////////////////////////////////////////////

        public void LoadKeyGroups(ref IStringList list)
        {
            EncodeOps.Serialize(GetEncoding(), GetSalt(), ref list);
        }

        ///////////////////////////////////////////////////////////////////////

        public IStringList GetDomainList()
        {
            // Pairs are added in a fixed order, type name and identifier first, so the layout is
            // the same for every key pair apart from omitted entries.
            StringPairList list = new StringPairList();

            list.Add(SerializeName, Data.GetTypeName(this));
            list.Add(SerializeIdentifier, EncodeOps.ToString(GetIdentifier()));

            string encoding = GetEncoding();

            if (encoding != null)
                list.Add(SerializeEncoding, encoding);

            string secondaryEncoding = GetSecondaryEncoding();

            if (secondaryEncoding != null)
                list.Add(SerializeSecondaryEncoding, secondaryEncoding);

            string originalUri = GetOriginalUri();

            if (originalUri != null)
                list.Add(SerializeOriginalUri, originalUri);

            byte[] salt = GetSalt();

            // The salt is written as base64 text through EncodeOps.ToStringBase64 with its flag
            // set to true.
            if (salt != null)
                list.Add(SerializeSalt, EncodeOps.ToStringBase64(salt, true));

            string acceptQuery = GetAcceptQuery();

            if (acceptQuery != null)
                list.Add(SerializeAcceptQuery, acceptQuery);

            DateTime? dateTime = GetTimeStamp();

            // A timestamp without a value is left out rather than written as an empty entry.
            if (dateTime != null)
                list.Add(SerializeTimeStamp, EncodeOps.ToString(dateTime.Value));

            StringList entryAssemblyLocations =
                GetEntryAssemblyLocations();

            if (entryAssemblyLocations != null)
            {
                list.Add(SerializeEntryAssemblyLocations,
                    EncodeOps.ToString(entryAssemblyLocations));
            }

            StringList supports = GetSupports();

            if (supports != null)
                list.Add(SerializeSupports, EncodeOps.ToString(supports));

            string algorithm = GetAlgorithm();

            if (algorithm != null)
                list.Add(SerializeAlgorithm, algorithm);

            // Options are written only when GetOptions returns an object implementing IKeyFile.
            // Its groups are loaded into a list that is passed in as null by ref, and the whole
            // list is encoded as one string entry.
            IKeyFile keyFile = GetOptions() as IKeyFile;

            if (keyFile != null)
            {
                IStringList options = null;

                keyFile.LoadKeyGroups(ref options);

                list.Add(SerializeOptions, EncodeOps.ToString(options));
            }

            return list;
        }
        #endregion
        #endregion
    }
}
