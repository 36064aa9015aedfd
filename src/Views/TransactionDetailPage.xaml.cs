/*
 * Shows transaction details from a view model handed in by the caller.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class TransactionDetailPage : ContentPage
{
    private readonly TransactionDetailViewModel _vm;
	public TransactionDetailPage(TransactionDetailViewModel vmodel)
	{
        _vm = vmodel;
        InitializeComponent();
        // Bindings declared in the page markup resolve against this view model.
        BindingContext = _vm;
    }
}
