/*
 * A page that takes its view model from the constructor, binds to it, and starts the customer then
 * transaction loads each time it appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class DataSyncPage : ContentPage
{
    #region :private: variables
    private DataSyncViewModel _vm;
    #endregion

    public DataSyncPage(DataSyncViewModel vm)
	{
        this._vm = vm;        
        InitializeComponent();
        this.BindingContext = this._vm;
    }


    protected override void OnAppearing()
    {
        // Each command receives the page itself as its parameter.
        this._vm.CustomerLoadCommand.Execute(this);
        this._vm.TransactionsLoadCommand.Execute(this);
        base.OnAppearing();
    }
}
