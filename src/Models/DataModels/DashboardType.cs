/*
 * Selects the dashboard kind: Transaction is 0 and Withdrawal is 1.
 */
namespace QUAVERIX.Models.DataModels;

public enum DashboardType
{
    Transaction, Withdrawal
}
