/*
 * Sends contactless configuration and online-authorisation display commands to the
 * PeripheralDevice passed as zmq and maps each reply onto a RETURN_CODE. Each method checks its
 * byte-array lengths first, sends one command, waits through VeltaZo.WaitForResponse, then reports
 * a timeout, success or the device status shifted by ZSDK_STATUS_BASE. The instance is a lazily
 * created singleton reached through SharedController; initSC only forces its creation.
 */
using IDTechSDK;
using DordeVia.Model;
using DordeVia.Model.Client.DeviceInfo;
using DordeVia.Model.Client.Transactions;
using MilaRexZSDKLibrary.Model.Server;

namespace TorvoVio
{
    public class IDTech_ctls_zmq
    {
        /// <summary>
        /// A raw reply status of 3 plus this base equals ZSDK_STATUS_SUCCESS; any other status is
        /// returned as base plus status, e.g. 7 gives 0xDE07.
        /// </summary>
        private const int ZSDK_STATUS_BASE = 0xDE00;
        private const RETURN_CODE ZSDK_STATUS_SUCCESS = (RETURN_CODE)0xDE03;

        public static volatile IDTech_ctls_zmq sharedController = null;

        public static void initSC() { var controller = SharedController; }

        public static IDTech_ctls_zmq SharedController
        {
            get
            {
                if (IDTech_ctls_zmq.sharedController == null)
                {
                    // Double-checked locking: the volatile field and the repeated null test inside
                    // the lock let concurrent first callers end up with the same instance.
                    lock (typeof(IDTech_ctls_zmq))
                    {
                        if (IDTech_ctls_zmq.sharedController == null)
                        {
                            IDTech_ctls_zmq.sharedController = new IDTech_ctls_zmq();
                        }
                    }
                }

                return IDTech_ctls_zmq.sharedController;
            }
        }

        public RETURN_CODE ctls_setConfigurationGroup(byte[] tlv, object zmq)
        {
            // A null or empty TLV is rejected before anything reaches the device, and both cases
            // report INVALID_LENGTH.
            if (tlv == null)
            {
                return RETURN_CODE.RETURN_CODE_INVALID_LENGTH;
            }

            if (tlv.Length == 0)
            {
                return RETURN_CODE.RETURN_CODE_INVALID_LENGTH;
            }

            PeripheralDevice d = (PeripheralDevice)zmq;
            // The whole TLV buffer travels as the single command parameter; it is not parsed or
            // checked here beyond being non-empty.
            var cmd = d.SendCommand<CommandSetConfigurableGroup>(new object[] { tlv }, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }

        public RETURN_CODE ctls_updateBalance(byte statusCode, byte[] authCode, byte[] date, byte[] time, object zmq)
        {
            // Each array may be null and is then sent as null; a non-null one must be exactly 6, 3
            // and 3 bytes for authCode, date and time, otherwise nothing is sent.
            if (authCode != null && authCode.Length != 6)
            {
                return RETURN_CODE.RETURN_CODE_INVALID_LENGTH;
            }
            if (date != null && date.Length != 3)
            {
                return RETURN_CODE.RETURN_CODE_INVALID_LENGTH;
            }
            if (time != null && time.Length != 3)
            {
                return RETURN_CODE.RETURN_CODE_INVALID_LENGTH;
            }

            PeripheralDevice d = (PeripheralDevice)zmq;
            // The four values go to CommandDisplayOnlineAuth in this order, statusCode first.
            var cmd = d.SendCommand<CommandDisplayOnlineAuth>(new object[] { statusCode, authCode, date, time }, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }
    }
}
