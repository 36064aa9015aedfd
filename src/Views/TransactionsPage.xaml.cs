using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

/// <summary>Today's transactions of the agent, loaded each time the tab appears.</summary>
public partial class TransactionsPage : ContentPage
{
    public TransactionsPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((TransactionsViewModel)BindingContext).LoadDataCommand.Execute(null);
    }
}
