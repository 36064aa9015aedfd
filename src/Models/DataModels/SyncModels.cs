using System.Text.Json.Serialization;

namespace QUAVERIX.Models.DataModels;

/// <summary>The customers and collections kept offline, sent to the server in one batch.</summary>
public class DataSyncModel
{
    [JsonPropertyName("default_currency_id")]
    public Guid DefaultCurrencyId { get; set; }

    /// <summary>When set, the collections are booked on this date instead of their creation date.</summary>
    [JsonPropertyName("accounting_date")]
    public DateTime? AccountingDate { get; set; }

    [JsonPropertyName("clients")]
    public SyncClientModel[] Clients { get; set; } = [];

    [JsonPropertyName("transactions")]
    public SyncTransactionModel[] Transactions { get; set; } = [];
}

/// <summary>A pending customer; Id is its local row id.</summary>
public class SyncClientModel
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("client")]
    public CreateClientModel ClientModel { get; set; } = new();

    [JsonPropertyName("created_at")]
    public DateTime CreatedAt { get; set; }
}

/// <summary>A pending collection; Id is its local row id.</summary>
public class SyncTransactionModel
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("transaction")]
    public CreateCollectTransactionModel CreateTransactionModel { get; set; }

    [JsonPropertyName("created_at")]
    public DateTime CreatedAt { get; set; }
}
