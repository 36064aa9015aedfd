using System.Text.Json;

namespace QUAVERIX.Helpers;

/// <summary>
/// The saved session, kept in the device's preferences. It needs no DI: RuntimeStorage reads it
/// before the app is built.
/// </summary>
public static class PreferencesServiceHelper
{
    const string PreferenceKey = "preference_data";
    const string TokenKey = "token";

    public static PreferenceData? GetPreferenceData()
    {
        var json = Preferences.Get(PreferenceKey, "");
        return string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize<PreferenceData>(json);
    }

    public static string GetToken() => Preferences.Get(TokenKey, "");

    public static void SavePreferenceData(PreferenceData data, string token)
    {
        Preferences.Set(PreferenceKey, JsonSerializer.Serialize(data));
        Preferences.Set(TokenKey, token);
    }

    public static void ClearPreferenceData()
    {
        Preferences.Remove(PreferenceKey);
        Preferences.Remove(TokenKey);
    }
}
