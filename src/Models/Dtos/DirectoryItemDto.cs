/*
 * Wire shapes for directory data: each item carries its list kind, an optional code and a display
 * name, and the metadata answer bundles all such items with the system roles. The currency and
 * country subclasses have empty bodies and differ only by type.
 */
using System.Text.Json.Serialization;

namespace QUAVERIX.Models.Dtos;

/// <summary>A country, currency or business type (Kind names the list).</summary>
public class DirectoryItemDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("kind")]
    public string Kind { get; set; } = "";

    [JsonPropertyName("code")]
    public string? Code { get; set; }

    [JsonPropertyName("display_name")]
    public string DisplayName { get; set; } = "";

    /// <summary>
    /// Anything that formats an item through ToString gets DisplayName, which is an empty string
    /// when the name is missing.
    /// </summary>
    public override string ToString() => DisplayName;
}

public class MetaDataDto
{
    [JsonPropertyName("directory_items")]
    public DirectoryItemDto[] DirectoryItems { get; set; } = [];

    [JsonPropertyName("roles")]
    public LookupDetailsDto[] Roles { get; set; } = [];
}

public class CurrencyDto : DirectoryItemDto { }

public class CountryDto : DirectoryItemDto { }
