using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views
{
    /// <summary>
    /// Represents a page for confirming transactions, including the transaction ID, account picker, and
    /// confirmation UI.
    /// </summary>
    /// <remarks>ConfirmTransactionPage is a XAML-based content page that provides a user interface for
    /// entering a transaction ID, selecting an account, and confirming or closing. The page loads its data through
    /// the associated view model when it appears. No navigation bar is shown.</remarks>
    public partial class ConfirmTransactionPage : ContentPage
	{
		private readonly ConfirmTransactionViewModel _vm;

        /// <summary>
        /// Initializes a new instance of the ConfirmTransactionPage class using the specified view model.
        /// </summary>
        /// <remarks>The navigation bar is hidden when this page is constructed. The provided view model
        /// is set as the binding context for the page.</remarks>
        /// <param name="vmodel">The view model that provides data and commands for confirming a transaction.</param>
        public ConfirmTransactionPage(ConfirmTransactionViewModel vmodel)
        {
			_vm = vmodel;

            InitializeComponent();

            // Must come after InitializeComponent, because the XAML builds its own
            // ConfirmTransactionViewModel as binding context; this replaces it so the bindings use
            // the injected instance that OnAppearing loads.
            BindingContext = _vm;

            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Handles the appearance of the page by invoking the view model's load command.
        /// </summary>
        /// <remarks>This method overrides the base OnAppearing implementation and is called by the framework
        /// when the page is about to be displayed.</remarks>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not only the first, so data reloads when the page is shown
            // again; the page is the command parameter.
            _vm.LoadCommand.Execute(this);
        }
    }
}
