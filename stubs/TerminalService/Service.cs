/*
 * Stand-in for the terminal service (not the real one): answers the client's commands from the
 * simulated readers' state and the request's data, and pushes hot-plug events and GUI
 * notifications to the clients that subscribed to them.
 */
using DordeVia.Model.Client;
using DordeVia.Model.Client.Transactions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace TerminalService
{
    public class Service
    {
        // The client library's ResponseStatus numbers.
        public const int Failure = 0, Timeout = 1, UnknownCommand = 2, Success = 3, NoDeviceConnected = 4, InvalidArgument = 7;

        private class Subscriber
        {
            public Action<JObject> Send;
            public JToken Id;
            public DateTime Until;
        }

        private class Transaction
        {
            public List<byte> CardData = new List<byte>();
            public ManualResetEvent Cancelled = new ManualResetEvent(false);
        }

        private readonly ServiceState _state;
        private readonly DateTime _started = DateTime.Now;
        private readonly List<Reader> _unplugged = new List<Reader>();
        private readonly List<Subscriber> _hotPlug = new List<Subscriber>();
        private readonly Dictionary<string, List<Subscriber>> _gui = new Dictionary<string, List<Subscriber>>();
        private readonly Dictionary<string, Transaction> _waiting = new Dictionary<string, Transaction>();
        private readonly Dictionary<string, Transaction> _last = new Dictionary<string, Transaction>();
        private readonly HashSet<string> _paeClients = new HashSet<string>();

        public Service(ServiceState state)
        {
            _state = state;
        }

        /// <summary>
        /// Answers one request through send: a reply with the request's id, its status and payload.
        /// </summary>
        public void Handle(JObject request, Action<JObject> send)
        {
            var id = request["Id"] ?? 0;
            int status = Success;
            JToken payload = null;
            try
            {
                status = Answer(request, send, ref payload);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is NullReferenceException || e is InvalidCastException || e is JsonException)
            {
                status = InvalidArgument;
                payload = e.Message;
            }
            if (status >= 0)
                send(new JObject { ["Id"] = id, ["Status"] = status, ["Payload"] = payload, ["Final"] = true });
        }

        /// <summary>
        /// Gives the reply's status, or -1 when the reply comes later.
        /// </summary>
        private int Answer(JObject request, Action<JObject> send, ref JToken payload)
        {
            var name = (string)request["Command"];
            var data = request["Content"]?["Data"];
            if ((data as JObject)?["ServiceName"] != null)
                return CallService(data, ref payload);

            lock (_state)
            {
                switch (name)
                {
                    case "Heartbeat":
                        return Success;
                    case "CommandServerInformation":
                        payload = JObject.FromObject(new ServerInformationResponseData
                        {
                            ProtocolVersion = 1,
                            ServerName = "Terminal service stand-in",
                            ServerVersion = "1.0",
                            ServerVersionCode = 100,
                            ServerMode = "Simulated",
                            ServerStartTime = _started.ToString("o"),
                            ServerCurrentTime = DateTime.Now.ToString("o"),
                            ServerOSInfo = new ServerInformationResponseData.ServerOperatingSystemInfo { OSName = Environment.OSVersion.Platform.ToString(), OSVersion = Environment.OSVersion.VersionString, Architecture = Environment.Is64BitOperatingSystem ? "x64" : "x86" },
                            ServerHardwareInfo = new ServerInformationResponseData.ServerHardwareInformation { Model = "Simulated host", DeviceId = Environment.MachineName }
                        });
                        return Success;
                    case "CommandEnumerateDevices":
                        payload = new JObject { ["Devices"] = new JArray(_state.Readers.Select(r => r.Id)) };
                        return Success;
                    case "CommandReceiveDevicesHotPlugEvent":
                        _hotPlug.Add(new Subscriber { Send = send, Id = request["Id"], Until = DateTime.MaxValue });
                        return -1;
                    case "CommandServerEnumerateRS232Interfaces":
                        payload = JObject.FromObject(new EnumerateRS232InterfaceResponse
                        {
                            BackendInfo = "Simulated serial ports",
                            RS232Devices = _state.SerialPorts.Select(p => new EnumerateRS232DeviceInfo
                            {
                                DevicePath = p.DevicePath,
                                Description = p.Description,
                                HardwareId = p.HardwareId,
                                ZSDKDeviceId = _state.Readers.Any(r => r.Id == p.ReaderId) ? p.ReaderId : null
                            }).ToList()
                        });
                        return Success;
                    case "CommandServerConnectRS232Device":
                        {
                            var port = _state.SerialPorts.FirstOrDefault(p => p.DevicePath == (string)data["DevicePath"]);
                            if (port == null)
                                return InvalidArgument;
                            if (!_state.Readers.Any(r => r.Id == port.ReaderId))
                                Plug(port.ReaderId);
                            payload = new JObject();
                            return Success;
                        }
                    case "CommandServerDisconnectRS232Device":
                        return Unplug((string)data["ZSDKDeviceId"]) ? Success : NoDeviceConnected;
                }

                var reader = _state.Readers.FirstOrDefault(r => r.Id == (string)request["Target"]);
                if (reader == null)
                    return name.StartsWith("Command") ? NoDeviceConnected : UnknownCommand;
                return AnswerReader(reader, name, request, data, send, ref payload);
            }
        }

        private int AnswerReader(Reader reader, string name, JObject request, JToken data, Action<JObject> send, ref JToken payload)
        {
            switch (name)
            {
                case "CommandGetDeviceFirmwareVersion": payload = reader.FirmwareVersion; return Success;
                case "CommandGetBootLoaderVersion": payload = reader.BootloaderVersion; return Success;
                case "CommandGetDeviceRT1050FirmwareVersion": payload = reader.RT1050FirmwareVersion; return Success;
                case "CommandGetDeviceModuleVersions": payload = reader.ModuleVersions; return Success;
                case "CommandGetHardwareInformation": payload = reader.HardwareInfo; return Success;
                case "CommandGetDeviceSerialNumber": payload = reader.SerialNumber; return Success;
                case "CommandGetKernelVersion": payload = reader.KernelVersion; return Success;
                case "CommandGetKernelCheckValue": payload = reader.KernelCheckValue; return Success;
                case "CommandGetConfigurationCheckValue": payload = reader.ConfigurationCheckValue; return Success;
                case "CommandGetContactEMVL2KernelVersionDetail": payload = reader.ContactEMVL2KernelDetail; return Success;
                case "CommandGetDeviceVIDPID": payload = new JObject { ["VID"] = reader.VID, ["PID"] = reader.PID }; return Success;
                case "CommandGetEthernetMacAddress": payload = new JObject { ["MacAddress"] = reader.MacAddress }; return Success;
                case "CommandGet24HRSelfCheckTime": payload = new JObject { ["Hours"] = reader.SelfCheckHours, ["Minutes"] = reader.SelfCheckMinutes }; return Success;
                case "CommandSet24HRSelfCheckTime":
                    reader.SelfCheckHours = (byte)data["Hours"];
                    reader.SelfCheckMinutes = (byte)data["Minutes"];
                    return Success;
                case "CommandGetDeviceTime":
                    var now = DateTime.Now;
                    payload = new JArray(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
                    return Success;
                case "CommandMiscPingDevice":
                case "CommandMiscReboot":
                case "CommandPkiRKI":
                    return Success;
                case "CommandMiscControlUserInterface":
                    data.ToObject<DordeVia.Model.Client.DeviceInfo.MiscControlUserInterfaceRequest>();
                    return Success;
                case "CommandUmfgSecureTaskControl":
                    reader.SecureTaskEnabled = (bool)request["Content"]["enabled"];
                    payload = reader.SecureTaskEnabled ? "Secure task started" : "Secure task stopped";
                    return Success;
                case "CommandContactRemoveCAPublicKey":
                    var key = Hex(data["capk"].Select(b => (byte)(int)b));
                    if (!reader.CAPublicKeys.Remove(key))
                        return Failure;
                    payload = key;
                    return Success;
                case "CommandSetConfigurableGroup":
                    var group = data.ToObject<byte[]>();
                    if (group.Length == 0)
                        return InvalidArgument;
                    foreach (var tag in Tlv.Decode(group))
                        reader.Configuration[tag.Key] = tag.Value;
                    return Success;
                case "CommandDisplayOnlineAuth":
                    payload = (int)data["StatusCode"];
                    return Success;
                case "CommandMiscSendDataCommandNEO":
                    payload = PassThrough(data);
                    return Success;
                case "CommandSetAutoAuthenticate": reader.AutoAuthenticate = (bool)data["autoAuthenticate"]; return Success;
                case "CommandGetAutoAuthenticate": payload = reader.AutoAuthenticate; return Success;
                case "CommandSetAutoComplete": reader.AutoComplete = (bool)data["autoComplete"]; return Success;
                case "CommandGetAutoComplete": payload = reader.AutoComplete; return Success;
                case "CommandSetAllowFallback": reader.AllowFallback = (bool)data["allowFallback"]; return Success;
                case "CommandReceiveGUINotifications":
                    if (!_gui.ContainsKey(reader.Id))
                        _gui[reader.Id] = new List<Subscriber>();
                    _gui[reader.Id].Add(new Subscriber { Send = send, Until = DateTime.UtcNow.AddSeconds((int)data["Timeout"]) });
                    return Success;
                case "CommandStartTransaction":
                case "CommandStartEMVTransaction":
                    var amount = (double)data["Amount"];
                    var tags = new Dictionary<string, string>
                    {
                        ["9F02"] = Math.Round(amount * 100).ToString("000000000000", CultureInfo.InvariantCulture),
                        ["9F03"] = Math.Round((double)data["AmountOther"] * 100).ToString("000000000000", CultureInfo.InvariantCulture),
                        ["9C"] = ((int)data["TransactionType"]).ToString("X2")
                    };
                    return StartTransaction(reader, request, send, (int)data["TransactionTimeout"], Tlv.Encode(tags), "AMOUNT " + amount.ToString("0.00", CultureInfo.InvariantCulture));
                case "CommandStartTransactionMSR":
                    return StartTransaction(reader, request, send, (int)data, new byte[0], "SWIPE CARD");
                case "CommandActivateTransaction":
                    return StartTransaction(reader, request, send, (int)data["Timeout"], data["TLVData"].Select(b => (byte)(int)b).ToArray(), "PRESENT CARD");
                case "CommandCancelTransaction":
                    Transaction waiting;
                    if (_waiting.TryGetValue(reader.Id, out waiting))
                        waiting.Cancelled.Set();
                    return Success;
                case "CommandAuthenticateTransaction":
                case "CommandCompleteTransaction":
                    Transaction last;
                    if (!_last.TryGetValue(reader.Id, out last))
                        return Failure;
                    var type = TransactionResponseType.Success;
                    if (name == "CommandCompleteTransaction")
                        last.CardData.AddRange(Tlv.Encode(new Dictionary<string, string> { ["8A"] = Hex(data["AuthCode"].Select(b => (byte)(int)b)) }));
                    else if (!reader.AutoAuthenticate)
                        type = TransactionResponseType.OnlineAuthRequired;
                    payload = JObject.FromObject(new StartTransactionResponseData { RespType = type, CardData = last.CardData });
                    return Success;
                case "CommandRetrieveTransactionResult":
                    if (!_last.TryGetValue(reader.Id, out last))
                        return Failure;
                    var found = Tlv.Decode(last.CardData.ToArray());
                    var wanted = Tlv.Decode(data["tags"].Select(b => (byte)(int)b).ToArray(), true);
                    payload = Hex(Tlv.Encode(found.Where(t => wanted.ContainsKey(t.Key)).ToDictionary(t => t.Key, t => t.Value)));
                    return Success;
            }
            return UnknownCommand;
        }

        /// <summary>
        /// Shows the prompt, then answers with the presented card; with none presented it waits out
        /// the timeout, or ends when the transaction is cancelled.
        /// </summary>
        private int StartTransaction(Reader reader, JObject request, Action<JObject> send, int timeout, byte[] requestTags, string prompt)
        {
            var transaction = new Transaction();
            _waiting[reader.Id] = transaction;
            PushGui(reader.Id, timeout, prompt);
            var card = reader.Card;
            var id = request["Id"];
            new Thread(() =>
            {
                int status = Success;
                JToken payload = null;
                if (card == null)
                {
                    status = transaction.Cancelled.WaitOne(TimeSpan.FromSeconds(timeout)) ? Failure : Timeout;
                }
                else
                {
                    transaction.CardData.AddRange(FromHex(card));
                    transaction.CardData.AddRange(requestTags);
                    payload = JObject.FromObject(new StartTransactionResponseData { RespType = TransactionResponseType.Success, Attribute = 0, CardData = transaction.CardData });
                }
                lock (_state)
                {
                    _waiting.Remove(reader.Id);
                    if (card != null)
                        _last[reader.Id] = transaction;
                }
                send(new JObject { ["Id"] = id, ["Status"] = status, ["Payload"] = payload, ["Final"] = true });
            }) { IsBackground = true }.Start();
            return -1;
        }

        private void PushGui(string readerId, int timeout, string prompt)
        {
            List<Subscriber> subscribers;
            if (!_gui.TryGetValue(readerId, out subscribers))
                return;
            subscribers.RemoveAll(s => s.Until < DateTime.UtcNow);
            var lines = new List<DisplayMessageControlInfo>
            {
                new DisplayMessageControlInfo { Line = 1, LcdMessage = prompt },
                new DisplayMessageControlInfo { Line = 2, LcdMessage = "PRESENT CARD" }
            };
            var info = new GuiNotificationInfo
            {
                ResponseType = 0,
                LcdInfo = new ContactLCDDisplayControlInfo
                {
                    TimeoutLength = 2,
                    TimeoutValue = new[] { (byte)(timeout >> 8), (byte)timeout },
                    DisplayMessageLanguageLength = 2,
                    DisplayMessageLanguage = "EN",
                    DisplayMessageControlLength = (ushort)lines.Sum(l => l.LcdMessage.Length + 2),
                    DisplayMessageControlInfoList = lines,
                    BackLightTimerLength = 2,
                    BackLightTimerValue = new byte[] { 0, 30 }
                }
            };
            foreach (var s in subscribers)
                s.Send(new JObject { ["Gui"] = readerId, ["Data"] = JObject.FromObject(info) });
        }

        /// <summary>
        /// The reader's answer to a pass-through command: a frame with the command bytes, then the
        /// data in frames of up to 16 bytes.
        /// </summary>
        private static JObject PassThrough(JToken data)
        {
            var bytes = data["Data"].Select(b => (int)b).ToList();
            var frames = new JArray(new JObject { ["StatusCode"] = 0, ["Data"] = new JArray((int)data["Cmd"], (int)data["SubCmd"]) });
            for (int i = 0; i < bytes.Count; i += 16)
                frames.Add(new JObject { ["StatusCode"] = 0, ["Data"] = new JArray(bytes.Skip(i).Take(16)) });
            return new JObject { ["ResponseFrames"] = frames };
        }

        /// <summary>
        /// The PAE service: register a client application, enumerate its devices (the readers) and
        /// process a transaction, approved up to the limit in the readers file.
        /// </summary>
        private int CallService(JToken data, ref JToken payload)
        {
            var service = (string)data["ServiceName"];
            var function = (int)data["Function"];
            var request = data["Payload"] == null ? new JObject() : JObject.Parse((string)data["Payload"]);
            JObject result;
            lock (_state)
            {
                if (service == "PAEService" && function == 1)
                {
                    var reader = _state.Readers.Any(r => r.Id == (string)request["DeviceIdent"]);
                    if (reader)
                        _paeClients.Add((string)request["ApplicationName"]);
                    result = new JObject { ["PAEClientName"] = request["ApplicationName"], ["Registered"] = reader };
                }
                else if (service == "PAEService" && function == 2)
                {
                    result = new JObject { ["Devices"] = new JArray(_state.Readers.Select(r => r.Id)) };
                }
                else if (service == "ProcessTransaction" && function == 1)
                {
                    var t = request["TransactionData"];
                    if (!_paeClients.Contains((string)request["PAEClientName"]))
                    {
                        result = new JObject { ["PAERespCode"] = 1, ["HTTPResponseCode"] = 401, ["ErrorMsg"] = "PAE client not registered" };
                    }
                    else
                    {
                        long amount = (long)t["amount"] + ((long?)t["amountOther"] ?? 0) + ((long?)t["amountTip"] ?? 0);
                        bool approved = amount <= _state.PaeApprovalLimit;
                        result = new JObject
                        {
                            ["PAERespCode"] = 0,
                            ["HTTPResponseCode"] = 200,
                            ["PaymentResponse"] = new JObject
                            {
                                ["Authorized"] = approved ? "true" : "false",
                                ["TransactionId"] = t["transactionid"],
                                ["ExternalTransactionId"] = t["externaltransactionid"],
                                ["PaymentId"] = t["paymentID"],
                                ["AmountAuthorized"] = (approved ? amount : 0).ToString(CultureInfo.InvariantCulture),
                                ["ProcessorMsg"] = approved ? "APPROVED" : "DECLINED: over limit",
                                ["CardToken"] = (bool?)t["Tokenize"] == true ? "TOKEN-" + t["transactionid"] : null
                            }
                        };
                    }
                }
                else
                {
                    return UnknownCommand;
                }
            }
            payload = new JObject { ["Payload"] = result.ToString(Formatting.None) };
            return Success;
        }

        /// <summary>
        /// A reader comes in: one unplugged before, or a new one; subscribers are told.
        /// </summary>
        public void Plug(string id)
        {
            lock (_state)
            {
                if (_state.Readers.Any(r => r.Id == id))
                    return;
                var reader = _unplugged.FirstOrDefault(r => r.Id == id) ?? new Reader { Id = id, SerialNumber = "SN-" + id };
                _unplugged.Remove(reader);
                _state.Readers.Add(reader);
                PushHotPlug(id, true);
            }
        }

        public bool Unplug(string id)
        {
            lock (_state)
            {
                var reader = _state.Readers.FirstOrDefault(r => r.Id == id);
                if (reader == null)
                    return false;
                _state.Readers.Remove(reader);
                _unplugged.Add(reader);
                PushHotPlug(id, false);
                return true;
            }
        }

        private void PushHotPlug(string id, bool connected)
        {
            var payload = JObject.FromObject(new DeviceHotPlugData { DeviceId = id, IsConnected = connected, CurrentDeviceList = _state.Readers.Select(r => r.Id).ToList() });
            foreach (var s in _hotPlug)
                s.Send(new JObject { ["Id"] = s.Id, ["Status"] = Success, ["Payload"] = payload, ["Final"] = false });
        }

        public static string Hex(IEnumerable<byte> bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        public static byte[] FromHex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
