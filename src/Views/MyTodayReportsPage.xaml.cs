/*
 * Binds the page to its injected view model and awaits that model's report load whenever the page
 * appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class MyTodayReportsPage : ContentPage
{
	private readonly MyTodayReportsViewModel viewModel;
	public MyTodayReportsPage(MyTodayReportsViewModel vm)
	{
		InitializeComponent();
		viewModel = vm;
		BindingContext = viewModel;
	}

	protected override async void OnAppearing()
	{
		// Base handling runs only after this load completes.
		await viewModel.GetMyTodayReportsAsync();
		base.OnAppearing();
	}
}
