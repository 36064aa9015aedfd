/*
 * Page that binds to an injected view model and runs its country-loading command each time it
 * appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class CreateCustomerPage : ContentPage
{
    private readonly CreateCustomerViewModel _viewModel;

    public CreateCustomerPage(CreateCustomerViewModel vm)
    {
        InitializeComponent();
        _viewModel = vm;
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        // Runs before the base call, with the page itself as the command parameter.
        _viewModel.LoadCountryCommand.Execute(this);
        base.OnAppearing();
    }
}
