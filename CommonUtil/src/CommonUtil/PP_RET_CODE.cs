/*
 * Defines named integer result codes for file, password, slot, expiry, registry, box and socket
 * operations as constants on one internal class. Code 1 means success, 0 means a generic failure,
 * and values from 2 to 70 each name a specific error.
 */
namespace CommonUtil
{
    /// <summary>
    /// All members are const fields, so each value is copied into the code that uses it at compile
    /// time; renumbering a code means rebuilding whatever code refers to it.
    /// </summary>
    internal class PP_RET_CODE
    {
        /// <summary>
        /// Failure is 0 and success is 1, so a plain zero-versus-nonzero test on a result does not
        /// tell success apart from the error codes from 2 upward.
        /// </summary>
        public const int PP_FAILURE = 0;
        public const int PP_SUCCESS = 1;
        /// <summary>
        /// The specific error codes start here at 2 and rise by one per line, with one exception
        /// further down.
        /// </summary>
        public const int ERR_INVALID_ATTRIBUTES = 2;
        public const int ERR_CANNOT_CHANGE_ATTRIBS = 3;
        public const int ERR_HFILE_ERROR = 4;
        public const int ERR_CANNOT_WRITE_FILE = 5;
        public const int ERR_CANNOT_CLOSE_FILE = 6;
        public const int ERR_CANNOT_OPEN_FILE = 7;
        public const int ERR_CANNOT_READ_FILE = 8;
        public const int ERR_CANNOT_CREATE_FILE = 9;
        public const int ERR_CANNOT_DELETE_FILE = 10;
        public const int ERR_FILE_WAS_CREATED = 11;
        public const int ERR_INVALID_PASSWORD = 12;
        public const int ERR_WRONG_PASSWORD = 13;
        public const int ERR_INCORRECT_PARAMETERS = 14;
        public const int ERR_FILE_MISSING = 15;
        public const int ERR_MEMORY_ALLOCATION = 16;
        public const int ERR_MEMORY_FREE = 17;
        public const int ERR_INVALID_LFHANDLE = 18;
        /// <summary>
        /// This has the same value, 18, as ERR_INVALID_LFHANDLE, so a returned 18 cannot tell the
        /// two apart, and a switch cannot have a case label for both.
        /// </summary>
        public const int ERR_MEMORY_LOCK = 18;
        /// <summary>
        /// Numbering goes on at 19 after the shared 18, so each later code is one lower than its
        /// place in the list would suggest.
        /// </summary>
        public const int ERR_SLOT_NUM_INVALID = 19;
        public const int ERR_SLOT_EMPTY = 20;
        public const int ERR_SLOTS_FULL = 21;
        public const int ERR_SLOT_ALREADY_ASSIGNED = 22;
        public const int ERR_NET_LIC_FULL = 23;
        public const int ERR_COMPNO_NOT_FOUND = 24;
        public const int ERR_VAR_NO_INVALID = 25;
        public const int ERR_SOFT_EXPIRATION = 26;
        public const int ERR_EXPTYPE_INVALID = 27;
        public const int ERR_EXP_DATE_EMPTY = 28;
        public const int ERR_STRING_TOO_LONG = 29;
        public const int ERR_CURRENT_DATE_OLDER = 30;
        public const int ERR_CANNOT_LOCK_FILE = 31;
        public const int ERR_WRONG_LF_VERSION = 32;
        public const int ERR_CORRUPT_LICENSE_FILE = 33;
        public const int ERR_SEM_FILE_LOCKED = 34;
        public const int ERR_CORRUPT_CONTROL_FILE = 35;
        public const int ERR_WRONG_CF_SERIAL_NUM = 36;
        public const int ERR_LF_LOCKED = 37;
        public const int ERR_LF_CHECKSUM_INVALID = 38;
        public const int ERR_NOT_APPLICABLE = 39;
        public const int ERR_NOT_IMPLEMENTED_YET = 40;
        public const int ERR_FILE_EXISTS = 41;
        public const int ERR_REGISTRY_OPEN = 42;
        public const int ERR_REGISTRY_QUERY = 43;
        public const int ERR_REGISTRY_CLOSE = 44;
        public const int ERR_REGISTRY_READ = 45;
        public const int ERR_REGISTRY_SET = 46;
        public const int ERR_CBOX_NOT_PRESENT = 47;
        public const int ERR_CBOX_WRONG_TYPE = 48;
        public const int ERR_CBOX_READ_RAM1_ERROR = 49;
        public const int ERR_CBOX_READ_RAM2_ERROR = 50;
        public const int ERR_CBOX_WRITE_RAM1_ERROR = 51;
        public const int ERR_CBOX_WRITE_RAM2_ERROR = 52;
        public const int ERR_CBOX_ID1_ERROR = 53;
        public const int ERR_CBOX_ID2_ERROR = 54;
        public const int ERR_CBOX_ID3_ERROR = 55;
        public const int ERR_VAR_NOT_AVAILABLE = 56;
        public const int ERR_DEMO_HAS_EXPIRED = 57;
        public const int ERR_WINSOCK_STARTUP_ERROR = 58;
        public const int ERR_WINSOCK_CANNOT_RESOLVE_HOST = 59;
        public const int ERR_WINSOCK_CANNOT_CREATE_SOCKET = 60;
        public const int ERR_WINSOCK_CANNOT_CONNECT_TO_SERVER = 61;
        public const int ERR_WINSOCK_CANNOT_SEND_DATA = 62;
        public const int ERR_WINSOCK_CANNOT_READ_DATA = 63;
        public const int ERR_NO_MORE_SOFTWARE_KEYS_AVAILABLE = 64;
        public const int ERR_INVALID_SERVER_RESPONSE = 65;
        public const int ERR_CANNOT_ALLOCATE_MEMORY = 66;
        public const int ERR_WINSOCK_CANNOT_RESOLVE_PROXY = 67;
        public const int ERR_ALIAS_FILE_DOES_NOT_MATCH = 68;
        public const int ERR_INVALID_CODE_ENTERED = 69;
        /// <summary>
        /// 70 is the highest value used, so a new code numbered 71 or above would not clash with
        /// any existing one.
        /// </summary>
        public const int ERR_INVALID_REGKEY2_ENTERED = 70;
    }
}
