using QUAVERIX.Models.Dtos;
using SQLite;
using System.Text.Json;

namespace QUAVERIX.Models.Entities;

/// <summary>A country, currency or business type kept from the metadata.</summary>
public class DirectoryItem : Base
{
    public string Kind { get; set; } = "";

    [Ignore]
    public DirectoryItemDto Dto { get; set; } = new();

    /// <summary>The stored form of Dto.</summary>
    public string DtoJson
    {
        get => JsonSerializer.Serialize(Dto);
        set => Dto = JsonSerializer.Deserialize<DirectoryItemDto>(value ?? "null") ?? new();
    }
}
