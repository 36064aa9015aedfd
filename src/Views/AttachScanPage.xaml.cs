/*
 * Builds a page for one card id and binds it to a new view model created from that id.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class AttachScanPage : ContentPage
{
    public AttachScanPage(Guid cardId)
	{
		InitializeComponent();
		BindingContext = new AttachScanViewModel(cardId);
	}

    private async void BtnPickFiles_Clicked(object sender, EventArgs e)
    {
    }
}
