/*
 * Hosts the calculator screen bound to an injected view model, re-checks authorization on each
 * appearance, and on button click clears stored session keys and swaps the root page for a
 * LoginPage resolved from the service container.
 */
using QUAVERIX.MaterialDesign;
using QUAVERIX.ViewsModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;

namespace QUAVERIX.Views;

public partial class CalculatorPage : ContentPage
{
    private readonly CalculatorViewModel _vm;
    public CalculatorPage(CalculatorViewModel vmodel)
	{
		 _vm = vmodel;
        InitializeComponent();
		BindingContext = _vm;
	}

    private void Button_Clicked(object sender, EventArgs e)
    {
        // All three session keys are removed before navigating, so no stored value outlives the
        // logout.
        SecureStorage.Remove("Token");
        SecureStorage.Remove("ExpiresOn");
        SecureStorage.Remove("LoggedOn");
        Application.Current.MainPage = Application.Current.MainPage.Handler.MauiContext.Services.GetService<LoginPage>();
    }
    protected override void OnAppearing()
    {
        // Runs on every appearance, not just the first, so authorization is checked again after
        // returning to this page.
        _vm.Authorized();
        base.OnAppearing();
    }
}
