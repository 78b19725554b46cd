#region Dependencies
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Interfaces.Public;
#endregion

namespace App.Licensing
{
    #region Callback Types
    /// <summary>
    /// The params array lets callers pass any number of format arguments, including none, alongside
    /// the element kind.
    /// </summary>
    internal delegate string FormatCallback(
        KeyElementType type,
        params object[] args
    );
    #endregion

    //////////////////////////////////////////////////////////////////////////
    // KEY BLOB LAYOUTS
    //////////////////////////////////////////////////////////////////////////

    #region KeyBlobHeaders Class
    [ObjectId("9746de4f-89af-4e06-abf8-6d4bbb0b3231")]
    internal static class KeyBlobHeaders
    {
        #region Private Constants
        /// <summary>
        /// The header and magic values below are fixed 32-bit fields of the DSS key blob layout;
        /// changing any of them stops blobs from matching.
        /// </summary>
        private const uint DssHeaderType = 8192u;
        private const uint DssHeaderVersion = 512u;
        private const uint DssPublicMagic = 827544388u;
        private const uint DssPrivateMagic = 844321604u;
        private const uint DssSignAlgorithm = 8704u;
        /// <summary>
        /// The prime, seed and hash lengths are all 20 bytes each.
        /// </summary>
        private const int PrimeLength = 20;
        private const int SeedLength = 20;
        private const int HashLength = 20;
        /// <summary>
        /// HighBit is 0x80, the top bit of a single byte.
        /// </summary>
        private const byte HighBit = 128;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Private Structures
        private struct KeyBlobSection
        {
            /// <summary>
            /// DataLength gives the section size and should agree with Data.Length when both are
            /// set.
            /// </summary>
            public uint DataLength;
            public byte[] Data;
        }

        ///////////////////////////////////////////////////////////////////////

        private struct PublicKeyBlob
        {
            public KeyBlobOffsets Offsets;
            public byte[] Header;
            public byte[] Body;
            public byte[] Padding;
            public byte[] Trailer;

            public struct KeyBlobOffsets
            {
                /// <summary>
                /// The modulus and exponent offsets count bytes into the blob, so they depend on
                /// the Header and Body layout staying as they are.
                /// </summary>
                public uint ModulusOffset;
                public uint ExponentOffset;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        private struct KeyBlobPayload
        {
            public byte[] Bytes;
        }
        #endregion
    }
    #endregion

    //////////////////////////////////////////////////////////////////////////
    // KEY INFORMATION INTERFACES
    //////////////////////////////////////////////////////////////////////////

    #region IKeyMetadata Interface
    [ObjectId("34c10343-4b51-4b26-bb34-95f77d430cdf")]
    internal interface IKeyMetadata
    {
        #region Properties
        string KeyUsage { get; set; }
        /// <summary>
        /// A null KeyExpiration means no expiration date is set.
        /// </summary>
        Nullable<DateTime> KeyExpiration { get; set; }
        IList<string> KeyDomains { get; set; }
        IList<byte[]> KeyGroups { get; set; }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Methods
        bool IsValid();

        ///////////////////////////////////////////////////////////////////////

        void SetKeyOwner(string keyOwner);
        /// <summary>
        /// This follows the Eagle pattern: a false return comes with details placed in the error
        /// argument passed by ref.
        /// </summary>
        bool TryValidate(Uri uriValue, CultureInfo cultureInfo, ref Result error);

        void SetPublicKey(byte[] publicKey);
        /// <summary>
        /// Compares a given public key with the one stored through SetPublicKey.
        /// </summary>
        bool MatchesPublicKey(byte[] publicKey);

        bool IsExpired();
        bool IsEssential();
        bool HasSignature();
        #endregion
    }
    #endregion

    #region IKeyNode Interface
    [ObjectId("2918e584-793d-4300-81a1-6a51562bfd03")]
    internal interface IKeyNode : IKeyMetadata
    {
        #region Properties
        global::Licensing.Components.Private.KeyPairType KeyPairType { get; set; }
        global::Licensing.Components.Private.KeyFileFormat KeyFileFormat { get; set; }
        /// <summary>
        /// The token is raw bytes; callers compare its contents, not the array reference.
        /// </summary>
        byte[] PublicKeyToken { get; set; }

        ///////////////////////////////////////////////////////////////////////

        bool HavePublicKey { get; set; }
        bool HavePrivateKey { get; set; }

        ///////////////////////////////////////////////////////////////////////

        string FileName { get; set; }
        /// <summary>
        /// Parent links nodes into a chain; a null Parent marks a root node.
        /// </summary>
        IKeyNode Parent { get; set; }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Methods
        string MakeName();
        #endregion
    }
    #endregion

    #region IKeyFile Interface
    [ObjectId("39ccc04d-cd76-41fb-abe9-49368a947b90")]
    internal interface IKeyFile : IKeyNode, IKeyMetadata
    {
        #region Properties
        byte[] Salt { get; set; }
        uint Magic { get; set; }
        uint BitLength { get; set; }
        byte[] PublicBytes { get; }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Methods
        void LoadKeyGroups(ref IList<byte[]> keyGroups);
        /// <summary>
        /// This overload fills an Eagle string list, while the one above fills a list of raw byte
        /// arrays; both take the target by ref so the callee can create or replace it.
        /// </summary>
        void LoadKeyGroups(ref IStringList keyGroups);

        ///////////////////////////////////////////////////////////////////////

        IStringList GetDomainList();
        #endregion
    }
    #endregion

    //////////////////////////////////////////////////////////////////////////
    // KEY ENUMERATIONS
    //////////////////////////////////////////////////////////////////////////

    #region KeyElementType Enumeration
    [ObjectId("0c4c689d-bcb9-4ca6-8f8e-dc817621169a")]
    internal enum KeyElementType
    {
        /// <summary>
        /// This enumeration has no Flags attribute, but its nonzero values are still distinct
        /// single bits; Primary is 0x1 and the rest begin at 0x1000.
        /// </summary>
        Unknown = 0x0,
        Primary = 0x1,
        Secondary = 0x1000,
        Tertiary = 0x10000,
        Quaternary = 0x20000,
        Quinary = 0x40000,
        Senary = 0x80000
    }
    #endregion

    #region KeyOptions Enumeration
    [ObjectId("de555b5f-9e28-41a0-8c9e-112f3dcb60ef")]
    [Flags()]
    internal enum KeyOptions
    {
        None = 0x0,
        Exportable = 0x1,
        Protected = 0x1000,
        Archived = 0x2000,
        Hidden = 0x4000,
        Locked = 0x8000,
        Signed = 0x10000,
        /// <summary>
        /// Combined is 0x1F000, the union of Protected, Archived, Hidden, Locked and Signed (0x1000
        /// through 0x10000); adding a flag in that range means widening this mask.
        /// </summary>
        Combined = 0x1F000,
        Extended = 0x1000000,
        /// <summary>
        /// ExtendedSigned is Extended (0x1000000) plus Protected (0x1000), so it does not include
        /// the Signed bit 0x10000 despite its name; a HasFlag(Signed) test on it is false.
        /// </summary>
        ExtendedSigned = 0x1001000
    }
    #endregion

    #region KeyAccessFlags Enumeration
    [ObjectId("5677b4f4-b3b7-48e7-b4f4-cb8eaa2fd11d")]
    [Flags()]
    internal enum KeyAccessFlags
    {
        None = 0x0,
        Read = 0x1,
        Write = 0x2,
        Execute = 0x4,
        Administer = 0x8,
        Create = 0x10,
        Modify = 0x20,
        Append = 0x40,
        Share = 0x80,
        Inherit = 0x100,
        Audit = 0x200,
        /// <summary>
        /// Unset shares the value 0x0 with None, so converting 0 back to a name can yield either,
        /// and a switch cannot have case labels for both.
        /// </summary>
        Unset = 0x0
    }
    #endregion

    #region JsonHashAlgorithmType Enumeration
    [ObjectId("8e1ab2ce-53c0-46a2-83ff-e92be0e202d0")]
    internal enum JsonHashAlgorithmType
    {
        /// <summary>
        /// There is no Flags attribute, so combinations of Read, Write, Delete and List have no
        /// named member and format as a number.
        /// </summary>
        None = 0x00000,
        Invalid = 0x00001,

        ///////////////////////////////////////////////////////////////////////

        Read = 0x01000,

        ///////////////////////////////////////////////////////////////////////

        Write = 0x02000,

        ///////////////////////////////////////////////////////////////////////

        Delete = 0x04000,

        ///////////////////////////////////////////////////////////////////////

        List = 0x08000
    }
    #endregion

    #region LicenseFlags Enumeration
    /// <summary>
    /// Values 0x8 and 0x800 and above are not assigned here; the composite members below are built
    /// only from the single bits above them.
    /// </summary>
    [Flags()]
    [ObjectId("4b66557f-dd31-4a7b-9336-82b4e807fa0c")]
    internal enum LicenseFlags
    {
        None = 0x0,
        Trial = 0x1,
        Standard = 0x2,
        Perpetual = 0x4,
        Network = 0x10,
        Floating = 0x20,
        Evaluation = 0x40,
        Developer = 0x80,
        Expiring = 0x100,
        Locked = 0x200,
        /// <summary>
        /// StandardNetwork is Standard (0x2) plus Network (0x10) = 0x12.
        /// </summary>
        StandardNetwork = 0x12,
        /// <summary>
        /// NetworkOnly has the same value as Network (0x10), so the two cannot be told apart once
        /// stored.
        /// </summary>
        NetworkOnly = 0x10,
        /// <summary>
        /// StandardPerpetualNetwork is Standard (0x2) plus Perpetual (0x4) plus Network (0x10) =
        /// 0x16.
        /// </summary>
        StandardPerpetualNetwork = 0x16,
        Signed = 0x400,
        /// <summary>
        /// ExpiringStandard is Expiring (0x100) plus Standard (0x2) = 0x102.
        /// </summary>
        ExpiringStandard = 0x102
    }
    #endregion

    #region KeyScope Enumeration
    [ObjectId("7a4d98e5-80bb-4154-b2e5-daf8904dacde")]
    [Flags()]
    internal enum KeyScope
    {
        /// <summary>
        /// Bit 0x4 is left out of the sequence, so Tertiary starts at 0x8.
        /// </summary>
        None = 0x0,
        Primary = 0x1,
        Secondary = 0x2,
        Tertiary = 0x8,
        Quaternary = 0x10,
        Quinary = 0x20,
        /// <summary>
        /// QuaternaryAlias and TertiaryAlias repeat the values of Quaternary (0x10) and Tertiary
        /// (0x8), so formatting a value gives one name for both members of each pair.
        /// </summary>
        QuaternaryAlias = 0x10,
        TertiaryAlias = 0x8,
        /// <summary>
        /// Combined is Secondary (0x2) plus Quaternary (0x10) = 0x12, and Extended adds Primary
        /// (0x1) to that, giving 0x13; Tertiary and Quinary are in neither.
        /// </summary>
        Combined = 0x12,
        Extended = 0x13
    }
    #endregion

    //////////////////////////////////////////////////////////////////////////
    // KEY TAG CONSTANTS
    //////////////////////////////////////////////////////////////////////////

    #region KeyTags Class
    [ObjectId("79055448-26e5-49e6-bb46-11190b82548c")]
    internal static class KeyTags
    {
        #region Public Constants
        public const string TagQ = "Q";
        public const string TagS = "S";
        public const string TagR = "R";
        public const string TagX = "X";
        public const string TagY = "Y";
        public const string TagH = "H";
        public const string TagI = "I";
        public const string TagL = "L";
        public const string TagG = "G";
        public const string TagZ = "Z";
        public const string TagT = "T";
        public const string TagC = "C";
        public const string TagP = "P";
        public const string TagO = "O";
        public const string TagV = "V";
        public const string TagA = "A";
        public const string TagW = "W";
        public const string TagE = "E";
        public const string TagJ = "J";
        public const string TagK = "K";
        public const string TagU = "U";
        public const string TagF = "F";
        public const string TagB = "B";
        public const string TagLowerV = "v";
        public const string TagLowerQ = "q";
        /// <summary>
        /// Each tag ending in X is the single-letter tag before it with X appended.
        /// </summary>
        public const string TagSX = "SX";
        public const string TagRX = "RX";
        public const string TagYX = "YX";
        public const string TagHX = "HX";
        public const string TagIX = "IX";
        public const string TagLX = "LX";
        public const string TagGX = "GX";
        public const string TagZX = "ZX";
        public const string TagTX = "TX";
        public const string TagCX = "CX";
        public const string TagPX = "PX";
        public const string TagOX = "OX";
        public const string TagVX = "VX";
        public const string TagAX = "AX";
        public const string TagWX = "WX";
        public const string TagEX = "EX";
        public const string TagJX = "JX";
        public const string TagKX = "KX";
        public const string TagUX = "UX";
        public const string TagFX = "FX";
        public const string TagBX = "BX";
        public const string TagLowerVX = "vX";
        public const string TagLowerQX = "qX";
        public const string TagD = "D";
        public const string TagN = "N";
        public const string TagM = "M";
        public const string TagDX = "DX";
        public const string TagNX = "NX";
        public const string TagMX = "MX";
        /// <summary>
        /// DXN and DXM add the N and M tags to DX.
        /// </summary>
        public const string TagDXN = "DXN";
        public const string TagDXM = "DXM";
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region ExtendedKeyTags Class
        [ObjectId("0e9838cc-2e3b-4324-9490-7e1601dbb436")]
        internal static class ExtendedKeyTags
        {
            private const string LetterB = "b";
            private const string LetterH = "h";
            private const string LetterR = "r";
            private const string LetterJ = "j";
            private const string LetterI = "i";
            private const string LetterL = "l";
            private const string LetterU = "u";

            /// <summary>
            /// Each public tag here is one private letter, then a lowercase middle letter, then X.
            /// </summary>
            public const string TagHbX = "hbX";
            public const string TagRbX = "rbX";
            public const string TagJbX = "jbX";
            public const string TagIbX = "ibX";
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region DomainKeyTags Class
        [ObjectId("88bc56bb-505f-4719-8c58-02260456c909")]
        internal static class DomainKeyTags
        {
            private const string LetterD = "d";
            private const string LetterX = "x";
            private const string LetterY = "y";
            private const string LetterZ = "z";

            public const string TagXdX = "xdX";
            public const string TagYdX = "ydX";
            public const string TagZdX = "zdX";
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region AlternateKeyTags Class
        [ObjectId("1888de1f-8ce8-4a6d-82cd-cdbaf7d03c41")]
        internal static class AlternateKeyTags
        {
            private const string LetterA = "a";
            private const string LetterC = "c";
            private const string LetterS = "s";
            private const string LetterE = "e";

            public const string TagCaX = "caX";
            public const string TagSaX = "saX";
            public const string TagEaX = "eaX";
        }
        #endregion
    }
    #endregion

    //////////////////////////////////////////////////////////////////////////
    // KEY FILE READER TYPES
    //////////////////////////////////////////////////////////////////////////

    #region Key File Delegates
    [ObjectId("4df2e7d7-30f8-47ed-9a93-b46a4feed6e0")]
    internal delegate bool KeyFormatReader(
        byte[] bytes,
        int startIndex,
        ref Nullable<global::Licensing.Components.Private.KeyFileFormat> format
    );

    ///////////////////////////////////////////////////////////////////////////

    [ObjectId("674c5818-d6b3-4835-af3e-e35d32657c61")]
    internal delegate ReturnCode KeyFileReader(
        BinaryReader binaryReader,
        global::Licensing.Components.Private.KeyFileFormat format,
        byte[] publicKeyToken,
        bool publicKey,
        bool privateKey,
        ref IKeyFile keyPair,
        ref Result result
    );
    #endregion

    #region Key File Structures
    /// <summary>
    /// These fields are plain unsigned integers and do not fix any byte order or packing on their
    /// own.
    /// </summary>
    internal struct KeyHeader
    {
        public uint Magic;
        public uint Size;
        public uint Flags;
    }

    ///////////////////////////////////////////////////////////////////////////

    internal struct KeyLayout
    {
        public byte Version;
        public byte Reserved;
        /// <summary>
        /// Algorithm is 16 bits here, while the algorithm identifiers elsewhere in this file are
        /// declared as uint.
        /// </summary>
        public ushort Algorithm;
        public uint Length;
    }
    #endregion

    #region KeyTypeTags Class
    [ObjectId("86a409b6-6cec-45ba-8b85-06c1f7e19c00")]
    internal static class KeyTypeTags
    {
        /// <summary>
        /// TagNull is a null string constant, not an empty one; code that compares against it or
        /// uses it as a dictionary key has to handle null.
        /// </summary>
        public const string TagNull = null;
        public const string TagN = "N";
        public const string TagA = "A";
        public const string TagL = "L";
        public const string TagS = "S";
        public const string TagZ = "Z";
        public const string TagG = "G";
        public const string TagC = "C";
        public const string TagV = "V";
        public const string TagQ = "Q";
        public const string TagE = "E";
        public const string TagR = "R";
        public const string TagD = "D";
        public const string TagI = "I";
        public const string TagF = "F";
        public const string TagU = "U";
        public const string TagK = "K";
        public const string TagJ = "J";
        public const string TagT = "T";
        public const string TagO = "O";
        public const string TagP = "P";
        public const string TagW = "W";
        public const string TagX = "X";
        public const string TagY = "Y";
        public const string TagM = "M";
        /// <summary>
        /// TagLcqeA, TagLcqeB and TagLcqeC hold the same string, so a lookup by value cannot tell
        /// which of the three was meant.
        /// </summary>
        public const string TagLcqeA = "LCQE";
        public const string TagLcqeB = "LCQE";
        public const string TagLcqeC = "LCQE";
        public const string TagRszgvqe = "RSZGVQE";
        public const string TagRs = "RS";
        public const string TagRsg = "RSG";
        public const string TagRi = "RI";
        public const string TagRv = "RV";
        public const string TagRq = "RQ";
        public const string TagRe = "RE";
    }
    #endregion

    #region ShortKeyTags Class
    [ObjectId("5b2af075-c8a2-4743-8822-670448b2ef39")]
    internal static class ShortKeyTags
    {
        public const string TagA = "A";
        public const string TagE = "E";
        public const string TagP = "P";
        public const string TagR = "R";
        public const string TagT = "T";
        public const string TagL = "L";
        public const string TagN = "N";
        public const string TagU = "U";
        public const string TagQ = "Q";
        public const string TagZ = "Z";
        public const string TagF = "F";
    }
    #endregion

    #region KeyPairLayouts Class
    [ObjectId("7b2df1b4-ca32-439c-860a-9142ad8926f0")]
    internal static class KeyPairLayouts
    {
        #region Private Constants
        /// <summary>
        /// DefaultBitLength of 1024 gives a 128-byte modulus.
        /// </summary>
        private const uint DefaultBitLength = 1024u;
        private const uint RsaSignAlgorithm = 9216u;
        private const uint RsaExchangeAlgorithm = 41984u;
        /// <summary>
        /// These values must match the magic field of RSA public and private key blobs exactly.
        /// </summary>
        private const uint RsaPublicMagic = 826364754u;
        private const uint RsaPrivateMagic = 843141970u;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Private Structures
        private struct KeyPairBlob
        {
            public KeyPairHeader Header;
            public byte[] Data;

            /// <summary>
            /// KeyLength is in bits; the modulus section it implies is KeyLength / 8 bytes, for
            /// example 1024 / 8 = 128.
            /// </summary>
            public struct KeyPairHeader
            {
                public uint Reserved;
                public uint KeyLength;
                public uint Exponent;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        private struct KeyPairSections
        {
            /// <summary>
            /// In the private-key layout, the primes, the two exponents and the coefficient are
            /// each half the modulus length, for example 64 bytes each for a 1024-bit key.
            /// </summary>
            public byte[] Modulus;
            public byte[] Prime1;
            public byte[] Prime2;
            public byte[] Exponent1;
            public byte[] Exponent2;
            public byte[] Coefficient;
        }
        #endregion
    }
    #endregion

    #region StorageManagerBinding Class
    [ObjectId("ca51425d-80c7-4e7d-9947-c2d2265a8650")]
    internal static class StorageManagerBinding
    {
        /// <summary>
        /// The leading :: makes this a name qualified from the global namespace in Eagle, so it
        /// does not depend on the current call frame.
        /// </summary>
        private const string VariableName = "::storageManager";
    }
    #endregion
}
