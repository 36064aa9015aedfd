using System.Text.Json.Serialization;

namespace QUAVERIX.Models.Dtos;

/// <summary>The server's answer to a sync: one result per sent item, in the order sent.</summary>
public class DataSyncDto
{
    [JsonPropertyName("clients")]
    public SyncResultDto[] Clients { get; set; } = [];

    [JsonPropertyName("transactions")]
    public SyncResultDto[] DisplayTransactions { get; set; } = [];

    [JsonPropertyName("sync_at")]
    public DateTime SyncAt { get; set; }
}

/// <summary>Id is the server id of the created item, or empty when Success is false.</summary>
public class SyncResultDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("error")]
    public string? Error { get; set; }
}
