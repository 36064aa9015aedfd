/*
 * Page bound to the view model it receives, which runs that model's LoadCountryCommand, passing
 * the page itself, each time the page appears.
 */
namespace QUAVERIX.Views;

using QUAVERIX.ViewsModels;

public partial class CreateEmployeePage : ContentPage
{
    private readonly CreateEmployeeViewModel _vm;
    public CreateEmployeePage(CreateEmployeeViewModel vmodel)
    {
        _vm = vmodel;
        InitializeComponent();
        BindingContext = _vm;
    }
    protected override void OnAppearing()
    {
        _vm.LoadCountryCommand.Execute(this);
        base.OnAppearing();
    }
}
