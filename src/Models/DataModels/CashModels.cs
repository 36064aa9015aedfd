using System.Text.Json.Serialization;

namespace QUAVERIX.Models.DataModels;

/// <summary>A cash collection into one of the customer's accounts.</summary>
public record CreateCollectTransactionModel(
    [property: JsonPropertyName("client_id")] Guid ClientId,
    [property: JsonPropertyName("client_account_id")] Guid ClientAccountId,
    [property: JsonPropertyName("amount")] int Amount)
{
    /// <summary>Kept with a collection made offline only, so that its pending row says whose it is.</summary>
    [JsonIgnore] public string? ClientDisplayName { get; init; }

    [JsonIgnore] public string? AccountDescription { get; init; }
}

/// <summary>A withdrawal request on one of the customer's accounts.</summary>
public record CreateWithdrawalModel(
    [property: JsonPropertyName("client_id")] Guid ClientId,
    [property: JsonPropertyName("client_account_id")] Guid ClientAccountId,
    [property: JsonPropertyName("amount")] int Amount);

/// <summary>The organization account an operation pays from or into (withdrawal paid to the BGO,
/// transaction confirmed).</summary>
public record CashAccountModel([property: JsonPropertyName("account_id")] Guid AccountId);
