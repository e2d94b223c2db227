using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.DeviceInfo
{
    /// <summary>
    /// This command will set preferred time to end the device power mode for self tests at 24 hours.
    /// </summary>
    public class CommandSet24HRSelfCheckTime : ClientCommandTargeted
    {
        /// <summary>
        /// Parameterless constructor leaves the command without a target or payload; the
        /// constructor below is the one that fills "Data".
        /// </summary>
        public CommandSet24HRSelfCheckTime()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandSet24HRSelfCheckTime"/> class.
        /// </summary>
        public CommandSet24HRSelfCheckTime(Func<string> getTargetAction, byte Hours, byte Minutes,
			Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
			// The payload is a JObject with fields Hours and Minutes, so the receiver reads named
			// values rather than a byte array. No range check is made here, so any byte value is
			// passed through.
			dynamic payLoad = new JObject();
			payLoad.Hours = Hours;
			payLoad.Minutes = Minutes;
			_attachedContent.Add("Data", payLoad);
		}
    }
}
