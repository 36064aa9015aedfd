namespace QUAVERIX.Helpers;

/// <summary>
/// Texts from the language dictionary merged into the application's resources; an unknown key
/// gives the key itself.
/// </summary>
public static class TranslateService
{
    public static string Translate(string key)
    {
        if (Application.Current?.Resources.TryGetValue(key, out var value) == true && value is not null)
            return value.ToString();
        return key;
    }
}

/// <summary>The {extensions:Translate key} markup extension.</summary>
[ContentProperty(nameof(Key))]
public class TranslateExtension : IMarkupExtension<string>
{
    public string Key { get; set; } = "";

    public string ProvideValue(IServiceProvider serviceProvider) => TranslateService.Translate(Key);

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
