// Offline data and sync (jobs E1-E2): the signed-in agent works with the host offline, the app
// keeps pending local rows, and the DataSync page sends them to the server.
extern alias api;
using Microsoft.Extensions.DependencyInjection;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Entities;
using QUAVERIX.Repositories;
using QUAVERIX.Services;
using QUAVERIX.Views;
using QUAVERIX.ViewsModels;
using ApiAccount = api::QUAVERIX.Models.Dtos.ClientAccountDto;
using Store = api::QUAVERIX.Api.Store;

namespace QUAVERIX.Tests;

[Collection(AppCollection.Name)]
public class SyncTests(AppFixture app)
{
    readonly bool _onMainThread = app.UseMainThread();

    /// <summary>
    /// Country id used for new customers and expected as the selected country when metadata comes
    /// from the local database.
    /// </summary>
    static readonly Guid Cameroon = Guid.Parse("30000000-0000-0000-0000-000000000001");

    /// <summary>
    /// Resolved from the API host's own services, so tests can read server-side clients and
    /// accounts directly.
    /// </summary>
    Store Store => app.Api.Services.GetRequiredService<Store>();

    /// <summary>
    /// Appends the first six hex digits of a new Guid ("N" has no dashes), e.g. "Offline3f9a1c", so
    /// the Single lookups by name find one row.
    /// </summary>
    static string Unique(string name) => name + Guid.NewGuid().ToString("N")[..6];

    static LocalSqlLiteCoreService Local => ServiceHelper.GetService<LocalSqlLiteCoreService>();

    /// <summary>A customer of the agent with one XAF account, stored on the server.</summary>
    ApiAccount SeedAccount() => app.NewCustomerWithAccount().Account;

    /// <summary>Online, signed in as the agent, nothing open, and no pending rows left by other tests.</summary>
    async Task SignInAsync()
    {
        // Online first, so the sign-in reaches the server.
        app.Host.SetOnline(true);
        await app.SignInAsync("agent", "Agent@123");
        await app.CloseAllAsync();
        var repository = ServiceHelper.GetService<SqlLiteRepository>();
        // Rows with a null SyncAt are pending; deleting them keeps the DataSync counts, such as
        // exactly one customer, independent of earlier tests.
        foreach (var row in await repository.GetAllDataQueryAsync<Customer>(x => x.SyncAt == null)) await repository.DeleteAsync(row);
        foreach (var row in await repository.GetAllDataQueryAsync<DisplayTransaction>(x => x.SyncAt == null)) await repository.DeleteAsync(row);
        app.ClearAlerts();
    }

    /// <summary>Shows the tab (from another one, so that its page appears anew).</summary>
    async Task<T> OpenTabAsync<T>(string tab) where T : Page
    {
        // The detour is DataSync when the target is Customers and Customers otherwise, so it is
        // never the target tab itself.
        await Shell.Current.GoToAsync(tab == "Customers" ? "//tabbar/DataSync" : "//tabbar/Customers");
        await Shell.Current.GoToAsync("//tabbar/" + tab);
        return await app.WaitForPage<T>();
    }

    /// <summary>Shows the Customers tab and waits for the customer in its list.</summary>
    async Task<(CustomerListViewModel, CustomerDto)> FindCustomerAsync(Guid id)
    {
        var list = (CustomerListViewModel)(await OpenTabAsync<CustomersListPage>("Customers")).BindingContext;
        CustomerDto customer = null;
        // The assignment inside the predicate keeps the match, since the list fills in after the
        // page appears.
        await app.WaitUntil(() => (customer = list.FilteredCustomers.FirstOrDefault(c => c.Id == id)) != null, "the customer in the list");
        return (list, customer);
    }

    /// <summary>Shows the DataSync tab and waits for its pending lists: the customers and one collection.</summary>
    async Task<DataSyncViewModel> OpenSyncAsync(int customers, int amount)
    {
        var vm = (DataSyncViewModel)(await OpenTabAsync<DataSyncPage>("DataSync")).BindingContext;
        // With no pending collection, Amount is null and never equals the value; SingleOrDefault
        // also throws when more than one collection is pending.
        await app.WaitUntil(() => vm.Customers.Count == customers && vm.Transactions.SingleOrDefault()?.Amount == amount && vm.SelectedCurrency != null, "the pending lists");
        return vm;
    }

    [Fact]
    public async Task E1_OfflineCustomerAndCollectionArePending()
    {
        var (client, account) = app.NewCustomerWithAccount();
        await SignInAsync();
        var (list, customer) = await FindCustomerAsync(account.ClientId);
        list.CashCollectCommand.Execute(customer);
        var collect = (CashCollectViewModel)(await app.WaitForPage<CashCollectPage>()).BindingContext;
        // Waits for the accounts to load before going offline, so the account can still be picked.
        await app.WaitUntil(() => collect.ClientAccounts.Count == 1, "the accounts");

        // From here the host is unreachable, so both the collection and the new customer are kept
        // only as pending local rows.
        app.Host.SetOnline(false);
        (collect.SelectedAccount, collect.Amount) = (collect.ClientAccounts[0], "1500");
        collect.CollectCommand.Execute(null);
        Assert.Equal(TranslateService.Translate("success"), (await app.WaitForAlert()).Message);
        // Back to the list so its AddCustomer command opens the create page.
        await Shell.Current.Navigation.PopToRootAsync();
        list.AddCustomerCommand.Execute(null);
        var create = (CreateCustomerViewModel)(await app.WaitForPage<CreateCustomerPage>()).BindingContext;
        await app.WaitUntil(() => create.SelectedCountry != null, "countries");
        var name = Unique("Offline");
        (create.Phone, create.FirstName, create.LastName, create.DailySavingsAmount) = ("677555111", name, "Ngono", 2500);
        create.CreateCommand.Execute(null);
        // Index 1, since the collection's success alert from above is still recorded.
        Assert.Equal(TranslateService.Translate("success"), (await app.WaitForAlert(1)).Message);

        var vm = await OpenSyncAsync(1, 1500);
        Assert.Equal(name, vm.Customers[0].FirstName);
        Assert.Equal((1500, "Pending"), (vm.Transactions[0].Amount, vm.Transactions[0].State));
        Assert.Equal((client.FirstName + " Tester", "Savings"), (vm.Transactions[0].ClientDisplayName, vm.Transactions[0].AccountDescription));
        // The pending total is the 1500 collection plus the new customer's 2500 daily savings,
        // 4000.
        await app.WaitUntil(() => vm.Balance == 4000m, "the total");
        // The server-side account still shows 0, since nothing reached the server.
        Assert.Equal(0m, account.Balance);
    }

    [Fact]
    public async Task E2_SyncSendsPendingRowsAndEmptiesTheLists()
    {
        var (client, account) = app.NewCustomerWithAccount();
        await SignInAsync();
        var name = Unique("Synced");
        // Saved straight to the local database, so the customer is pending without going through
        // the page.
        await Local.SaveCustomerAsync(new CreateClientModel { FirstName = name, LastName = "Ndi", Phone = "677555222", CountryId = Cameroon, DailySavingsAmount = 2000 });
        // Collected offline from the customer's details.
        var (list, customer) = await FindCustomerAsync(account.ClientId);
        list.ViewDetailsCommand.Execute(customer);
        var details = (ClientDetailViewModel)(await app.WaitForPage<ClientDetailPage>()).BindingContext;
        await app.WaitUntil(() => details.Client?.Id == client.Id && details.ClientAccounts.Count == 1, "the accounts");
        // Offline only around the collection; the host is back online before the sync.
        app.Host.SetOnline(false);
        details.Amount = 1200;
        details.CashCollectCommand.Execute(details.ClientAccounts[0]);
        Assert.Equal(TranslateService.Translate("success"), (await app.WaitForAlert()).Message);
        app.Host.SetOnline(true);

        var vm = await OpenSyncAsync(1, 1200);
        Assert.Equal((client.FirstName + " Tester", "Savings"), (vm.Transactions[0].ClientDisplayName, vm.Transactions[0].AccountDescription));
        vm.SyncDataCommand.Execute(null);
        // Empty parentheses mean no item was rejected; a rejected item puts its error there, as
        // the rejection test shows.
        await app.WaitUntil(() => vm.CurrentOperation == "Sync Completed! ()" && vm.Customers.Count == 0 && vm.Transactions.Count == 0, "the synced lists");

        Assert.Equal(1200m, account.Balance);
        var synced = Store.Clients.Single(c => c.FirstName == name);
        // The synced customer's account opens with its 2000 daily savings amount as balance.
        Assert.Equal(2000m, Store.Accounts.Single(a => a.ClientId == synced.Id).Balance);
        Assert.Equal(0m, vm.Balance);
    }

    [Fact]
    public async Task RejectedItemStaysPendingWithItsError()
    {
        var account = SeedAccount();
        await SignInAsync();
        // A random account id that the server does not know, so this collection is rejected.
        await Local.SaveTransactionAsync(new CreateCollectTransactionModel(account.ClientId, Guid.NewGuid(), 700));

        var vm = await OpenSyncAsync(0, 700);
        vm.SyncDataCommand.Execute(null);
        // Waits on the prefix only, since the full message carries the server's error.
        await app.WaitUntil(() => vm.CurrentOperation?.StartsWith("Sync Completed!") == true, "the sync");

        Assert.Equal("Sync Completed! (Account not found)", vm.CurrentOperation);
        await app.WaitUntil(() => vm.Transactions.Count == 1, "the rejected collection still pending");
        // The rejected collection also stays in the local database as pending.
        Assert.Single(await Local.GetPendingSyncTransactionAsync());
    }

    [Fact]
    public async Task RemovingPendingTransactionDeletesItLocally()
    {
        var account = SeedAccount();
        await SignInAsync();
        await Local.SaveTransactionAsync(new CreateCollectTransactionModel(account.ClientId, account.Id, 900));
        var vm = await OpenSyncAsync(0, 900);

        vm.RemoveTransactionCommand.Execute(vm.Transactions[0]);

        await app.WaitUntil(() => vm.Transactions.Count == 0, "the collection gone from the list");
        // Polls up to 100 times every 50 ms, about five seconds, because the local delete may
        // finish after the list has changed.
        for (var i = 0; i < 100 && (await Local.GetPendingSyncTransactionAsync()).Any(); i++)
            await Task.Delay(50);
        Assert.Empty(await Local.GetPendingSyncTransactionAsync());
        Assert.Equal(0m, vm.Balance);
        vm.SyncDataCommand.Execute(null);
        // A sync with nothing pending completes with no error and leaves the server balance at 0.
        await app.WaitUntil(() => vm.CurrentOperation == "Sync Completed! ()", "the sync");
        Assert.Equal(0m, account.Balance);

        // Nothing is sent without a currency, and the page is not left busy.
        vm.SelectedCurrency = null;
        vm.SyncDataCommand.Execute(null);
        // Waiting for IsBusy to drop shows the command returns without getting stuck when no
        // currency is selected.
        await app.WaitUntil(() => !vm.IsBusy, "the page no longer busy");
        Assert.Equal(TranslateService.Translate("RequiredFields"), vm.CurrentOperation);
    }

    [Fact]
    public async Task MetadataLoadsFromLocalDatabaseWhenOffline()
    {
        await SignInAsync();
        // Restarts while online, then goes offline, so the create page must take its countries
        // from what the earlier session stored locally.
        app.Restart();
        app.Host.SetOnline(false);

        var list = (CustomerListViewModel)(await OpenTabAsync<CustomersListPage>("Customers")).BindingContext;
        list.AddCustomerCommand.Execute(null);
        var create = (CreateCustomerViewModel)(await app.WaitForPage<CreateCustomerPage>()).BindingContext;
        await app.WaitUntil(() => create.SelectedCountry != null, "countries");
        Assert.Equal(Cameroon, create.SelectedCountry.Id);
        // Back online, so later tests start with the host reachable.
        app.Host.SetOnline(true);
    }
}
