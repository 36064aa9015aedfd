using QUAVERIX.Utilities;
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class DashboardPage : ContentPage
{
	/// <summary>
	/// The view model is created by the XAML BindingContext, not injected here.
	/// </summary>
	public DashboardPage()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Fills the filter pickers once the page is on screen.
	/// </summary>
	private async void ContentPage_Loaded(object sender, EventArgs e)
	{
		await ((DashboardViewModel)BindingContext).LoadFilters();
	}
}
