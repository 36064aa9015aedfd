/*
 * Client detail page bound to its view model; each appearance clears the initializing flag, then
 * loads accounts and contacts.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class ClientDetailPage : ContentPage
{
	ClientDetailViewModel _viewModel;
	public ClientDetailPage(ClientDetailViewModel vm)
	{
		_viewModel = vm;
		InitializeComponent();
		BindingContext = _viewModel;
	}

	protected override async void OnAppearing()
	{
		_viewModel.OnPageLoaded();
        _viewModel._isInitializing = false;
        // Not awaited, so account loading overlaps the contact load.
        _viewModel.GetClientAccountsAsync();
        await _viewModel.GetContactListAsync();
        base.OnAppearing();
	}
}
