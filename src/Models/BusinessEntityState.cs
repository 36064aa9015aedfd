/*
 * Lifecycle states for business entities, numbered in order from Created 0 to Verified 6.
 */
namespace QUAVERIX.Models;
public enum BusinessEntityState
{
    Created,
    Reviewed,
    Active,
    Locked,
    Deactivated,
    Deleted,
    Verified
}
