/*
 * Page that receives its view model through the constructor and uses it as its binding context for
 * the markup.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class TransferDetailPage : ContentPage
{
	private readonly TransferDetailViewModel _vm;
	public TransferDetailPage( TransferDetailViewModel vmodel)
	{
	   _vm = vmodel;
		InitializeComponent();
		BindingContext = _vm;
	}
}
