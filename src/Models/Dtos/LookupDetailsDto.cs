using System.Text.Json.Serialization;

namespace QUAVERIX.Models.Dtos;

/// <summary>A system role: Description holds the role code.</summary>
public class LookupDetailsDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("description")]
    public string Description { get; set; } = "";

    [JsonIgnore]
    public string DisplayName => Description;
}
