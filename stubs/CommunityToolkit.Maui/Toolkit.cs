// Stand-in for the CommunityToolkit.Maui package (not served here): only the members QUAVERIX uses.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Views
{
    /// <summary>A round picture; here a plain Border holding an Image.</summary>
    public class AvatarView : Border
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(AvatarView), null,
                propertyChanged: (b, _, n) => ((AvatarView)b)._image.Source = (ImageSource?)n);

        readonly Image _image = new();

        public AvatarView() => Content = _image;

        public ImageSource? ImageSource
        {
            get => (ImageSource?)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
    }
}

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
