/*
 * Repeats BusinessEntityState's seven names in the same order and numbers, then adds four more
 * states.
 */
namespace QUAVERIX.Models;
public enum CoreState
{
    Created, 
    Reviewed, 
    Active, 
    Locked, 
    Deactivated, 
    Deleted,
    Verified,
    Processing,
    Rejected, 
    Updated,
    UnderReview
}
