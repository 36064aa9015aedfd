/*
 * Declares one error-handling contract that receives an Exception and returns nothing.
 */
using Sentry;

namespace QUAVERIX.Services
{
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }
}
