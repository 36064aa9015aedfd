/*
 * Progress states of a task, running from Created 0 to Completed 3.
 */
namespace QUAVERIX.Models;
public enum TaskState
{
    Created, 
    Processing, 
    Updated, 
    Completed
}
