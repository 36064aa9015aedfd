/*
 * Names a cash movement's direction; Credit is zero, the default.
 */
namespace QUAVERIX.Models
{
    public enum CashOperation
    {
        Credit,
        Debit
    }
}
