/*
 * A user as the API returns it, with roles nested two levels deep: each UserRoleDto wraps a
 * RoleDto that holds the role's id and code.
 */
using System.Text.Json.Serialization;

namespace QUAVERIX.Models.Dtos;

public class UserDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("user_name")]
    public string? UserName { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

    [JsonPropertyName("first_name")]
    public string? FirstName { get; set; }

    [JsonPropertyName("last_name")]
    public string? LastName { get; set; }

    [JsonPropertyName("country_id")]
    public Guid CountryId { get; set; }

    [JsonPropertyName("require_change_password")]
    public bool RequireChangePassword { get; set; }

    /// <summary>
    /// Roles starts as an empty list, so a payload without "roles" still leaves a list to iterate,
    /// but an explicit JSON null sets it to null.
    /// </summary>
    [JsonPropertyName("roles")]
    public List<UserRoleDto> Roles { get; set; } = new();
}

public class UserRoleDto
{
    [JsonPropertyName("role")]
    public RoleDto Role { get; set; } = new();
}

public class RoleDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("code")]
    public string Code { get; set; } = "";
}
