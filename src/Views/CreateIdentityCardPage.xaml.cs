/*
 * Takes its view model through the constructor and, once the XAML is loaded, makes it the page's
 * binding source.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class CreateIdentityCardPage : ContentPage
{
    readonly CreateIdentityCardViewModel _vm;

    public CreateIdentityCardPage(CreateIdentityCardViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        BindingContext = vm;
    }
}
