/*
 * Page that receives its view model through the constructor and uses it as the binding source.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class EditCustomerPage : ContentPage
{
    private readonly EditCustomerViewModel _vm;

    public EditCustomerPage(EditCustomerViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        // XAML bindings on this page resolve against the supplied view model.
        BindingContext = _vm;
    }
}
