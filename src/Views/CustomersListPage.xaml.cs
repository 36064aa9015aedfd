/*
 * Each time the page appears, it checks the stored current user. With no user it pushes a login
 * modal. A user who must change password gets a reset-password modal for their id. Otherwise the
 * view model's load command runs.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models.Dtos;
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class CustomersListPage : ContentPage
{
    private readonly CustomerListViewModel _vm;
    public CustomersListPage(CustomerListViewModel vm)
    {
        InitializeComponent();
        _vm = vm;
        // Bindings in the XAML resolve against the injected view model.
        BindingContext = _vm;
    }

    private void ContentPage_Loaded(object sender, EventArgs e)
    {
    }


    protected override void OnAppearing()
    {
        var storage = RuntimeStorage.Instance();

        if (storage.CurrentUser != null)
        {
            var currentUser = storage.CurrentUser;
            if (currentUser.RequireChangePassword)
            {
                var resetPasswordViewModel = ServiceHelper.GetService<ResetPasswordViewModel>();
                resetPasswordViewModel.SetUserId(currentUser.Id.ToString());
                var resetPasswordPage = ServiceHelper.GetService<ResetPasswordPage>();

                // The push is not awaited, so OnAppearing returns while the modal is still
                // opening.
                Shell.Current.Navigation.PushModalAsync(resetPasswordPage);
            }
            else
            {
                // The base OnAppearing runs only on this branch.
                base.OnAppearing();

                _vm.LoadCommand.Execute(this);
            }

            // Returning here keeps a signed-in user from reaching the login push below.
            return;
        }

        var loginPage = ServiceHelper.GetService<LoginPage>();

        Shell.Current.Navigation.PushModalAsync(loginPage);
    }

}
