/*
 * Page that builds its XAML layout and binds the view model handed to its constructor.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class ResetPasswordPage : ContentPage
{
	private readonly ResetPasswordViewModel _vm;

	public ResetPasswordPage(ResetPasswordViewModel vmodel)
	{
		_vm = vmodel;

		InitializeComponent();

		// Set after InitializeComponent, so the XAML bindings resolve against this view model.
		BindingContext = _vm;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
	}
}
