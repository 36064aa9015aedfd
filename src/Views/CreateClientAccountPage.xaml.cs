/*
 * Page whose view model is received through the constructor, set as the binding context, and asked
 * to load currencies each time the page appears.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using QUAVERIX.ViewsModels;
using System.Text.Json.Serialization;

namespace QUAVERIX.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CreateClientAccountPage : ContentPage {

    // Constructeur pour VM
    public readonly CreateClientAccountViewModel _vm;

    public CreateClientAccountPage(CreateClientAccountViewModel vm) {

        _vm = vm;
        InitializeComponent();
        // Set after InitializeComponent so the XAML bindings resolve against the view model.
        BindingContext = _vm;
    }

    protected async override void OnAppearing() {
        // Awaited first, so base OnAppearing runs only after the currency load finishes.
        await _vm.GetCurrenciesAsync();
        base.OnAppearing();
    }

}
