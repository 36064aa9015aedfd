/*
 * Page whose bindings use an injected view model; SetClientData passes a client to that view model
 * to load.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models.Dtos;
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class CashCollectPage : ContentPage
{
    private readonly CashCollectViewModel _vm;

    public CashCollectPage(CashCollectViewModel vmodel)
    {      
        _vm = vmodel;
        InitializeComponent();    

        BindingContext = _vm;
    }

    public void SetClientData(ClientDto client)
    {
        // The view model holds the client details that the page's bindings read.
        _vm.BindClientDetailsData(client);
        BindingContext = _vm;
    }

}
