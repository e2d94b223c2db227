/*
 * Stand-in for the host SDK (not the real one): the codes and kinds that the controller and the
 * reader operations use.
 */
namespace IDTechSDK
{
    public enum RETURN_CODE
    {
        RETURN_CODE_DO_SUCCESS = 0,
        RETURN_CODE_DO_FAIL = 1,
        RETURN_CODE_INVALID_LENGTH = 2,
        RETURN_CODE_INVALID_DATA = 3,
        RETURN_CODE_CONFIG_ERROR = 4,
        RETURN_CODE_Busy = 5,
        RETURN_CODE_STATE_OFF = 6,
        RETURN_CODE_TIMEOUT = 7
    }

    public enum IDT_DEVICE_Types
    {
        IDT_DEVICE_UNKNOWN,
        IDT_DEVICE_zmq
    }

    public enum DEVICE_INTERFACE_Types
    {
        DEVICE_INTERFACE_UNKNOWN,
        DEVICE_INTERFACE_USB
    }

    public enum DEVICE_PROTOCOL_Types
    {
        DEVICE_PROTOCOL_UNKNOWN,
        DEVICE_PROTOCOL_GRASSHOPPER
    }

    /// <summary>
    /// The event a frame from the reader carries, in its command byte.
    /// </summary>
    public enum EVENT_STATUS : byte
    {
        EVENT_TRANSACTION_STATUS = 0x02
    }

    /// <summary>
    /// Status bytes of a transaction-status event that tell why no card data came.
    /// </summary>
    public enum TIMEOUTCODE : byte
    {
        TAG_STSTUS_TIMEOUT = 0x08,
        TAG_CARD_REMOVED = 0x0A
    }

    /// <summary>
    /// Hands a decoded frame to the host: the comm it reached, its command and status bytes, and its
    /// data.
    /// </summary>
    public delegate void CallBackIP(IDTechComm comm, byte command, byte status, byte[] data);
}
