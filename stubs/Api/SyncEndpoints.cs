// Stand-in server: routes of the sync area (see ApiServer.cs): takes the batch of customers and
// collections the phone kept while offline.
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Api;

public static class SyncEndpoints
{
    public static void MapSyncEndpoints(this WebApplication app)
    {
        // One result per item, in the order sent; a rejected item does not stop the others.
        app.MapPost("/sync/data", (HttpContext ctx, Store store, DataSyncModel model) =>
        {
            var agent = ctx.CurrentUser();
            var clients = model.Clients.Select(c => SyncClient(store, agent, c, model)).ToArray();
            var transactions = model.Transactions.Select(t =>
            {
                var m = t.CreateTransactionModel;
                var (transaction, error) = store.Collect(agent, m.ClientId, m.ClientAccountId, m.Amount, model.AccountingDate ?? t.CreatedAt);
                return new SyncResultDto { Id = transaction?.Id ?? Guid.Empty, Success = transaction != null, Error = error };
            }).ToArray();
            return ApiServer.Ok(new DataSyncDto { Clients = clients, DisplayTransactions = transactions, SyncAt = DateTime.Now });
        });
    }

    /// <summary>Creates the customer; its first daily saving goes into a new account in the batch's currency.</summary>
    static SyncResultDto SyncClient(Store store, StoredUser agent, SyncClientModel item, DataSyncModel model)
    {
        var client = store.CreateClient(agent, item.ClientModel);
        if (item.ClientModel.DailySavingsAmount > 0)
        {
            var account = new ClientAccountDto { Id = Guid.NewGuid(), ClientId = client.Id, DisplayName = "Daily savings", CurrencyId = model.DefaultCurrencyId };
            lock (store.Gate)
            {
                account.CurrencyCode = store.DirectoryItems.FirstOrDefault(d => d.Id == model.DefaultCurrencyId)?.Code;
                store.Accounts.Add(account);
            }
            store.Collect(agent, client.Id, account.Id, item.ClientModel.DailySavingsAmount, model.AccountingDate ?? item.CreatedAt);
        }
        return new SyncResultDto { Id = client.Id, Success = true };
    }
}
