using QUAVERIX.Helpers;
using QUAVERIX.Resources.Langues;

namespace QUAVERIX;

public partial class App : Application
{
    readonly IServiceProvider _services;

    public App(IServiceProvider services)
    {
        _services = services;
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState? activationState) =>
        new Window(_services.GetRequiredService<AppShell>());

    /// <summary>Puts the French or the English texts in place of the other ones.</summary>
    public static void SetLanguage(bool french)
    {
        var merged = Current!.Resources.MergedDictionaries;
        var current = merged.FirstOrDefault(d => d is Resource_en or Resource_fr);
        if (current != null)
            merged.Remove(current);
        merged.Add(french ? new Resource_fr() : new Resource_en());
        System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo(french ? "fr" : "en");
    }

    public static bool IsFrench => Current?.Resources.MergedDictionaries.Any(d => d is Resource_fr) == true;

    /// <summary>Builds the shell anew, for the user now signed in (or for none).</summary>
    public static void ResetShell()
    {
        Current!.Windows[0].Page = ServiceHelper.GetService<AppShell>();
    }
}
