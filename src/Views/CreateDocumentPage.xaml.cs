using QUAVERIX.ViewsModels;
namespace QUAVERIX.Views;

public partial class CreateDocumentPage : ContentPage
{
        private readonly CreateDocumentViewModel viewModel;
    public CreateDocumentPage(CreateDocumentViewModel _vm)
	{
        viewModel = _vm;
		InitializeComponent();

        // Replaces the XAML-created view model, so bindings use the injected instance.
        BindingContext = viewModel;
	}
}
