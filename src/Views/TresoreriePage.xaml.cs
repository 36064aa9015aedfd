/*
 * Page bound to an injected view model; each time it appears, it runs the model's load command,
 * then sets visibility.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class TresoreriePage : ContentPage
{
	private readonly TresorerieViewModel _vm;

	public TresoreriePage(TresorerieViewModel vmodel)
	{
		_vm = vmodel;
		InitializeComponent();
		BindingContext = _vm;
	}
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, not only the first, and passes the page itself as the command
        // parameter.
        _vm.LoadCommand.Execute(this);
        _vm.SetVisible();
    }
}
