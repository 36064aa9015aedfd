/*
 * Enumerates twelve named cash states.
 */
namespace QUAVERIX.Models
{
    public enum CashState
    {
        /// <summary>
        /// Value zero, so default(CashState) is Created.
        /// </summary>
        Created,
        Pending,
        Processing,
        Received,
        Confirmed,
        Validated,
        Completed,
        Canceled,
        Approved,
        Declined,
        Preview,
        InternalPaid
    }
}
