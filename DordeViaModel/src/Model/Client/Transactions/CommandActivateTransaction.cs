/*
 * Builds a command that sends a timeout and TLV bytes to the targeted device and reads the reply
 * as StartTransactionResponseData. The request object is attached under "Data", and the command
 * timeout is derived from the request's own timeout.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace DordeVia.Model.Client.Transactions
{
	public class ActivateTransactionRequestData
	{
		public ActivateTransactionRequestData(byte timeout, byte[] tlvData)
		{
			Timeout = timeout;
			// Bytes become ints so the JArray holds plain numbers; a null tlvData throws from
			// Select.
			TLVData = new JArray(tlvData.Select(s => (int)s).ToList());
		}

		public byte Timeout { get; private set; }
		public JArray TLVData { get; private set; }
	}

	/// <summary>
	/// This command allows the SDK to start a transaction with the EMV kernel [Deprecated. Use API given in APDUCommands.h].
	/// </summary>
	public class CommandActivateTransaction : ClientCommandTargeted
    {
        public CommandActivateTransaction()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandActivateTransaction"/> class.
        /// </summary>
        public CommandActivateTransaction(Func<string> getTargetAction, ActivateTransactionRequestData data,
			Func<string> getTargetIdentifierAction = null, 
            EventHandler receiveResponseAction = null, 
            EventHandler<ResponseStatus> commandFinishedAction = null) : 
            base(getTargetAction, getTargetIdentifierAction, 
                receiveResponseAction, commandFinishedAction)
        {
			// The command waits 3 seconds longer than the device timeout; for example, Timeout 30
			// gives a 33-second TimeSpan.
			_timeout = new TimeSpan(0, 0, data.Timeout + 3);
			_attachedContent.Add("Data", data);
		}

		public override IServerResponseData GetResponse(object response)
		{
			IServerResponseData result = null;
			if (response != null)
			{
				// A null response stays null; otherwise the object is round-tripped through
				// JObject so its fields map by name.
				result = JObject.FromObject(response).ToObject<StartTransactionResponseData>();
			}
			return result;
		}

		[JsonIgnore]
		public StartTransactionResponseData CurrentResponsePayload
		{
			get
			{
				// Null when the stored payload is not a StartTransactionResponseData.
				return (CurrentResponse.Payload as StartTransactionResponseData);
			}
		}
	}
}
