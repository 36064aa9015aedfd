/*
 * Localized UI strings as static properties, each looked up on every read through one shared
 * ResourceManager, so a change of UI culture shows at the next read.
 */
using System.Resources;

namespace QUAVERIX.Resources.Langues;

/// <summary>
/// The texts of AppResources.resx (French: AppResources.fr.resx) for the current UI culture; written
/// by hand in place of the resx designer class.
/// </summary>
public static class AppResources
{
    /// <summary>
    /// The base name must match the embedded resource's namespace-qualified name; if it does not,
    /// each lookup throws MissingManifestResourceException.
    /// </summary>
    public static ResourceManager ResourceManager { get; } = new("QUAVERIX.Resources.Langues.AppResources", typeof(AppResources).Assembly);

    /// <summary>
    /// nameof makes each key equal to its property name, so renaming a property changes the key it
    /// looks up, and the resx entry must be renamed to match.
    /// </summary>
    public static string SelectClient => ResourceManager.GetString(nameof(SelectClient));
    public static string SelectEmployee => ResourceManager.GetString(nameof(SelectEmployee));
    public static string BranchsCheckboxes => ResourceManager.GetString(nameof(BranchsCheckboxes));
    public static string SelectAccount => ResourceManager.GetString(nameof(SelectAccount));
    public static string PieChart => ResourceManager.GetString(nameof(PieChart));
    public static string BarChart => ResourceManager.GetString(nameof(BarChart));
    public static string PieAndBarChart => ResourceManager.GetString(nameof(PieAndBarChart));
    public static string InternetConnectivityCheck => ResourceManager.GetString(nameof(InternetConnectivityCheck));
    public static string ServerConnectivityCheck => ResourceManager.GetString(nameof(ServerConnectivityCheck));
    public static string AnErrorOccured => ResourceManager.GetString(nameof(AnErrorOccured));
}
