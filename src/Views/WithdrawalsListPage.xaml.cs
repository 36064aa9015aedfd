using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class WithdrawalsListPage : ContentPage
{
	private readonly WithdrawalsListViewModel _vm;
	public WithdrawalsListPage(WithdrawalsListViewModel vmodel)
    {
        _vm = vmodel;
		InitializeComponent();

		// Set after InitializeComponent, otherwise the view model declared in the XAML would
		// replace this one.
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
