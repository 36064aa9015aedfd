/*
 * Classifies transactions into seven kinds; Savings, as zero, is the default.
 */
namespace QUAVERIX.Models
{
    public enum TransactionType
    {
        Savings,
        Withdrawal,
        Commission,
        InternalOutgoingTransfer,
        ExternalOutgoingTransfer,
        ExternalIncome,
        InternalIncome
    }
}
