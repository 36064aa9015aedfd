/*
 * Names subjects such as Organization and CashTransfer; Default is numbered 4, not 0.
 */
namespace QUAVERIX.Models;
public enum SubjectNames
{
    Organization,
    Employee,
    Client,
    User,
    Default,
    ClientAccount,
    IdentificationCard,
    OrganizationBranch,
    CashTransaction,
    OrganizationAccount,
    CashTransfer
}
