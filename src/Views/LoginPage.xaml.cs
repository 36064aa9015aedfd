/*
 * Login page bound to an injected view model, whose init command runs with the page as its
 * parameter each time the page appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class LoginPage : ContentPage
{
    private readonly LoginViewModel _vm;
    public LoginPage(LoginViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        BindingContext = _vm;
    }

    protected override void OnAppearing()
    {
        _vm.InitCommand.Execute(this);
        base.OnAppearing();
    }
}
