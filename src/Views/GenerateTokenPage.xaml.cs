/*
 * Loads the page's XAML layout, then binds it to a new GenerateTokenViewModel instance.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class GenerateTokenPage : ContentPage
{
	public GenerateTokenPage()
	{
		InitializeComponent();
        BindingContext = new GenerateTokenViewModel();
	}
}
