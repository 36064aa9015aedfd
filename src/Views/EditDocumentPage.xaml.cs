/*
 * Page whose XAML-built content is data-bound to the edit-document view model passed into its
 * constructor.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views
{
    public partial class EditDocumentPage : ContentPage
    {
        private readonly EditDocumentViewModel _vm;

        public EditDocumentPage(EditDocumentViewModel viewModel)
        {
            _vm = viewModel;
            InitializeComponent();
            // Set after InitializeComponent, so the elements created from XAML inherit this view
            // model as their binding source.
            BindingContext = _vm;
        }
    }
}
