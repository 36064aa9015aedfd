/*
 * Employee records as the API sends them, mapped by snake_case JSON names, plus the pair that
 * links an employee to a client as its manager. Two computed properties are marked JsonIgnore, so
 * they are never written or read: a display name joined from the first and last names, and a text
 * colour chosen from State.
 */
using System.Text.Json.Serialization;

namespace QUAVERIX.Models.Dtos;

public class EmployeeDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("employee_no")]
    public string? EmployeeNo { get; set; }

    [JsonPropertyName("title")]
    public string? Title { get; set; }

    [JsonPropertyName("first_name")]
    public string? FirstName { get; set; }

    [JsonPropertyName("last_name")]
    public string? LastName { get; set; }

    [JsonPropertyName("gender")]
    public Gender Gender { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

    [JsonPropertyName("address")]
    public string? Address { get; set; }

    [JsonPropertyName("dob")]
    public DateTime? Dob { get; set; }

    /// <summary>A BusinessEntityState name: "Created", "Active", "Locked", ...</summary>
    [JsonPropertyName("state")]
    public string State { get; set; } = nameof(BusinessEntityState.Created);

    [JsonPropertyName("created_at")]
    public DateTime CreatedAt { get; set; }

    [JsonPropertyName("country_id")]
    public Guid CountryId { get; set; }

    [JsonPropertyName("branch_id")]
    public Guid BranchId { get; set; }

    [JsonPropertyName("user_id")]
    public Guid? UserId { get; set; }

    /// <summary>
    /// Interpolation turns a null name into empty text and Trim drops the spare space, so a null
    /// FirstName with LastName set gives just the last name, and both null give an empty string.
    /// </summary>
    [JsonIgnore]
    public string DisplayName => $"{FirstName} {LastName}".Trim();

    /// <summary>Green when active, red when locked or deleted, orange otherwise.</summary>
    [JsonIgnore]
    public string StateTextColor => State switch
    {
        nameof(BusinessEntityState.Active) => "#2E7D32",
        nameof(BusinessEntityState.Locked) or nameof(BusinessEntityState.Deactivated) or nameof(BusinessEntityState.Deleted) => "#C62828",
        _ => "#EF6C00"
    };
}

/// <summary>An employee set as the manager of a client.</summary>
public class ClientManagerDto
{
    [JsonPropertyName("employee_id")]
    public Guid EmployeeId { get; set; }

    [JsonPropertyName("client_id")]
    public Guid ClientId { get; set; }
}
