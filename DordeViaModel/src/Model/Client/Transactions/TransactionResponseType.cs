
namespace DordeVia.Model.Client.Transactions
{
    /// <summary>
    /// This enumerated value indicates the general status of the transaction response
    /// </summary>
    public enum TransactionResponseType
    {
        /// <summary>
        /// Transaction was successful
        /// </summary>
        Success = 1,
        /// <summary>
        /// Transaction failed
        /// </summary>
        FailedNack = 2,
        /// <summary>
        /// Online authorization required by device
        /// </summary>
        OnlineAuthRequired = 3,
        /// <summary>
        /// Undefined state
        /// </summary>
        NonDefined = 255
    }
}
