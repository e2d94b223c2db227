/*
 * Tells a targeted reader to reboot, allowing 30 seconds for the reply. Both constructors assign
 * that timeout in their own bodies, which run after the base constructor, so this value replaces
 * any timeout the base set.
 */
using MilaRexZSDKLibrary.Model.Client;
using MilaRexZSDKLibrary.Model.Server;
using System;
using System.Linq;

namespace DordeVia.Model.Client.DeviceInfo
{
    public class CommandMiscReboot : ClientCommandTargeted
    {
        public CommandMiscReboot()
        {
            // Set here as well so a command built without arguments gets the same 30-second wait.
            _timeout = new TimeSpan(0, 0, 30);
        }

        /// <summary>
        /// Initialize from contructor
        /// </summary>
        /// <param name="getTargetAction"></param>
        /// <param name="getTargetIdentifierAction"></param>
        /// <param name="receiveResponseAction"></param>
        /// <param name="commandFinishedAction"></param>
        public CommandMiscReboot(Func<string> getTargetAction, Func<string> getTargetIdentifierAction = null, EventHandler receiveResponseAction = null, EventHandler<ResponseStatus> commandFinishedAction = null) : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // TimeSpan(0, 0, 30) reads as hours, minutes and seconds, giving 30 seconds.
            _timeout = new TimeSpan(0, 0, 30);
        }
    }
}
