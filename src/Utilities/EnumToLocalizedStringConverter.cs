/*
 * One-way binding converter that shows an enum value as localized text. It looks up
 * "TypeName_ValueName" in the binding's culture and falls back to the plain enum name.
 */
namespace QUAVERIX.Utilities;

using System.Globalization;
using QUAVERIX.Resources.Langues;


public class EnumToLocalizedStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return string.Empty;

        var enumType = value.GetType();
        var enumName = value.ToString();

        // buscamos la clave en AppResources
        var key = $"{enumType.Name}_{enumName}";
        return AppResources.ResourceManager.GetString(key, culture) ?? enumName;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only display bindings are supported; any write-back throws.
        throw new NotSupportedException();
    }
}
