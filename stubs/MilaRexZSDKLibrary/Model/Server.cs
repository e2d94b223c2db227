/*
 * Replacement for the terminal-service client library (not the real one): targeted commands,
 * server responses and the response data types that the service's payloads turn into.
 */
using MilaRexZSDKLibrary.Model.Client;
using Newtonsoft.Json.Linq;
using System;

namespace MilaRexZSDKLibrary.Model.Server
{
    public enum ResponseStatus
    {
        Failure = 0,
        Timeout = 1,
        UnknownCommand = 2,
        Success = 3,
        NoDeviceConnected = 4,
        DeviceBusy = 5,
        DeviceDisconnected = 6,
        InvalidArgument = 7
    }

    public interface IServerResponseData
    {
    }

    public class ServerResponse
    {
        public ServerResponse(ResponseStatus status, IServerResponseData payload)
        {
            Status = status;
            Payload = payload;
        }

        public ResponseStatus Status { get; private set; }
        public IServerResponseData Payload { get; private set; }
    }

    /// <summary>
    /// A command the service sends to the client of its own accord.
    /// </summary>
    public class ServerCommand
    {
        public string Name { get; set; }
        public JToken Data { get; set; }
    }

    /// <summary>
    /// A command for one reader: the target names it, and the finished handler gets the final
    /// status.
    /// </summary>
    public class ClientCommandTargeted : ClientCommand
    {
        private readonly Func<string> _getTarget;
        private readonly Func<string> _getTargetIdentifier;
        private readonly EventHandler<ResponseStatus> _commandFinished;

        public ClientCommandTargeted()
        {
        }

        public ClientCommandTargeted(Func<string> getTargetAction, Func<string> getTargetIdentifierAction, EventHandler receiveResponseAction, EventHandler<ResponseStatus> commandFinishedAction)
            : base(receiveResponseAction)
        {
            _getTarget = getTargetAction;
            _getTargetIdentifier = getTargetIdentifierAction;
            _commandFinished = commandFinishedAction;
        }

        public override string Target => _getTarget?.Invoke();
        public override string TargetIdentifier => _getTargetIdentifier?.Invoke();

        protected override void Finish(ResponseStatus status)
        {
            base.Finish(status);
            _commandFinished?.Invoke(this, status);
        }
    }

    public class ServerReponseDataString : IServerResponseData
    {
        private readonly string _value;

        public ServerReponseDataString(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }
    }

    public class ServerResponseDataBool : IServerResponseData
    {
        public ServerResponseDataBool(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public class ServerResponseDataLong : IServerResponseData
    {
        public ServerResponseDataLong(long value)
        {
            Value = value;
        }

        public long Value { get; private set; }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    /// <summary>
    /// The time as [year, month, day, hour, minute, second].
    /// </summary>
    public class ServerResponseDataDateTime : IServerResponseData
    {
        public ServerResponseDataDateTime(JArray time)
        {
            if (time != null && time.Count >= 6)
                Time = new DateTime((int)time[0], (int)time[1], (int)time[2], (int)time[3], (int)time[4], (int)time[5]);
        }

        public DateTime Time { get; private set; }
    }

    /// <summary>
    /// VID and PID as hex text, such as "0ACD".
    /// </summary>
    public class ServerResponseDataDeviceVIDPID : IServerResponseData
    {
        public ServerResponseDataDeviceVIDPID(JObject data)
        {
            VID = (string)data?["VID"];
            PID = (string)data?["PID"];
        }

        public string VID { get; private set; }
        public string PID { get; private set; }
    }

    public class ServerResponseDataSelfCheckTime : IServerResponseData
    {
        public ServerResponseDataSelfCheckTime(JObject data)
        {
            Hours = (byte?)data?["Hours"] ?? 0;
            Minutes = (byte?)data?["Minutes"] ?? 0;
        }

        public byte Hours { get; private set; }
        public byte Minutes { get; private set; }
    }

    public class ServerResponseDataMacAddress : IServerResponseData
    {
        public ServerResponseDataMacAddress(JObject data)
        {
            MacAddress = (string)data?["MacAddress"];
        }

        public string MacAddress { get; private set; }

        public override string ToString()
        {
            return MacAddress;
        }
    }
}

namespace MilaRexZSDKLibrary.Model.Server.NeoServer.Payload
{
    /// <summary>
    /// Function numbers of the PAE service.
    /// </summary>
    public enum PAEServicePayload
    {
        EnumeratePaeDevices = 2
    }
}
