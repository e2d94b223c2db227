using DordeVia.Model.Client;
using DordeVia.Model.Client.DeviceInfo;
using MilaRexZSDKLibrary.Control;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace DordeVia.Model
{
    /// <summary>
    /// One reader at the service; its commands go out through the connector it was found on.
    /// </summary>
    public class PeripheralDevice
    {
        private readonly ZSDKServerConnector _connector;
        private string _serialNumber;

        public PeripheralDevice(string id, ZSDKServerConnector connector)
        {
            ID = id;
            _connector = connector;
        }

        public string ID { get; private set; }
        public bool Connected { get; set; }

        /// <summary>
        /// Asked of the reader the first time it is read.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                if (_serialNumber == null)
                {
                    var cmd = SendCommand<CommandGetDeviceSerialNumber>();
                    while (!cmd.TaskFinished)
                    {
                        Thread.Sleep(10);
                    }
                    if (cmd.CurrentResponse != null && cmd.CurrentResponse.Status == ResponseStatus.Success)
                    {
                        _serialNumber = cmd.CurrentResponse.Payload?.ToString();
                    }
                }
                return _serialNumber;
            }
        }

        /// <summary>
        /// Builds T for this reader from the arguments that follow its target and, when send is
        /// set, sends it; a timeout above zero, in seconds, replaces the command's own.
        /// </summary>
        public T SendCommand<T>(object[] args = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null, bool send = true, int timeout = 0) where T : ClientCommandTargeted
        {
            args = args ?? new object[0];
            var ctor = typeof(T).GetConstructors()
                .Where(c => c.GetParameters().Length > args.Length && c.GetParameters()[0].ParameterType == typeof(Func<string>)
                    && args.Select((a, i) => a == null || c.GetParameters()[i + 1].ParameterType.IsInstanceOfType(a)).All(fits => fits))
                .OrderBy(c => c.GetParameters().Length)
                .First();
            var parameters = ctor.GetParameters();
            var values = new object[parameters.Length];
            values[0] = (Func<string>)(() => ID);
            Array.Copy(args, 0, values, 1, args.Length);
            for (int i = args.Length + 1; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType == typeof(EventHandler))
                    values[i] = receiveResponseAction;
                else if (parameters[i].ParameterType == typeof(EventHandler<ResponseStatus>))
                    values[i] = commandFinishedAction;
                else
                    values[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
            }

            T command;
            try
            {
                command = (T)ctor.Invoke(values);
            }
            catch (TargetInvocationException e)
            {
                // The command's own exception, as if it had been built directly.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (timeout > 0)
            {
                command.Timeout = new TimeSpan(0, 0, timeout);
            }
            if (send)
            {
                _connector.Send(command);
            }
            return command;
        }

        /// <summary>
        /// Sends a pass-through command; the client waits three seconds longer than the reader.
        /// </summary>
        public CommandMiscSendDataCommandNEO MiscSendDataCommand(int cmd, int subCmd, int[] data, EventHandler receiveResponseAction, EventHandler<ResponseStatus> commandFinishedAction, int timeoutMS)
        {
            var command = new CommandMiscSendDataCommandNEO(() => ID, cmd, subCmd, data, timeoutMS, null, receiveResponseAction, commandFinishedAction);
            command.Timeout = TimeSpan.FromMilliseconds(timeoutMS + 3000);
            _connector.Send(command);
            return command;
        }
    }
}
