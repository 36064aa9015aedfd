/*
 * Runs the LoadCommand of the EmployeeListViewModel held in BindingContext each time the page
 * appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class EmployeeListPage : ContentPage
{
    public EmployeeListPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((EmployeeListViewModel)BindingContext).LoadCommand.Execute(null);
    }
}
