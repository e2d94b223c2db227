/*
 * Starts an EMV transaction over a targeted connection. The caller's amounts, transaction type,
 * timeout and force-online flag are attached as the command's Data. The command's own timeout is
 * set a little past the transaction timeout. Any reply is converted into the
 * StartTransactionResponseData type that the other start-transaction commands also use.
 */
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DordeVia.Model.Client.Transactions
{
    public class TransactionEMVDataRequest
    {
        /// <summary>
        /// Values are stored as given, with no range check on the amounts or the timeout. The
        /// private setters keep them fixed after construction.
        /// </summary>
        public TransactionEMVDataRequest(
            double amount,
            double amountOther,
            byte transactionType,
            ushort transactionTimeout,
            bool forceOnline)
        {
            Amount = amount;
            AmountOther = amountOther;
            TransactionType = transactionType;
            TransactionTimeout = transactionTimeout;
            ForceOnline = forceOnline;
        }

        public double Amount { get; private set; }
        public double AmountOther { get; private set; }
        public byte TransactionType { get; private set; }
        public ushort TransactionTimeout { get; private set; }
        public bool ForceOnline { get; private set; }
    }

    public class CommandStartEMVTransaction : ClientCommandTargeted
    {
        public CommandStartEMVTransaction()
            : base()
        {
        }

        public CommandStartEMVTransaction(
            Func<string> getTargetAction,
            TransactionEMVDataRequest data,
            Func<string> getTargetIdentifierAction = null,
            EventHandler receiveResponseAction = null,
            EventHandler<ResponseStatus> commandFinishedAction = null)
            : base(getTargetAction, getTargetIdentifierAction, receiveResponseAction, commandFinishedAction)
        {
            // The command's timeout is three seconds longer than the transaction timeout sent in
            // Data. A TransactionTimeout of 60 gives a 63-second TimeSpan.
            _timeout = new TimeSpan(0, 0, data.TransactionTimeout + 3);
            _attachedContent.Add("Data", data);
        }

        public override IServerResponseData GetResponse(object response)
        {
            IServerResponseData r = null;
            // A null response yields null. Any other response is re-read as
            // StartTransactionResponseData by matching property names.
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
