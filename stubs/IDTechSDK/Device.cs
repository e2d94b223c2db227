/*
 * Stand-in for the host SDK (not the real one): the current device, the host's callbacks, the
 * reader connections and the parser that reads frames back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IDTechSDK
{
    public static class IDT_Device
    {
        public static bool isZSDK;

        private static IDT_DEVICE_Types _deviceType = IDT_DEVICE_Types.IDT_DEVICE_UNKNOWN;
        private static string _ident = "";

        /// <summary>Host callbacks: device type, serial number or message, reader ident.</summary>
        public static Action<IDT_DEVICE_Types, string, string> ConnectedCallback;
        public static Action<IDT_DEVICE_Types, string, string> DisconnectedCallback;
        public static Action<string> MessageCallback;
        /// <summary>Host callback for frames that no transaction callback takes.</summary>
        public static CallBackIP DataCallback;

        public static IDT_DEVICE_Types getDeviceType()
        {
            return _deviceType;
        }

        public static string getDeviceIdent()
        {
            return _ident;
        }

        public static void setDeviceType(IDT_DEVICE_Types type, DEVICE_INTERFACE_Types deviceInterface, string ident)
        {
            _deviceType = type;
            _ident = ident ?? "";
        }

        public static void sendCallbackConnected(IDT_DEVICE_Types type, string serialNumber, string ident)
        {
            ConnectedCallback?.Invoke(type, serialNumber, ident);
        }

        public static void sendCallbackDisconnected(IDT_DEVICE_Types type, string serialNumber, string ident)
        {
            DisconnectedCallback?.Invoke(type, serialNumber, ident);
        }

        public static void sendCallbackMessage(string msg)
        {
            MessageCallback?.Invoke(msg);
        }
    }

    public class IDTechComm
    {
        public string ident;
        public object zmqDevice;
        public CallBackIP transactionCallback;
        public CallBackIP msrCallback;
        public CallBackIP msrDecodeErrorCallback;
        public CallBackIP msrTimeoutCallback;
        public CallBackIP errorCallback;
        public int _timeout;
        public bool _allowFallback;
        public bool emvEvent;
        public readonly Parser parse;

        private readonly IDT_DEVICE_Types _deviceType;

        public IDTechComm(string ident, IDT_DEVICE_Types deviceType, DEVICE_INTERFACE_Types deviceInterface, DEVICE_PROTOCOL_Types protocol, int port, object device)
        {
            this.ident = ident;
            _deviceType = deviceType;
            zmqDevice = device;
            parse = new Parser(this);
        }

        public IDT_DEVICE_Types getDeviceType()
        {
            return _deviceType;
        }

        /// <summary>
        /// Clears the MSR and error callbacks; the transaction callback is set per transaction and
        /// stays.
        /// </summary>
        public void clearAllCallbacks()
        {
            msrCallback = null;
            msrDecodeErrorCallback = null;
            msrTimeoutCallback = null;
            errorCallback = null;
        }

        /// <summary>EMV modes belong to the reader; this stand-in keeps none.</summary>
        public void setFastEMV(bool fastEMV)
        {
        }

        public void setSetEMV(bool setEMV, string tags)
        {
        }

        /// <summary>Data from the reader, as a frame.</summary>
        public void DataReceived(byte[] data)
        {
            parse.processReceivedData(_deviceType, data);
        }
    }

    public class Parser
    {
        private readonly IDTechComm _comm;

        public Parser(IDTechComm comm)
        {
            _comm = comm;
        }

        /// <summary>
        /// Reads a frame made by Common.grsiP2Command back and hands its event and data to the
        /// transaction callback, or to the host's data callback when it is not a transaction event
        /// or no transaction callback is set.
        /// </summary>
        public void processReceivedData(IDT_DEVICE_Types type, byte[] frame)
        {
            byte command, status;
            byte[] data;
            if (!Common.readP2Frame(frame, out command, out status, out data))
                return;
            var callback = command == (byte)EVENT_STATUS.EVENT_TRANSACTION_STATUS ? _comm.transactionCallback : null;
            (callback ?? IDT_Device.DataCallback)?.Invoke(_comm, command, status, data);
        }
    }

    public static class Profile
    {
        public static List<IDTechComm> connectionDict = new List<IDTechComm>();
        public static readonly SdkLogManager logManager = new SdkLogManager();

        /// <summary>The comm of that reader; an empty ident means the current device.</summary>
        public static IDTechComm getComm(string ident)
        {
            if (string.IsNullOrEmpty(ident))
                ident = IDT_Device.getDeviceIdent();
            lock (connectionDict)
            {
                return connectionDict.FirstOrDefault(c => c.ident == ident);
            }
        }

        public static void closeAllDevices()
        {
            List<IDTechComm> comms;
            lock (connectionDict)
            {
                comms = connectionDict.ToList();
                connectionDict.Clear();
            }
            IDT_Device.setDeviceType(IDT_DEVICE_Types.IDT_DEVICE_UNKNOWN, DEVICE_INTERFACE_Types.DEVICE_INTERFACE_UNKNOWN, "");
            foreach (var comm in comms)
                IDT_Device.sendCallbackDisconnected(comm.getDeviceType(), "", comm.ident);
        }
    }

    public class SdkLogManager
    {
        public NLog.Logger GetCommonLogger()
        {
            return NLog.LogManager.GetLogger("IDTechSDK");
        }
    }

    public static class JSON
    {
        public static T Parse<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    }
}
