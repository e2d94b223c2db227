/*
 * Reads the device serial number through the PeripheralDevice passed as zmq and maps the reply
 * onto an IDTechSDK RETURN_CODE. The method sends one command, waits through
 * VeltaZo.WaitForResponse and reports a timeout, success or the shifted device status, with the
 * instance reached through SharedController.
 */
using IDTechSDK;
using DordeVia.Model;
using DordeVia.Model.Client.DeviceInfo;

namespace TorvoVio
{
    public class IDTech_config_zmq
    {
        /// <summary>
        /// Reply statuses are shifted by this base to land in the RETURN_CODE range; a raw status
        /// of 3 becomes 0xDE03, which equals ZSDK_STATUS_SUCCESS.
        /// </summary>
        private const int ZSDK_STATUS_BASE = 0xDE00;
        private const RETURN_CODE ZSDK_STATUS_SUCCESS = (RETURN_CODE)0xDE03;

        public static volatile IDTech_config_zmq sharedController = null;

        public static void initSC() { var controller = SharedController; }

        public static IDTech_config_zmq SharedController
        {
            get
            {
                if (IDTech_config_zmq.sharedController == null)
                {
                    // Double-checked locking: the volatile field and the second null test inside
                    // the lock make concurrent first callers share one instance.
                    lock (typeof(IDTech_config_zmq))
                    {
                        if (IDTech_config_zmq.sharedController == null)
                        {
                            IDTech_config_zmq.sharedController = new IDTech_config_zmq();
                        }
                    }
                }

                return IDTech_config_zmq.sharedController;
            }
        }

        public RETURN_CODE config_getSerialNumber(ref string sNumber, object zmq)
        {
            CommandGetDeviceSerialNumber cmdGetdeviceSerialNumber = ((PeripheralDevice)zmq).SendCommand<CommandGetDeviceSerialNumber>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmdGetdeviceSerialNumber);

            // No command or no reply counts as a timeout; any status other than 3 is returned
            // shifted, e.g. status 5 comes back as 0xDE05.
            if (cmdGetdeviceSerialNumber == null || cmdGetdeviceSerialNumber.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmdGetdeviceSerialNumber.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                // sNumber is written only on success and keeps the caller's value otherwise.
                sNumber = cmdGetdeviceSerialNumber.CurrentResponse.Payload.ToString();
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmdGetdeviceSerialNumber.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }
    }
}
