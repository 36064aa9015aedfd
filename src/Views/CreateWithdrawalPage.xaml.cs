/*
 * Receives its view model through the constructor, binds the page to it, and runs its
 * client-accounts command each time the page appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views
{
    public partial class CreateWithdrawalPage : ContentPage
    {
        private readonly CreateWithdrawalViewModel _vm;

        public CreateWithdrawalPage(CreateWithdrawalViewModel vmodel)
        {
            _vm = vmodel;
            InitializeComponent();
            BindingContext = _vm;
        }
        protected override void OnAppearing()
        {
            // The page itself is passed as the command parameter.
            _vm.GetClientAccountsCommand.Execute(this);
            base.OnAppearing();
        }
    }
}
