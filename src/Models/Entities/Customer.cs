using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using SQLite;
using System.Text.Json;

namespace QUAVERIX.Models.Entities;

/// <summary>A customer created offline; pending until SyncAt is set.</summary>
public class Customer : Base
{
    [Ignore]
    public ClientDto Client { get; set; } = new();

    /// <summary>The stored form of Client.</summary>
    public string ClientJson
    {
        get => JsonSerializer.Serialize(Client);
        set => Client = JsonSerializer.Deserialize<ClientDto>(value ?? "null") ?? new();
    }

    public decimal DailySavingsAmount { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    public DateTime? SyncAt { get; set; }

    /// <summary>The create model to sync: ClientDto and CreateClientModel share their JSON names.</summary>
    public CreateClientModel ToModel()
    {
        var model = JsonSerializer.Deserialize<CreateClientModel>(ClientJson)!;
        model.IsEntity = !string.IsNullOrWhiteSpace(Client.EntityName);
        model.DailySavingsAmount = DailySavingsAmount;
        return model;
    }
}
