/*
 * Gives the private nested DetailState an explicit parameterless constructor that does nothing.
 */
using QUAVERIX.Models;
namespace QUAVERIX.Views;

public partial class ClientDetailPage : ContentPage
{
    private sealed partial class DetailState
    {
        /// <summary>
        /// Any field initializers still run; this empty body adds no setup.
        /// </summary>
        public DetailState()
        {
        }
    }
}
