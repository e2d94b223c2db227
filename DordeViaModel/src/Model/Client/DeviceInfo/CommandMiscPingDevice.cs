using MilaRexZSDKLibrary.Model.Server;
using System;

namespace DordeVia.Model.Client.DeviceInfo
{
	/// <summary>
	/// This command when called will return a success if the device has successfuly communicated with the SDK.
	/// </summary>
	public class CommandMiscPingDevice : ClientCommandTargeted
	{
		/// <summary>
		/// Parameterless constructor does not set a target.
		/// </summary>
		public CommandMiscPingDevice()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandMiscPingDevice"/> class.
		/// </summary>
		public CommandMiscPingDevice(Func<string> getTargetAction,
			Func<string> getTargetIdentifierAction = null, 
            EventHandler receiveResponseAction = null, 
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, 
                receiveResponseAction, commandFinishedAction)
        {
		}
	}
}
