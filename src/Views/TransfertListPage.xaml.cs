/*
 * Binds the page to its injected view model and runs that model's load command each time the page
 * appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class TransfertListPage : ContentPage
{
	private readonly TransfertListViewModel _vm;
	public TransfertListPage(TransfertListViewModel vmodel)
	{
        _vm = vmodel;
		InitializeComponent();
		BindingContext = _vm;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		// Passes the page itself as the command parameter.
		_vm.LoadCommand.Execute(this);
	}
}
