/*
 * Page that binds to the view model it receives, builds its list cards from a code-defined
 * template, and has the view model reload withdrawal requests, roles and organization accounts
 * whenever it appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class WithdrawalsListPage : ContentPage
{
	private readonly WithdrawalsListViewModel _vm;
	public WithdrawalsListPage(WithdrawalsListViewModel vmodel)
    {
        _vm = vmodel;
		InitializeComponent();
		// The withdrawal card is built in code (WithdrawalsListPage.WithdrawalItemTemplate.cs).
		WithdrawalsView.ItemTemplate = new DataTemplate(new WithdrawalItemTemplate().LoadDataTemplate);

		// Set after the item template so the list's bindings resolve against this view model.
		BindingContext = _vm;
	}
    protected override void OnAppearing()
    {
		_vm.GetWithdrawalsRequestsAsync();
		_vm.SetRoles();
		_vm.GetOrganizationAccountsAsync();
		base.OnAppearing();
    }

}
