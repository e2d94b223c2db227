/*
 * Defines the general start-transaction request, the reply shape shared by the start-transaction
 * commands, and the command that sends the request. All six request values are attached together
 * under Data. The command timeout is the transaction timeout plus three seconds. GetResponse maps
 * a raw reply onto StartTransactionResponseData, which CurrentResponsePayload then returns.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DordeVia.Model.Client.Transactions
{
    public class StartTransactionRequestData
    {
        /// <summary>
        /// transInterfaces is 0x07 when the caller omits it. Unlike the other properties, its name
        /// starts in lowercase, and default Newtonsoft settings keep that casing as the JSON
        /// property name.
        /// </summary>
        public StartTransactionRequestData(double amount, double amountOther, byte transactionType, ushort transactionTimeout, bool forceOnline, byte transInterfaces = 0x07)
        {
            Amount = amount;
            AmountOther = amountOther;
            TransactionType = transactionType;
            TransactionTimeout = transactionTimeout;
            ForceOnline = forceOnline;
            this.transInterfaces = transInterfaces;
        }

        public double Amount { get; private set; }
        public double AmountOther { get; private set; }
        public byte TransactionType { get; private set; }
        public ushort TransactionTimeout { get; private set; }
        public bool ForceOnline { get; private set; }
        public byte transInterfaces { get; private set; }
    }

    public class StartTransactionResponseData : IServerResponseData
    {
        /// <summary>
        /// Filled by ToObject in GetResponse. Any field absent from the JSON stays at its default,
        /// so CardData can be null.
        /// </summary>
        public TransactionResponseType RespType;
        public byte Attribute;
        public List<byte> CardData;
    }

    public class CommandStartTransaction : ClientCommandTargeted
    {
        public CommandStartTransaction()
            : base()
        {
        }

        public CommandStartTransaction(
            Func<string> getTargetAction,
            StartTransactionRequestData data,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // The ushort plus 3 is computed as an int, so even 65535 gives 65538 seconds without
            // wrapping.
            _timeout = new TimeSpan(0, 0, data.TransactionTimeout + 3);
            _attachedContent.Add("Data", data);
        }

        public override IServerResponseData GetResponse(object response)
        {
            IServerResponseData r = null;
            if (response != null)
            {
                r = JObject.FromObject(response).ToObject<StartTransactionResponseData>();
            }
            return r;
        }

        [JsonIgnore]
        public StartTransactionResponseData CurrentResponsePayload
        {
            get { return CurrentResponse.Payload as StartTransactionResponseData; }
        }
    }
}
