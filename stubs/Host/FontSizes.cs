// Stand-in for the phone platform's named font sizes: on a phone the platform registers
// IFontNamedSizeService, which XAML's FontSize="Large" etc. and Device.GetNamedSize use.
// Here fixed sizes close to Android's.
using Microsoft.Maui.Controls.Internals;

namespace QUAVERIX.Host;

public sealed class HostFontNamedSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Header => 14,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        NamedSize.Caption => 12,
        _ => 14,
    };
}
