/*
 * States of a cash transaction; Succeed is numbered 5, after Declined.
 */
namespace QUAVERIX.Models;
public enum CashTransactionState
{
    Pending,
    Confirmed,
    Canceled,
    Approved,
    Declined,
    Succeed
}
