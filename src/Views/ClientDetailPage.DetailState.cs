using QUAVERIX.Services;
using QUAVERIX.ViewsModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
namespace QUAVERIX.Views;
public partial class ClientDetailPage : ContentPage
{
    private sealed partial class DetailState
    {
    }
}
