/*
 * JSON bodies for list paging and for creating or editing an employee, with keys set by
 * JsonPropertyName. CreateEmployeeModel carries the new user's password and role codes.
 * EditEmployeeModel adds a title and a nullable Dob, and has neither password, hire date nor
 * roles.
 */
using System.Text.Json.Serialization;

namespace QUAVERIX.Models.DataModels;

/// <summary>Paging and sorting of a list request (a Limit of 0 asks for every item).</summary>
public class GetAllModel
{
    [JsonPropertyName("limit")]
    public int Limit { get; set; }

    [JsonPropertyName("offset")]
    public int Offset { get; set; }

    [JsonPropertyName("sort_by")]
    public string? SortBy { get; set; }

    /// <summary>"asc" or "desc".</summary>
    [JsonPropertyName("sort_direction")]
    public string? SortDirection { get; set; }
}

/// <summary>
/// Dob and HiredOn are not nullable, so an unset date is sent as DateTime.MinValue.
/// </summary>
public class CreateEmployeeModel
{
    [JsonPropertyName("first_name")]
    public string? FirstName { get; set; }

    [JsonPropertyName("last_name")]
    public string? LastName { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("address")]
    public string? Address { get; set; }

    /// <summary>
    /// The password the new employee's user account is created with.
    /// </summary>
    [JsonPropertyName("user_password")]
    public string? UserPassword { get; set; }

    [JsonPropertyName("dob")]
    public DateTime Dob { get; set; }

    [JsonPropertyName("hired_on")]
    public DateTime HiredOn { get; set; }

    [JsonPropertyName("country_id")]
    public Guid CountryId { get; set; }

    [JsonPropertyName("gender")]
    public Gender Gender { get; set; }

    /// <summary>
    /// Starts empty, so a model with no role chosen sends [] rather than null.
    /// </summary>
    [JsonPropertyName("roles")]
    public string[] Roles { get; set; } = [];
}

/// <summary>
/// Dob is nullable here, so an edit can send null for an unknown birth date.
/// </summary>
public class EditEmployeeModel
{
    [JsonPropertyName("first_name")]
    public string? FirstName { get; set; }

    [JsonPropertyName("last_name")]
    public string? LastName { get; set; }

    [JsonPropertyName("title")]
    public string? Title { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("address")]
    public string? Address { get; set; }

    [JsonPropertyName("dob")]
    public DateTime? Dob { get; set; }

    [JsonPropertyName("country_id")]
    public Guid CountryId { get; set; }

    [JsonPropertyName("gender")]
    public Gender Gender { get; set; }
}
