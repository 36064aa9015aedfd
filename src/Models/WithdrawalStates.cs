/*
 * Withdrawal stages with explicit numbers 0 to 2, which stay fixed if members are reordered.
 */
namespace QUAVERIX.Models;

public enum WithdrawalStates
{
    Created = 0,
    PaidToBgo = 1,
    Completed = 2
}
