/*
 * Binds the page to the injected view model and has it fetch countries whenever the page appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class EditContactPage : ContentPage
{
    private readonly EditContactViewModel _vm;

    public EditContactPage(EditContactViewModel vmodel)
    {
        _vm = vmodel;
        InitializeComponent();
        BindingContext = _vm;
    }

    // Загрузка стран
    protected override async void OnAppearing()
    {
        await _vm.GetCountriesAsync();

        // Runs only after the country fetch completes.
        base.OnAppearing();
    }
}
