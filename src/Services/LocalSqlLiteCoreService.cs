using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.Entities;
using QUAVERIX.Repositories;
using System.Text.Json;

namespace QUAVERIX.Services;

/// <summary>Local database operations for offline data and the data sync.</summary>
public class LocalSqlLiteCoreService
{
    private readonly SqlLiteRepository _repository;

    public LocalSqlLiteCoreService(SqlLiteRepository repository)
    {
        _repository = repository;
    }

    /// <summary>Keeps a customer created offline as a pending row (same JSON names as ClientDto).</summary>
    public async Task<ApiResponse<ClientDto>> SaveCustomerAsync(CreateClientModel model)
    {
        var customer = new Customer { ClientJson = JsonSerializer.Serialize(model), DailySavingsAmount = model.DailySavingsAmount };
        await _repository.SaveAsync(customer);
        return new ApiResponse<ClientDto> { Success = true, ResponseData = customer.Client };
    }

    /// <summary>Keeps a collection made offline as a pending row.</summary>
    public async Task<ApiResponse<DisplayTransactionDto>> SaveTransactionAsync(CreateCollectTransactionModel model)
    {
        var user = RuntimeStorage.Instance().CurrentUser;
        await _repository.SaveAsync(new DisplayTransaction
        {
            ClientId = model.ClientId, ClientAccountId = model.ClientAccountId, Amount = model.Amount,
            ClientDisplayName = model.ClientDisplayName, AccountDescription = model.AccountDescription,
            AuthorDisplayName = $"{user?.FirstName} {user?.LastName}".Trim()
        });
        return new ApiResponse<DisplayTransactionDto> { Success = true };
    }

    /// <summary>Collections not yet synced, newest first.</summary>
    public async Task<IEnumerable<DisplayTransaction>> GetPendingSyncTransactionAsync()
    {
        var rows = await _repository.GetAllDataQueryAsync<DisplayTransaction>(x => x.SyncAt == null);
        return rows.OrderByDescending(x => x.CreatedAt);
    }

    /// <summary>Gives each row the server accepted its server id; the results come in the order the model sent the rows.</summary>
    public async Task SaveSyncedDataAsync(DataSyncDto data, DataSyncModel model)
    {
        await LinkAsync<Customer>(data.Clients, model.Clients.Select(x => x.Id));
        await LinkAsync<DisplayTransaction>(data.DisplayTransactions, model.Transactions.Select(x => x.Id));
    }

    private async Task LinkAsync<T>(SyncResultDto[] results, IEnumerable<int> ids) where T : Base, new()
    {
        foreach (var (result, id) in results.Zip(ids).Where(x => x.First.Success))
        {
            var row = await _repository.GetItemByIdAsync<T>(id);
            row.ServerId = result.Id;
            await _repository.SaveAsync(row);
        }
    }

    /// <summary>Marks the rows the server accepted as synced, so they leave the pending lists.</summary>
    public async Task UpdateDataAfterSyncAsync(DataSyncDto data)
    {
        foreach (var result in data.Clients.Where(x => x.Success))
        {
            var row = await _repository.GetItemByServerIdAsync<Customer>(result.Id);
            row.Client.Id = result.Id;
            row.SyncAt = data.SyncAt;
            await _repository.SaveAsync(row);
        }
        foreach (var result in data.DisplayTransactions.Where(x => x.Success))
        {
            var row = await _repository.GetItemByServerIdAsync<DisplayTransaction>(result.Id);
            row.State = "Completed";
            row.SyncAt = data.SyncAt;
            await _repository.SaveAsync(row);
        }
    }
}
