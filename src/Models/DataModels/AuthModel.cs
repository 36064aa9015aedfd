/*
 * JSON bodies for signing in and changing a user's password, and a directory entry; each property
 * carries the snake_case key the server uses through JsonPropertyName.
 */
using System.Text.Json.Serialization;

namespace QUAVERIX.Models.DataModels;

public class AuthModel
{
    [JsonPropertyName("login")]
    public string Login { get; set; } = "";

    [JsonPropertyName("password")]
    public string Password { get; set; } = "";
}

public class UpdateUserPasswordModel
{
    [JsonPropertyName("user_id")]
    public string UserId { get; set; } = "";

    [JsonPropertyName("old_password")]
    public string OldPassword { get; set; } = "";

    [JsonPropertyName("new_password")]
    public string NewPassword { get; set; } = "";

    /// <summary>
    /// Nullable, unlike the other password fields, so it may be left null when no code is asked
    /// for.
    /// </summary>
    [JsonPropertyName("security_code")]
    public string? SecurityCode { get; set; }
}

public class DirectoryItemModel
{
    [JsonPropertyName("kind")]
    public string Kind { get; set; } = "";

    [JsonPropertyName("code")]
    public string? Code { get; set; }

    [JsonPropertyName("display_name")]
    public string DisplayName { get; set; } = "";
}
