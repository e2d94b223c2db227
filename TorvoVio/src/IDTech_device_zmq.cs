/*
 * Drives a payment reader through the PeripheralDevice passed as zmq: device queries such as
 * firmware, bootloader, module, hardware, VID/PID, clock and self-check time, raw pass-through
 * commands, and transaction start and cancel. Most methods send one command, wait through
 * VeltaZo.WaitForResponse and map a missing reply to RETURN_CODE_TIMEOUT, status 3 to success and
 * any other status to 0xDE00 plus that status. device_startTransaction instead checks its
 * arguments, prepares the IDTechComm of the SDK profile named by ident, fills in default TLV tags
 * and hands the send to startTransOnThread on a pool task, returning success at once. The
 * transaction outcome then reaches the SDK only through comm.parse.processReceivedData, so callers
 * learn it from their callbacks rather than from the return value.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using IDTechSDK;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using DordeVia.Model;
using DordeVia.Model.Client;
using DordeVia.Model.Client.DeviceInfo;
using DordeVia.Model.Client.Transactions;
using MilaRexZSDKLibrary.Model.Server;

namespace TorvoVio
{
    public class IDTech_device_zmq
    {
        /// <summary>
        /// Device statuses are added to this base; status 3 gives 0xDE03, the success value below.
        /// </summary>
        private const int ZSDK_STATUS_BASE = 0xDE00;
        private const RETURN_CODE ZSDK_STATUS_SUCCESS = (RETURN_CODE)0xDE03;

        public static volatile IDTech_device_zmq sharedController = null;

        public static void initSC() { var controller = SharedController; }

        public static IDTech_device_zmq SharedController
        {
            get
            {
                if (IDTech_device_zmq.sharedController == null)
                {
                    // Double-checked locking: the volatile field and the repeated null test under
                    // the lock give concurrent first callers one shared instance.
                    lock (typeof(IDTech_device_zmq))
                    {
                        if (IDTech_device_zmq.sharedController == null)
                        {
                            IDTech_device_zmq.sharedController = new IDTech_device_zmq();
                        }
                    }
                }

                return IDTech_device_zmq.sharedController;
            }
        }

        public RETURN_CODE device_controlUserInterface(byte[] values, object zmq)
        {
            // Exactly four bytes are required; they become the four
            // MiscControlUserInterfaceRequest constructor arguments in array order.
            if (values == null || values.Length != 4)
            {
                return RETURN_CODE.RETURN_CODE_INVALID_DATA;
            }

            PeripheralDevice d = (PeripheralDevice)zmq;
            var msg = new MiscControlUserInterfaceRequest(values[0], values[1], values[2], values[3]);
            var cmd = d.SendCommand<CommandMiscControlUserInterface>(new object[] { msg }, null, null, true, 3);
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

        public RETURN_CODE device_startTransaction(double amount, double amtOther, int exponent, int type, int timeout, Byte[] tags, Byte[] options, Boolean isFastEMV = false, int transMode = 0, CallBackIP callback = null, string ident = "", int dfef37 = 0, object zmq = null)
        {
            // Amounts outside 0 to 9999999999.99 are refused, as is a timeout outside 0 to 255,
            // the range that fits the byte sent to the device; all three report INVALID_LENGTH.
            if (amount < 0 || amount > 9999999999.99)
            {
                return RETURN_CODE.RETURN_CODE_INVALID_LENGTH;
            }

            if (amtOther < 0 || amtOther > 9999999999.99)
            {
                return RETURN_CODE.RETURN_CODE_INVALID_LENGTH;
            }

            if (timeout < 0 || timeout > 255)
            {
                return RETURN_CODE.RETURN_CODE_INVALID_LENGTH;
            }

            // ident selects the IDTechSDK profile connection whose parser and callbacks receive
            // the transaction result; if there is none, nothing is sent and CONFIG_ERROR is
            // returned.
            IDTechComm comm = IDTechSDK.Profile.getComm(ident);
            if (comm == null)
            {
                return RETURN_CODE.RETURN_CODE_CONFIG_ERROR;
            }

            comm.clearAllCallbacks();
            comm.transactionCallback = callback;

            comm.setFastEMV(isFastEMV);
            comm.setSetEMV(false, "");

            comm.clearAllCallbacks();

            var zmqDevice = (PeripheralDevice)zmq;

            if (comm != null)
            {
                // The three MSR callbacks are set to null, so no magnetic-stripe handler stays
                // attached for this transaction.
                comm.msrCallback = null;
                comm.msrDecodeErrorCallback = null;
                comm.msrTimeoutCallback = null;
            }

            // GUI notifications are requested with a value of 60 before the transaction; the reply
            // is waited for but not checked, so a failure here does not stop the transaction.
            var cmd1 = zmqDevice.SendCommand<CommandReceiveGUINotifications>(new object[] { new ReceiveGUINotificationsRequestData(60) }, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd1);

            comm._timeout = timeout;
            // timeout was range-checked above, so this cast cannot wrap.
            byte bTimeout = (byte)timeout;

            if (tags == null)
            {
                // A null buffer becomes empty so the parser still yields a dictionary for the
                // defaults; keys are tag names in hex text, and any tag the caller supplies is
                // kept in place of the defaults below.
                tags = new byte[] { };
            }
            Dictionary<String, String> tagsDict = Common.processTLVUnencrypted(tags, false);

            String val;

            //  [1] DFEF37 tag
            if (!tagsDict.TryGetValue("DFEF37", out val))
            {
                // A missing DFEF37 is filled from dfef37: 1 to 7 gives a two-digit value, e.g. 3
                // gives "03", while 0 or anything above 7 gives "07".
                if (dfef37 == 0 || dfef37 > 7)
                {
                    //default value.
                    tagsDict.Add("DFEF37", "07");
                }
                else
                {
                    tagsDict.Add("DFEF37", "0" + dfef37);
                }
            }

            //  [1.1] DFEF3C tag
            if (!tagsDict.TryGetValue("DFEF3C", out val))
            {
                // The two DFEF3C defaults differ only in the first byte, 01 when
                // comm._allowFallback is set and 00 otherwise.
                if (comm._allowFallback)
                {
                    tagsDict.Add("DFEF3C", "010060");
                }
                else
                {
                    tagsDict.Add("DFEF3C", "000060");
                }
            }

            // When DFEF37 is anything but 01, 03, 05 or 07, a DFEF3C starting with 01 is rewritten
            // to start with 00, caller-supplied or not; e.g. DFEF37 "02" turns "010060" into
            // "000060". Substring(2, 4) needs a value of at least six characters.
            if (tagsDict.TryGetValue("DFEF37", out val) && !(val.Equals("01") || val.Equals("03") || val.Equals("05") || val.Equals("07")))
            {
                if (tagsDict.TryGetValue("DFEF3C", out val) && val.StartsWith("01"))
                {
                    tagsDict["DFEF3C"] = "00" + val.Substring(2, 4);
                }
            }

            if (!tagsDict.TryGetValue("9F02", out val)) // do not send if SDK clients send it
            {
                // 9F02 is built as 12 decimal digits: integer digits right-aligned, then exactly
                // exponent fraction digits. Example: 12.5 with exponent 2 splits into "12" and
                // "5", mover becomes "50", and the tag is "000000001250".
                String[] partsAmount = Common.Split(amount.ToString(CultureInfo.InvariantCulture), '.');
                char[] decimalPlaces = { };
                if (partsAmount.Length == 2)
                {
                    decimalPlaces = partsAmount[1].ToCharArray();
                }
                char[] mover = new char[exponent];
                char[] innerAmount = partsAmount[0].ToCharArray();

                int count;

                for (int i = 0; i < exponent; i++)
                {
                    mover[i] = '0';
                }

                count = mover.Length;

                // Extra fraction digits are dropped, not rounded: 1.239 with exponent 2 gives
                // mover "23"; fewer digits leave trailing zeros.
                if (decimalPlaces.Length < count)
                {
                    count = decimalPlaces.Length;
                }

                for (int i = 0; i < count; i++)
                {
                    mover[i] = decimalPlaces[i];
                }

                char[] charArray = new char[12];

                for (int i = 0; i < charArray.Length; i++)
                {
                    charArray[i] = '0';
                }

                count = 0;
                // Integer digits end just before the exponent digits; if integer digits plus
                // exponent exceed 12, the start index is negative and the write throws.
                for (int i = 12 - innerAmount.Length - mover.Length; count < innerAmount.Length; ++i)
                {
                    charArray[i] = innerAmount[count++];
                }

                count = 0;

                for (int i = 12 - mover.Length; count < mover.Length; ++i)
                {
                    charArray[i] = mover[count++];
                }

                // A zero amount sends no 9F02 at all rather than twelve zeros.
                if (amount > 0)
                {
                    tagsDict.Add("9F02", new string(charArray));
                }
            }

            //  9F03 (Amount Other)
            if (!tagsDict.TryGetValue("9F03", out val))
            {
                // Same 12-digit layout as 9F02, using amtOther with the same exponent; e.g. 5 with
                // exponent 2 gives "000000000500".
                String[] partsAmountOther = Common.Split(amtOther.ToString(CultureInfo.InvariantCulture), '.');

                char[] decimalPlaces = { };
                if (partsAmountOther.Length == 2)
                {
                    decimalPlaces = partsAmountOther[1].ToCharArray();
                }
                char[] mover = new char[exponent];
                char[] innerAmtOther = partsAmountOther[0].ToCharArray();
                int count;
                for (int i = 0; i < exponent; i++)
                {
                    mover[i] = '0';
                }

                count = mover.Length;

                if (decimalPlaces.Length < count)
                {
                    count = decimalPlaces.Length;
                }

                for (int i = 0; i < count; i++)
                {
                    mover[i] = decimalPlaces[i];
                }

                char[] charArray = new char[12];

                for (int i = 0; i < charArray.Length; i++)
                {
                    charArray[i] = '0';
                }

                count = 0;
                for (int i = 12 - innerAmtOther.Length - mover.Length; count < innerAmtOther.Length;)
                {
                    charArray[i] = innerAmtOther[count++];
                    i++;
                }

                count = 0;
                for (int i = 12 - mover.Length; count < mover.Length;)
                {
                    charArray[i] = mover[count++];
                    i++;
                }

                // As with 9F02, a zero amtOther adds no 9F03 tag.
                if (amtOther > 0)
                {
                    tagsDict.Add("9F03", new string(charArray));
                }
            }

            if (!tagsDict.TryGetValue("9C", out val))
            {
                // The transaction type is written as two uppercase hex digits, e.g. type 32 gives
                // "20".
                tagsDict.Add("9C", type.ToString("X2"));
            }

            // The device call runs on a thread-pool task with the encoded tags, so success here
            // means only that the request was queued; later failures surface only through comm's
            // parser.
            Task.Factory.StartNew(() => startTransOnThread(zmqDevice, comm, bTimeout, Common.encodeTags(tagsDict)), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);

            return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
        }

        void startTransOnThread(PeripheralDevice zmqDevice, IDTechComm comm, byte timeout, byte[] tlv)
        {
            // emvEvent is raised before sending, and both failure branches below lower it again
            // after reporting.
            comm.emvEvent = true;

            var cmd = zmqDevice.SendCommand<CommandActivateTransaction>(new object[] { new ActivateTransactionRequestData(timeout, tlv) }, null, null, true, timeout + 5);// 5s extension for the vivo timout to be effective
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                // No reply is reported as a synthetic transaction-status event carrying the
                // timeout code, fed through the same parser as real device data.
                byte[] resp = IDTechSDK.Common.grsiP2Command((byte)EVENT_STATUS.EVENT_TRANSACTION_STATUS, (byte)TIMEOUTCODE.TAG_STSTUS_TIMEOUT);
                comm.parse.processReceivedData(comm.getDeviceType(), resp);
                comm.emvEvent = false;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE != ZSDK_STATUS_SUCCESS)
            {
                // Any non-success status is reported with the card-removed code rather than the
                // device's own status.
                byte[] resp = IDTechSDK.Common.grsiP2Command((byte)EVENT_STATUS.EVENT_TRANSACTION_STATUS, (byte)TIMEOUTCODE.TAG_CARD_REMOVED);
                comm.parse.processReceivedData(comm.getDeviceType(), resp);
                comm.emvEvent = false;
            }
            else
            {
                var rpd = cmd.CurrentResponsePayload;

                // On success the Attribute byte is placed before CardData, e.g. 10 card bytes give
                // an 11-byte buffer, sent as a status-0 event.
                var data = new byte[rpd.CardData.Count + 1];
                int index = 0;
                data[index++] = rpd.Attribute;
                foreach (byte curByte in rpd.CardData)
                {
                    data[index++] = curByte;
                }

                byte[] resp = IDTechSDK.Common.grsiP2Command((byte)EVENT_STATUS.EVENT_TRANSACTION_STATUS, (byte)0, data, false);
                comm.parse.processReceivedData(comm.getDeviceType(), resp);
            }
        }

        //  Common commands
        public RETURN_CODE device_cancelTransaction(object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            // The reply status is ignored here and in device_pingDevice: any reply counts as
            // success and only a missing one is a timeout.
            var cmd = d.SendCommand<CommandCancelTransaction>(new object[] { false }, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }

            return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
        }

        public RETURN_CODE device_pingDevice(object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            var cmd = d.SendCommand<CommandMiscPingDevice>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }

            return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
        }

        public RETURN_CODE device_getFirmwareVersion(ref string version, object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            var cmd = d.SendCommand<CommandGetDeviceFirmwareVersion>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                // Here and in the other string getters the output is written only on success and
                // keeps the caller's value otherwise.
                version = cmd.CurrentResponse.Payload.ToString();
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }


        public RETURN_CODE getVID(ref short VID, object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            // VID and PID come from the same CommandGetDeviceVIDPID reply; getVID and getPID each
            // send it separately.
            var cmd = d.SendCommand<CommandGetDeviceVIDPID>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                var rpd = cmd.CurrentResponsePayload;
                // The hex text is parsed in base 16 with the 0x prefix allowed, so "0A10" gives
                // 2576; four-digit values above 7FFF come back negative, and longer text throws.
                VID = Convert.ToInt16("0x" + rpd.VID, 16);
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }

        public RETURN_CODE getPID(ref short PID, object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            var cmd = d.SendCommand<CommandGetDeviceVIDPID>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                var rpd = cmd.CurrentResponsePayload;
                PID = Convert.ToInt16("0x" + rpd.PID, 16);
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }

        public RETURN_CODE device_getBootloaderVersion(ref string version, object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            var cmd = d.SendCommand<CommandGetBootLoaderVersion>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                version = cmd.CurrentResponse.Payload.ToString();
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }

        public RETURN_CODE device_getRT1050FirmwareVersion(ref string version, object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            var cmd = d.SendCommand<CommandGetDeviceRT1050FirmwareVersion>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                version = cmd.CurrentResponse.Payload.ToString();
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }

        public RETURN_CODE device_getModuleVer(ref string moduleVer, object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            var cmd = d.SendCommand<CommandGetDeviceModuleVersions>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                moduleVer = cmd.CurrentResponse.Payload.ToString();
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }

        public RETURN_CODE device_sendVivoCommandP2_ext(byte command, byte subCommand, byte[] data, ref byte[] response, int timeout, Boolean noResponse, object zmq)
        {
            // The data bytes are widened into the int array that MiscSendDataCommand takes; null
            // or empty data sends an empty list.
            int[] list = new int[0];

            if (data != null && data.Length > 0)
            {
                list = new int[data.Length];
                Array.Copy(data, list, data.Length);
            }

            PeripheralDevice d = (PeripheralDevice)zmq;
            CommandMiscSendDataCommandNEO cmd = d.MiscSendDataCommand(command, subCommand, list, null, null, timeout);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE != ZSDK_STATUS_SUCCESS)
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
            else
            {
                // A payload of another type makes this cast throw; a null payload or null frames
                // leave response as passed while success is still returned.
                var rpd = (CommandMiscSendDataCommandNEO.MiscSendDataCommandNeoResponseData)cmd.CurrentResponse.Payload;

                if (rpd != null && rpd.ResponseFrames != null)
                {
                    // Frames are joined in order into a 4096-byte scratch buffer, then trimmed to
                    // the bytes written; more than 4096 bytes in total throws.
                    var rdata = new byte[4096];
                    int index = 0;
                    foreach (var frame in rpd.ResponseFrames)
                    {
                        foreach (var curByte in frame.Data)
                        {
                            rdata[index++] = (byte)curByte;
                        }
                    }

                    response = new byte[index];
                    Array.Copy(rdata, response, index);
                }

                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
        }

        public RETURN_CODE device_sendVivoCommandP2(byte command, byte subCommand, byte[] data, ref byte[] response, object zmq)
        {
            // Passes a timeout of 3000 and noResponse false to the extended form.
            return device_sendVivoCommandP2_ext(command, subCommand, data, ref response, 3000, false, zmq);
        }

        public RETURN_CODE device_getHardwareInfor(ref string ascii, object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            var cmd = d.SendCommand<CommandGetHardwareInformation>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                ascii = cmd.CurrentResponse.Payload.ToString();
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }

        public RETURN_CODE device_getDeviceTime(ref DateTime time, object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            var cmd = d.SendCommand<CommandGetDeviceTime>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                // The payload must be a ServerResponseDataDateTime, or the cast throws; time keeps
                // the caller's value on failure.
                ServerResponseDataDateTime rpd = (ServerResponseDataDateTime)cmd.CurrentResponse.Payload;

                time = rpd.Time;
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }

        public RETURN_CODE device_getSelfCheckTime(ref byte hour, ref byte minutes, object zmq)
        {
            PeripheralDevice d = (PeripheralDevice)zmq;
            var cmd = d.SendCommand<CommandGet24HRSelfCheckTime>(null, null, null, true, 3);
            VeltaZo.WaitForResponse(cmd);

            if (cmd == null || cmd.CurrentResponse == null)
            {
                return RETURN_CODE.RETURN_CODE_TIMEOUT;
            }
            else if ((RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE == ZSDK_STATUS_SUCCESS)
            {
                // Hours and minutes come from one reply and are both left unchanged unless the
                // status is success.
                ServerResponseDataSelfCheckTime rpd = (ServerResponseDataSelfCheckTime)cmd.CurrentResponse.Payload;
                hour = rpd.Hours;
                minutes = rpd.Minutes;
                return RETURN_CODE.RETURN_CODE_DO_SUCCESS;
            }
            else
            {
                return (RETURN_CODE)cmd.CurrentResponse.Status + ZSDK_STATUS_BASE;
            }
        }
    }
}
