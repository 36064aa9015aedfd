/*
 * Lists the kinds of account; each member's number follows declaration order.
 */
namespace QUAVERIX.Models;

public enum AccountType
{
    Bank, MobileWallet, Merchant, CashSafe, Tontine, Internal
}
