/*
 * Defines the byte status codes found in IDG messages: one general set plus separate sets for the
 * bootloader, the ILM extension and KeyMgr, then a product list and a 64-bit client error code.
 * The bootloader set reuses a number from the general set, and the ILM and KeyMgr sets share two
 * numbers, so a raw byte must be read with the enum that matches its context. None of the byte
 * enums is marked [Flags], so each value is a single code. A byte cast to one of them keeps its
 * number even when no member has it, and Enum.IsDefined returns false for such a value.
 */
namespace DordeVia.Model
{
    /// <summary>
    /// This enumeration is used to indicate the IDG message status.
    /// </summary>
    public enum IDGStatusCode : byte
    {
        /// <summary>
        /// No error.
        /// </summary>
        OK = 0x00,

        /// <summary>
        /// Incorrect/unrecognized message start tag.
        /// </summary>
        INCORRECT_HEADER_TAG = 0x01,

        /// <summary>
        /// Unrecognized command inside message.
        /// </summary>
        UNKNOWN_COMMAND = 0x02,

        /// <summary>
        /// Unrecognized sub command within “parent” command.
        /// </summary>
        UNKNOWN_SUB_COMMAND = 0x03,

        /// <summary>
        /// Received frame failed cyclic redundancy check.
        /// </summary>
        CRC_ERROR_IN_FRAME = 0x04,

        /// <summary>
        /// One or more parameters fields failed a simple parameter check (such as parameter not supported in current context or exceeded maximum byte count.)
        /// </summary>
        INCORRECT_PARAMETER = 0x05,

        /// <summary>
        /// One or more parameters fields failed a simple parameter check (such as parameter not supported in current context or exceeded maximum byte count.)
        /// </summary>
        PARAMETER_NOT_SUPPORTED = 0x06,

        /// <summary>
        /// One or more parameters fields failed context-specific data integrity checks.
        /// </summary>
        MALFORMATED_DATA = 0x07,

        /// <summary>
        /// A required timeout expired (such as, an ICC Set Parameter command was sent but the required user card-dip didn’t occur within the specified time limit.)
        /// </summary>
        TIMEOUT = 0x08,

        /// <summary>
        /// Various forms of communications errors.
        /// </summary>
        FAILED_NACK = 0x0A, // 10 Decimal

        /// <summary>
        /// Follows FAILED_NACK at 0x0A; no member uses 0x09, so (IDGStatusCode)9 is an unnamed
        /// value whose ToString() returns "9".
        /// </summary>
        COMMAND_NOT_ALLOWED = 0x0B, // 11 Decimal

        SUBCOMMAND_NOT_ALLOWED = 0x0C, // 12 Decimal

        BUFFER_OVERFLOW = 0x0D, // 13 Decimal

        /// <summary>
        /// 0x0F has no member, so the next named code after this one is 0x10.
        /// </summary>
        USER_INTERFACE_EVENT = 0x0E, // 14 Decimal

        /// <summary>
        /// Need to clear customer firmware to upgrade.
        /// </summary>
        NEED_CLEAR_FIRMWARE = 0x10, // 16 Decimal

        /// <summary>
        /// 0x11 is also NEED_ENCRYPTED_FIRMWARE_ONLY in IDGStatusCodeBootloader, so the same byte
        /// gives a different name depending on the enum it is cast to.
        /// </summary>
        COMMUNICATION_TYPE_NOT_SUPPORTED = 0x11, // 17 Decimal

        SECURE_INTERFACE_NOT_FUNCTIONAL = 0x12, // 18 Decimal

        /// <summary>
        /// 0x13, 0x14 and 0x15 are 19, 20 and 21 in decimal.
        /// </summary>
        DATA_FIELD_NOT_8 = 0x13,

        PAD_0X80_NOT_FOUND = 0x14,

        SPECIFIED_KEY_INVALID = 0x15,

        KEY_RETRIEVE_FAILED_SAM = 0x16, // 22 Decimal

        HASH_CODE_PROBLEM = 0x17, // 23 Decimal

        KEY_STORE_FAILED_SAM = 0x18, // 24 Decimal

        FRAME_TOO_LARGE = 0x19, // 25 Decimal

        SECCOM_NOT_READY = 0x1A, // 26

        EEPROM_INIT_FAILED_SECCOM = 0x1B, // 27

        APDU_ENCODING_PROBLEM = 0x1C, // 28

        TAMPER_OCCURED = 0x1D, // 29

        /// <summary>
        /// After 0x1E this enum has no member for 0x1F to 0x22. 0x20 to 0x22 appear in
        /// IDGStatusCodeILM, and 0x20 and 0x21 in IDGStatusCodeKeyMgr, so neither of those enums
        /// collides with this one there.
        /// </summary>
        CARD_NOT_REMOVED = 0x1E, // 30

        /// <summary>
        /// 0x23 and 0x24 sit between IDGStatusCodeILM's 0x22 and 0x25, so the two enums interleave
        /// here without sharing a number.
        /// </summary>
        REQUEST_ONLINE_AUTHORIZATION = 0x23, // 35

        VIVOCARD3_RAW_DATA_ENCRYPT_SUCCESS = 0x24, // 36

        /// <summary>
        /// The numbering resumes at 0x2B, one past IDGStatusCodeILM's last value, 0x2A.
        /// </summary>
        DEVICE_NOT_READY = 0x2B, //43

        COMMAND_CANCEL_OPERATION = 0x2C, //44 

        PRESSKEY_CANCEL_OPERATION = 0x2D, //45

        /// <summary>
        /// 0x2F has no member; the next value is 0x30.
        /// </summary>
        REMOVAL_DETECTION_DISABLED = 0x2E, //46


        /// <summary>
        /// SCRP no default pairing key
        /// </summary>
        NO_SCRP_DEFAULT_PAIRING_KEY = 0x30, //48
      
        /// <summary>
        /// Status error
        /// </summary>
        STATUS_ERROR = 0x31, //49

        /// <summary>
        /// SCRP paiting key error
        /// .</summary>
        SCRP_PAITING_KEY_ERROR = 0x32, //50
      
        /// <summary>
        /// CVMAPP request encrypted rsa key erro
        /// </summary>
        CVMAPP_ENC_RSA_KEY_ERROR = 0x33, //51
      
        /// <summary>
        /// CVMAPP request auth rsa key erro
        /// </summary>
        CVMAPP_AUTH_RSA_KEY_ERROR = 0x34, //52

        /// <summary>
        /// CVMAPP request token rsa key erro
        /// </summary>
        CVMAPP_TOKEN_RSA_KEY_ERROR = 0x35, //53
      
        /// <summary>
        /// SCRP get random failed
        /// </summary>
        SCRP_GET_RANDOM_FAILED = 0x36, //54
      
        /// <summary>
        /// CVMAPP RSA key sign data error
        /// </summary>
        CVMAPP_RSA_KEY_SIGN_DATA_ERROR = 0x37, //55
      
        /// <summary>
        /// CVMAPP RSA key encryption data error
        /// </summary>
        CVMAPP_RSA_KEY_ENCRYPTION_DATA_ERROR = 0x38, //56
      
        /// <summary>
        /// Data shared key failed
        /// </summary>
        DATA_SHARED_KEY_FAILED = 0x39, //57
      
        /// <summary>
        /// PIN shared key failed
        /// </summary>
        PIN_SHARED_KEY_FAILED = 0x3A, //58
      
        /// <summary>
        /// Safety access not allow
        /// </summary>
        SAFETY_ACCESS_NOT_ALLOW = 0x3B, //59
      
        /// <summary>
        /// No refresh token
        /// </summary>
        NO_REFRESH_TOKEN = 0x3C, //60
      
        /// <summary>
        /// Online approved
        /// </summary>
        ONLINE_APPROVED = 0x3D, //61
      
        /// <summary>
        /// Auto switch ok
        /// </summary>
        AUTO_SWITCH_OK = 0x50, //80
      
        /// <summary>
        /// Auto switch failed
        /// </summary>
        AUTO_SWITCH_FAILED = 0x51, //81

        /// <summary>
        /// Command 67: No payment operation has been performed
        /// </summary>
        NO_PAYMENT_OCCURED = 0x57, // 87

        /// <summary>
        /// VAS container missed during report this command
        /// </summary>
        VAS_CONTAINER_MISSED = 0x5A, // 90

        /// <summary>
        /// Object not exists
        /// </summary>
        DATA_NOT_EXIST = 0x60, // 96

        /// <summary>
        /// Data Full
        /// </summary>
        DATA_FULL = 0x61, // 97

        /// <summary>
        /// Write Flash Error
        /// </summary>
        WRITE_FLASH_ERROR = 0x62, // 98

        /// <summary>
        /// Object did not receive all data expected when written
        /// </summary>
        OK_HAVE_NEXT = 0x63, // 99

        /// <summary>
        /// Kernel Disabled,
        /// Self Test Failure
        /// </summary>
        KERNEL_DISABLED_SELF_TEST_FAILURE = 0x64, // 100


        /// <summary>
        /// From 0x64 the numbering jumps to 0x70, leaving 0x65 to 0x6F unnamed.
        /// </summary>
        ANTENNA_ERROR = 0x70, //112

        /// <summary>
        /// A “retry counter” decreased to it’s lowest allowable value, and the required action can no longer occur.
        /// </summary>
        IDG_STATUS_RETRY_COUNTER_ARRIVED = 0x71, // 113

        /// <summary>
        /// 0x80 is the first value here with the byte's top bit set. Any value up to 0xFF fits the
        /// byte underlying type, and a member above that would not compile.
        /// </summary>
        USE_ANOTHER_CARD = 0x80, // 128

        INSERT_OR_SWIPE_CARD = 0x81, // 129 

        /// <summary>
        /// No general purpose encryption DUKPT key exists in that bank.
        /// </summary>
        DATA_ENCRYPTION_KEY_NOT_EXISTS = 0x90, // 144 

        /// <summary>
        /// The DUKPT KSN counter for GP encryption has reached 2097151 and can no longer be incremented.
        /// </summary>
        DATA_ENCRYPTION_KEY_KSN_EXHAUSTED = 0x91, // 145

        /// <summary>
        /// No MAC DUKPT key exists in the selected bank.
        /// </summary>
        MAC_DUKPT_KEY_NOT_EXISTS = 0x92, // 146

        /// <summary>
        /// The MAC KSN counter for MAC DUKPT operations has reached 2097151 and can no longer be incremented.
        /// </summary>
        MAC_DUKPT_KEY_KSN_EXHAUSTED = 0x93, // 147

        /// <summary>
        /// No secure card read performed.
        /// </summary>
        NO_DEK = 0x94, // 148

        /// <summary>
        /// Status Request with requested mask bit 33 set to 1: Encryption not supported by the specific device sub model.
        /// </summary>
        ENCRYPTION_SWITCH_OFF = 0x95, // 149

        /// <summary>
        /// 0xA0 to 0xA5 run without gaps and end the enum, so bytes 0xA6 to 0xFF have no name.
        /// </summary>
        SCREEN_OBJECT_ALREADY_EXISTS = 0xA0, // 160


        SDCARD_NOT_EXISTS = 0xA1, // 161

        QRCODE_DETECTION_FAILED = 0xA2, // 162

        CARD_INSERTION_ERROR = 0xA3, // 163

        CARD_INSERTION_ERROR_MOTOR = 0xA4, // 164

        LCD_CONTROL_REJECTED_LCD_OFF = 0xA5 // 165
    }

    /// <summary>
    /// This enumeration is used to indicate the IDG message status code in BootLoader.
    /// </summary>
    public enum IDGStatusCodeBootloader : byte
    {

        /// <summary>
        /// Try to flash something that is not signed with encrypted key
        /// </summary>
        NEED_ENCRYPTED_FIRMWARE_ONLY = 0x11, // 17
    }

    /// <summary>
    /// This enumeration is used to indicate the IDG message status code in ILM Extension.
    /// </summary>
    public enum IDGStatusCodeILM : byte
    {
        // Bit[5]: Index was not in the message index parameter list (the EMV L2 allowed values).
        ILM_UNSUPPORTED_INDEX = 0x20, // 32

        // Bit[4]: Indexes were received in the wrong order.
        ILM_UNEXPECTED_SEQ_COUNTER = 0x21, // 33

        // Bit[3] to Bit[2]: Bitmap is improper, because B3 is 0 and B2 is not 0, this is an improper bitmap.
        ILM_IMPROPER_BITMAP = 0x22, // 34

        // Bit[0]: Message index does not have a message.
        ILM_MESSAGE_INDEX_NOT_AVAILABLE = 0x25, // 37

        /// <summary>
        /// Continues from 0x25 without a gap. This enum skips 0x23 and 0x24, which IDGStatusCode
        /// defines.
        /// </summary>
        ILM_VERSION_INFORMATION_MISSMATCH = 0x26, // 38: HOST sends the same language but a different message length, checksum, or flags for a message index available in the ILM.

        /// <summary>
        /// HOST does not send commands in correct indexes order but it also does not send a language-not-supported result.
        /// </summary>
        ILM_NOT_SENDING_COMMANDS_IN_CORRECT_INDEX_MESSAGE_INDEX = 0x27, // 39

        /// <summary>
        /// The response timer is started after the group transaction begins and expires after 60 seconds.
        /// </summary>
        ILM_TIMEOUT_OR_NEXT_MESSAGE_NOT_RECEIVED = 0x28, // 40

        ILM_LANGUAGE_IS_NOT_AVAILABLE_FOR_VIEWING = 0x29, // 41

        ILM_OTHER_LANGUAGE_NOT_SUPPORTED = 0x2A, // 42
    }

    /// <summary>
    /// This enumeration is used to indicate the IDG message status code in KeyMgr.
    /// </summary>
    public enum IDGStatusCodeKeyMgr : byte
    {
        /// <summary>
        /// Input/output error.
        /// </summary>
        SAM_TRANSCEIVER_ERROR = 0x20, // 32

        /// <summary>
        /// Device status information is too short or too long.
        /// </summary>
        SAM_LENGTH_ERROR_DATA_RETURNED = 0x21, // 33

        /// <summary>
        /// SAM_UNKNOWN_ERROR.
        /// </summary>
        SAM_UNKNOWN_ERROR = 0x41, // 65

        /// <summary>
        /// The command sent to the cryptographic engine is invalid. 
        /// </summary>
        SAM_INVALID_DATA_DETECTED = 0x42, // 66

        /// <summary>
        /// Incomplete data is received from host. 
        /// </summary>
        SAM_INCOMPLETED_DATA_DETECTED = 0x43, // 67

        /// <summary>
        /// unsupported request
        /// </summary>
        SAM_RESERVED = 0x44, // 68

        /// <summary>
        /// The hash algorithm is not supported by the key manager or by the cryptographic chip. 
        /// </summary>
        SAM_INVALID_HASH_ALGO = 0x45, // 69

        /// <summary>
        /// The encryption algorithm is not supported by the key manager or by the cryptographic chip. 
        /// </summary>
        SAM_INVALID_ENCRYPTION_ALGO = 0x46, // 70

        /// <summary>
        /// The imported module size is not supported by the key manager or by the cryptographic card reader and LCD module. 
        /// </summary>
        SAM_INVALID_MODULE_LENGTH = 0x47, // 71

        /// <summary>
        /// The imported public exponential is not supported by the key manager or by the cryptographic card reader and LCD module. 
        /// </summary>
        SAM_INVALID_EXPONENT = 0x48, // 72

        /// <summary>
        /// A key with the same RID:KeyType:Index object tag already exists in the key storage.
        /// </summary>
        SAM_KEY_ALREADY_EXISTS = 0x49, // 73

        /// <summary>
        /// There is not enough room to import a new RID into the key tree system. 
        /// </summary>
        SAM_NO_SPACE_FOR_NEW_RID = 0x4A, // 74

        /// <summary>
        /// The key cannot be imported into the key storage due to key storage unavailable.
        /// </summary>
        SAM_KEY_NOT_FOUND = 0x4B, // 75

        /// <summary>
        /// During the transceiving, the cryptographic chip idles currently and cannot responds. 
        /// </summary>
        SAM_CRYPTO_NOT_RESPONDING = 0x4C, // 76

        /// <summary>
        /// SAM_CRYPTO_COMMUNICATION_ERROR.
        /// </summary>
        SAM_CRYPTO_COMMUNICATION_ERROR = 0x4D, // 77

        /// <summary>
        /// All the key slots are occupied.
        /// </summary>
        SAM_ALL_KEY_SLOTS_FULL = 0x4F, // 79

    }


    /// <summary>
    /// Enumerated values to represent supported IDTech peripheral products.
    /// </summary>
    public enum PeripheralProduct
    {
        /// <summary>
        /// Unknown or unsupported product.
        /// </summary>
        unknown,

        /// <summary>
        /// The IDTech VP3300 peripheral.
        /// </summary>
        VP3300,

        /// <summary>
        /// The IDTech VP6800 peripheral.
        /// </summary>
        VP6800,

    }

    /// <summary>
    /// Uses ulong because WindowsErrorsBegin is 0x100000000, one past the uint maximum 0xFFFFFFFF,
    /// so int or uint could not hold these members.
    /// </summary>
    public enum ZSDKErrorCode : ulong
    {
        /// <summary>
        /// GeneralError is 0, so default(ZSDKErrorCode) and an unassigned field of this type both
        /// read as GeneralError.
        /// </summary>
        GeneralError = 0x00000000,			/**< a general unknown error occurred */
        /// <summary>
        /// From here to NotImplemented the values count up by one, from 1 to 10, and 0x0B to 0xFFF
        /// have no member.
        /// </summary>
        AlreadyInUse = 0x00000001,			/**< the resource is already in use by some other module */
        AlreadyRegistered = 0x00000002,			/**< the resource is already registered */
        NotFound = 0x00000003,			/**< the resource is not found */
        InvalidParameter = 0x00000004,			/**< a parameter is invalid */
        InvalidInputData = 0x00000005,			/**< invalid input data */
        Timeout = 0x00000006,			/**< the operation timed out */
        Canceled = 0x00000007,			/**< the operation canceled. */
        Exception = 0x00000008,			/**< a exception occured during the operation. */
        UnexpectedException = 0x00000009,   /**< an unexpected exception occured during the operation. */
        NotImplemented = 0x0000000a,	/**< the function was not implemented in this module */

        /// <summary>
        /// The device group starts at 0x1000, 4096 in decimal.
        /// </summary>
        GeneralDeviceError = 0x00001000,	/**< a general device specific error occurred */
        DeviceAutoPullModeEnabled = 0x00001001,	/**< auto-pull mode is enable */
        DeviceNotInApplicationMode = 0x00001002,			/**< device is not in application mode */
        /// <summary>
        /// The device group uses only 0x1000 to 0x1003, and nothing is named from 0x1004 up to
        /// IDGCodeBegin.
        /// </summary>
        UnsupportedDeviceResponse = 0x00001003,                 /**< unsupported response for device */
        /// <summary>
        /// IDGCodeBegin and IDGCodeEnd bound the inclusive span 0x00010000 to 0x0001FFFF, 65536
        /// values. A value v is inside when IDGCodeBegin &lt;= v and v &lt;= IDGCodeEnd; for
        /// example 0x00010008 is inside and 0x00020000 is not.
        /// </summary>
        IDGCodeBegin = 0x00010000,			/**< begin of the IDG code */
        IDGCodeEnd = 0x0001ffff,			/**< end of the IDG code */
        /// <summary>
        /// The span 0x100000000 to 0x1FFFFFFFF holds 2^32 values. Both bounds exceed uint, so
        /// comparisons against them must use ulong, e.g. 0x100000005 lies inside.
        /// </summary>
        WindowsErrorsBegin = 0x100000000,	/**< begin of the Windows error code */
        WindowsErrorsEnd = 0x1ffffffff,     /**< end of the Windows error code */
    };

}
