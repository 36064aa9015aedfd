using System.Text.Json.Serialization;

namespace QUAVERIX.Models.Dtos;

/// <summary>A person or account an operation names (client, account, author, receiver, employee),
/// also the organization accounts offered in pickers.</summary>
public class NamedItemDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("display_name")]
    public string? DisplayName { get; set; }

    [JsonPropertyName("description")]
    public string? Description { get; set; }
}

/// <summary>An item whose State (a CashState name) the lists colour and picture.</summary>
public abstract class CashStateDto
{
    [JsonPropertyName("state")]
    public string? State { get; set; }

    [JsonIgnore]
    public string StateFlowImage => $"flow_{State?.ToLowerInvariant()}.png";
}

/// <summary>A cash transaction: a collection, a withdrawal paid or a deposit of a report.</summary>
public class DisplayTransactionDto : CashStateDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("reference")]
    public string? Reference { get; set; }

    [JsonPropertyName("kind")]
    public string? Kind { get; set; }

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }

    [JsonPropertyName("created_at")]
    public DateTime CreatedAt { get; set; }

    [JsonPropertyName("pay_at")]
    public DateTime PayAt { get; set; }

    [JsonPropertyName("client")]
    public NamedItemDto? Client { get; set; }

    [JsonPropertyName("account")]
    public NamedItemDto? Account { get; set; }

    [JsonPropertyName("author")]
    public NamedItemDto? Author { get; set; }

    [JsonPropertyName("receiver")]
    public NamedItemDto? Receiver { get; set; }

    [JsonPropertyName("report_id")]
    public string? ReportId { get; set; }
}

/// <summary>An agent's report: its collections and their total; the preview has no ReportId.</summary>
public class ReportDto : CashStateDto
{
    [JsonPropertyName("report_id")]
    public string? ReportId { get; set; }

    [JsonPropertyName("client_count")]
    public int ClientCount { get; set; }

    [JsonPropertyName("balance")]
    public int Balance { get; set; }

    [JsonPropertyName("created_on")]
    public DateTime CreatedOn { get; set; }

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    [JsonPropertyName("author")]
    public NamedItemDto? Author { get; set; }

    [JsonPropertyName("transactions")]
    public List<DisplayTransactionDto> Transactions { get; set; } = new();
}

/// <summary>Cash handed from an employee to an organization account.</summary>
public class CashTransfer : CashStateDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("reference")]
    public string? Reference { get; set; }

    [JsonPropertyName("account")]
    public NamedItemDto? Account { get; set; }

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }

    [JsonPropertyName("created_at")]
    public DateTime CreatedAt { get; set; }

    [JsonPropertyName("author")]
    public NamedItemDto? Author { get; set; }

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    [JsonPropertyName("balance_before")]
    public decimal BalanceBefore { get; set; }

    [JsonPropertyName("balance_after")]
    public decimal BalanceAfter { get; set; }
}

/// <summary>A withdrawal request with the account's balance and the amount its open requests reserve.</summary>
public class WithdrawalDto : CashStateDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("client")]
    public NamedItemDto? Client { get; set; }

    [JsonPropertyName("account")]
    public NamedItemDto? Account { get; set; }

    [JsonPropertyName("employee")]
    public NamedItemDto? Employee { get; set; }

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }

    [JsonPropertyName("created_at")]
    public DateTime CreatedAt { get; set; }

    [JsonPropertyName("current_account_balance")]
    public decimal CurrentAccountBalance { get; set; }

    [JsonPropertyName("current_account_reserved_amount")]
    public decimal CurrentAccountReservedAmount { get; set; }
}
