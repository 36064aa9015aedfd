using System.Text.Json.Serialization;

namespace QUAVERIX.Models.DataModels;

/// <summary>What the signed-in user may filter the dashboard on.</summary>
public class DashboardFiltersDto
{
    [JsonPropertyName("clients")]
    public List<DashboardFilterItem> Clients { get; set; } = new();

    [JsonPropertyName("branches")]
    public List<DashboardFilterItem> Branches { get; set; } = new();

    [JsonPropertyName("employees")]
    public List<DashboardFilterItem> Employees { get; set; } = new();

    [JsonPropertyName("accounts")]
    public List<DashboardFilterItem> Accounts { get; set; } = new();
}

/// <summary>One choice of a filter picker; a null Id filters nothing.</summary>
public class DashboardFilterItem
{
    [JsonPropertyName("id")]
    public Guid? Id { get; set; }

    [JsonPropertyName("display_name")]
    public string DisplayName { get; set; } = "";
}

/// <summary>Incomes (collections) and outgoings (paid withdrawals) of the period, by group.</summary>
public class DashboardReport
{
    [JsonPropertyName("total_incomes_value")]
    public decimal TotalIncomesValue { get; set; }

    [JsonPropertyName("total_outcomes_value")]
    public decimal TotalOutcomesValue { get; set; }

    [JsonPropertyName("income_items")]
    public List<DashboardReportItem> IncomeItems { get; set; } = new();

    [JsonPropertyName("outgoing_items")]
    public List<DashboardReportItem> OutgoingItems { get; set; } = new();
}

public class DashboardReportItem
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("value")]
    public decimal Value { get; set; }
}
