/*
 * Builds the request for the ProcessTransaction service call and reads its reply. The constructor
 * puts the device and client names in an outer JSON object and the payment details in a nested
 * TransactionData object, then passes the serialized text to GenerateData. When a reply arrives,
 * GetResponse takes its Payload string, which holds JSON, and parses it into
 * PAETransactionResponseData. The nested classes describe that reply, including an Item whose
 * VariantID says which kind of data VariantValue carries.
 */
using System;
using DordeVia.Model.Client.PAE;
using MilaRexZSDKLibrary.Model.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DordeVia.Model.Client.PAE
{
    public class CommandPAEProcessTransaction : CommandCallServiceFunction
    {
        #region Constructors

        public CommandPAEProcessTransaction(
            string deviceIdent,
            string paeClientName,
 
            int transactionType,
            string paymentUser,
            string transactionid,
            string externaltransactionid,
            long amount,
            bool pinCapture,
            string posCardType,
            EventHandler receiveResponseEventAction = null,
            long? amountOther = null,
            long? amountTip = null,
            bool? allowPartial = null,
            bool? tokenize = null,
            string cardToken = null,
            string citMitType = null,
            string mitCategory = null,
            string tokenTransactionID = null,
            string cvv2 = null,
            string avs = null,
            string zip = null,
            bool? deleteToken = null,
            byte? posActiveAck = null,
            byte? posActiveAckRepeat = null,
            string expirationMonth = null,
            string expirationYear = null,
            string paymentID = null,
            string ticketNumber = null,
            bool? SendDPTProgressMessages = null) 
            : base(receiveResponseEventAction)
        {
            // The inherited timeout is set to the largest TimeSpan value.
            _timeout = TimeSpan.MaxValue;

            // Assigning members on a dynamic JObject adds JSON properties named exactly as
            // written. The mixed casing, such as "transactionid" beside "PaymentUser", is what
            // gets sent, so renaming a member changes the wire format.
            dynamic data = new JObject();

            data.DeviceIdent = deviceIdent;
            data.PAEClientName = paeClientName;

            // The transaction fields go in their own object and are attached under TransactionData
            // at the end.
            dynamic transactionData = new JObject();

            // The required fields are always written. Each optional one is added only when its
            // argument is not null, so a missing value is left out of the JSON rather than sent as
            // null.
            transactionData.transactionType = transactionType;
            transactionData.PaymentUser = paymentUser;
            transactionData.transactionid = transactionid;
            if (externaltransactionid != null) transactionData.externaltransactionid = externaltransactionid;
            transactionData.amount = amount;
            // A nullable argument with a value is stored as its underlying number or bool. For
            // example, amountTip of 150 produces "amountTip": 150.
            if (amountOther != null) transactionData.amountOther = amountOther;
            if (amountTip != null) transactionData.amountTip = amountTip;
            if (allowPartial != null) transactionData.AllowPartial = allowPartial;
            if (deleteToken != null) transactionData.deleteToken = deleteToken;
            transactionData.PinCapture = pinCapture;
            transactionData.POSCardType = posCardType;

            if (tokenize != null) transactionData.Tokenize = tokenize;
            if (cardToken != null) transactionData.CardToken = cardToken;

            if (citMitType != null) transactionData.CITMITType = citMitType;
            if (mitCategory != null) transactionData.MITCategory = mitCategory;
            if (tokenTransactionID != null) transactionData.TokenTransactionID = tokenTransactionID;
            if (cvv2 != null) transactionData.CVV2 = cvv2;
            if (avs != null) transactionData.AVS = avs;
            if (zip != null) transactionData.ZIP = zip;
            
            if (posActiveAck != null) transactionData.posActiveAck = posActiveAck;
            if (posActiveAckRepeat != null) transactionData.posActiveAckRepeat = posActiveAckRepeat;

            if (expirationMonth != null) transactionData.expirationMonth = expirationMonth;
            if (expirationYear != null) transactionData.expirationYear = expirationYear;
            if (paymentID != null) transactionData.paymentID = paymentID;
            if (ticketNumber != null) transactionData.ticketNumber = ticketNumber;

            //Enable DPT Progress Messages
            if (SendDPTProgressMessages != null) transactionData.SendDPTProgressMessages = SendDPTProgressMessages;

            // This must come after all transactionData assignments so that the finished object is
            // nested before serialization.
            data.TransactionData = transactionData;

            // The whole request goes to the base as one JSON string, together with the service
            // name and the value 1.
            GenerateData(ServiceName.ProcessTransaction, 1, JsonConvert.SerializeObject(data));
        }
        #endregion

        #region Public methods

        /// <summary>
        /// The reply is parsed in two steps. First the response object is mapped onto
        /// CommandCallServiceFunctionResponseData, then its Payload string is deserialized again as
        /// PAETransactionResponseData. The method returns null when the response is null, when the
        /// mapping gives null, or when Payload is null or empty.
        /// </summary>
        public override IServerResponseData GetResponse(object response)
        {
            IServerResponseData workingPayload = null;
            if (response != null)
            {
                CommandCallServiceFunctionResponseData commandResponse = JObject.FromObject(response).ToObject<CommandCallServiceFunctionResponseData>();
                if (commandResponse != null)
                {
                    if (!string.IsNullOrEmpty(commandResponse.Payload))
                    {
                        // Json.NET matches property names without regard to case when reading, so
                        // a key such as "paerespcode" still fills PAERespCode.
                        workingPayload = JsonConvert.DeserializeObject<PAETransactionResponseData>(commandResponse.Payload);
                    }
                }
            }

            return workingPayload;
        }
        #endregion

        #region Public objects
        /// <summary>
        /// Kept out of serialization. The "as" cast gives null when the stored payload is of a
        /// different type.
        /// </summary>
        [JsonIgnore()]
        public PAETransactionResponseData CurrentResponsePayload => CurrentResponse.Payload as PAETransactionResponseData;
        #endregion

        #region Subclasses
        public class PAETransactionResponseData : IServerResponseData
        {
            /// <summary>
            /// This is nullable, so it stays null when the reply has no such key. HTTPResponseCode
            /// is not nullable, so a missing key leaves it at 0.
            /// </summary>
            public uint? PAERespCode { get; set; }
            public int HTTPResponseCode { get; set; }
            public PAETransactionResponse PaymentResponse { get; set; }
            public string ErrorMsg { get; set; }
            public ItemResponse Item { get; set; }
        }
        #endregion

        #region Enums
        public enum ItemResponse_VariantID
        {
            LCD_Code_Msg = 0,
            AckRequest = 1,
            CardHashOutput = 2,
            UnencryptedCardOutput = 3,
        }
        #endregion

        #region Helper Classes
        /// <summary>
        /// VariantValue is kept as a raw JObject, and nothing here converts it. The enum values 0
        /// to 3 share their numbers with the Variant0Data to Variant3Data class names, so a caller
        /// converts VariantValue to the class whose number matches VariantID.
        /// </summary>
        public class ItemResponse
        {
            public ItemResponse_VariantID VariantID { get; set; }
            public JObject VariantValue { get; set; }
        }
        
        public class ItemResponse_Variant0Data
        {
            public int LCD_Code { get; set; }
            public string LCD_Msg { get; set; }
        }
        
        /// <summary>
        /// This adds no members, so it reads the same fields as PAETransactionResponse.
        /// </summary>
        public class ItemResponse_Variant1Data : PAETransactionResponse
        {
        }
        
        public class ItemResponse_Variant2Data
        {
            public string POSEntryMode { get; set; }
            public string CardHMAC { get; set; }
        }
        
        public class ItemResponse_Variant3Data
        {
            public string POSEntryMode { get; set; }
            public string Track1 { get; set; }
            public string Track2 { get; set; }
            public string Track3 { get; set; }
        }
        
        public class BadCardRead
        {
            public string Condition { get; set; }
            public string Message { get; set; }
            public string AllowedEntryMode { get; set; }
            public string Retry { get; set; }
        }
        
        /// <summary>
        /// Every field except BadCardRead is a string, including amounts such as AmountAuthorized,
        /// so callers must parse any numbers themselves. BadCardRead is read as a nested object.
        /// </summary>
        public class PAETransactionResponse
        {
            public string Authorized { get; set; }
            public string TransactionId { get; set; }
            public string PaymentId { get; set; }
            public string CardToken { get; set; }
            public string TokenTransactionId { get; set; }
            public string ProcessorMsg { get; set; }
            public string ProcessorTransactionId { get; set; }
            public string Authorization { get; set; }
            public string AmountAuthorized { get; set; }
            public string ProcessorCode { get; set; }
            public string ProcessorReference { get; set; }
            public string ProcessorCVVResponse { get; set; }
            public string ProcessorAVSResponse { get; set; }
            public string ReceiptData { get; set; }
            public string QueryResult { get; set; }
            public string Expiry { get; set; }
            public string BinInfo { get; set; }
            public BadCardRead BadCardRead { get; set; }
            public string AllowedEntryModes { get; set; }
            public string MerchantID { get; set; }
            public string EmvTags { get; set; }
            public string Errors { get; set; }
            public string BatchId { get; set; }
            public string ExternalTransactionId { get; set; }
            public string OfflineTransactionId { get; set; }
            public string CardHMAC { get; set; }
        }

        #endregion
    }
}
