/*
 * Page that takes its view model through the constructor and uses it for data binding.
 */
using QUAVERIX.ViewsModels;
namespace QUAVERIX.Views;

public partial class CreateDocumentPage : ContentPage
{
        private readonly CreateDocumentViewModel _vm;
    public CreateDocumentPage(CreateDocumentViewModel vm)
	{
        _vm = vm;
		InitializeComponent();

        // Set after InitializeComponent so the XAML bindings resolve against this view model.
        BindingContext = _vm;
	}
}
