// Dashboard (job F1): a manager opens the Dashboard tab, chooses period, grouping and filters and
// runs the report; the figures shown must be those the server's stored transactions give.
extern alias api;
using Microsoft.Extensions.DependencyInjection;
using QUAVERIX.Helpers;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Views;
using QUAVERIX.ViewsModels;
using Syncfusion.Maui.Charts;
using ApiClient = api::QUAVERIX.Models.Dtos.ClientDto;
using CashTransaction = api::QUAVERIX.Api.CashTransaction;
using Store = api::QUAVERIX.Api.Store;

namespace QUAVERIX.Tests;

/// <summary>
/// This shares the one app fixture with the other tests in the collection, which xUnit runs one at
/// a time.
/// </summary>
[Collection(AppCollection.Name)]
public class DashboardTests(AppFixture app)
{
    /// <summary>
    /// This runs as a field initializer, so it is called as each test's instance is built, before
    /// the test body.
    /// </summary>
    readonly bool _onMainThread = app.UseMainThread();

    Store Store => app.Api.Services.GetRequiredService<Store>();

    /// <summary>A new customer with one account and the collections (amount, days ago) the collector made.</summary>
    (ApiClient Client, Guid Account) Seed(string collector, params (decimal Amount, int DaysAgo)[] collections)
    {
        // The collector's user is looked up once and made the author of every collection seeded
        // below.
        var user = Store.FindUser(collector)!;
        var (client, account) = app.NewCustomerWithAccount(collector);
        foreach (var (amount, daysAgo) in collections)
            Store.Collect(user, client.Id, account.Id, amount, DateTime.Now.AddDays(-daysAgo));
        return (client, account.Id);
    }

    /// <summary>What the server stores when a withdrawal is paid.</summary>
    void PaidWithdrawal(ApiClient client, Guid account, decimal amount)
    {
        // Changes to Transactions are made under Store.Gate, the same lock StoredTotal takes while
        // reading them.
        lock (Store.Gate)
            Store.Transactions.Add(new CashTransaction { Kind = "Withdrawal", Amount = amount, ClientId = client.Id, AccountId = account,
                AuthorId = Store.FindUser("supervisor")!.Dto.Id, State = "Completed", Reference = Store.NextReference() });
    }

    decimal StoredTotal(string kind, Func<CashTransaction, bool> where)
    {
        // The sum covers only transactions of the given kind dated today that pass the filter.
        // Because other tests also add today's transactions, the reports are compared with this
        // figure rather than with fixed amounts.
        lock (Store.Gate)
            return Store.Transactions.Where(t => t.Kind == kind && t.CreatedAt.Date == DateTime.Today && where(t)).Sum(t => t.Amount);
    }

    /// <summary>Signs in anew as the manager and shows the Dashboard tab, whose filters load with the page.</summary>
    async Task<(DashboardPage Page, DashboardViewModel Vm)> OpenDashboardAsync()
    {
        // Any current user is signed out first, so the sign-in that follows really switches to the
        // manager.
        if (RuntimeStorage.Instance().CurrentUser != null)
            await ServiceHelper.GetService<AppShellViewModel>().LogOutAsync();
        await app.SignInAsync("admin", "Admin@123");
        await Shell.Current.GoToAsync("//tabbar/Dashboard");
        var page = await app.WaitForPage<DashboardPage>();
        var vm = (DashboardViewModel)page.BindingContext;
        // The filter lists load with the page; the test waits for the customer list to hold at
        // least one entry.
        await app.WaitUntil(() => vm.Clients.Count > 0, "the filters");
        app.ClearAlerts();
        return (page, vm);
    }

    static async Task RunAsync(DashboardViewModel vm, DashboardPeriod period, DashboardGroupBy groupBy)
    {
        // Period and grouping are chosen by key from the lists the view model offers, and Single
        // fails if a key is missing or offered twice.
        vm.SelectedPeriod = vm.Periods.Single(p => p.Key == period);
        vm.SelectedGroupBy = vm.GroupByItems.Single(g => g.Key == groupBy);
        // The command is awaited, so the report is complete when RunAsync returns.
        await vm.ProcessTransactionsCommand.ExecuteAsync(null);
    }

    [Fact]
    public async Task F1_ReportShowsTotalsAndItemsOfStoredTransactions()
    {
        // Two collections today of 5000 and 3000 give this customer 8000 in income. The paid
        // withdrawal of 2000 gives it 2000 in outgoings.
        var (client, account) = Seed("agent", (5000, 0), (3000, 0));
        PaidWithdrawal(client, account, 2000);
        var (page, vm) = await OpenDashboardAsync();
        await RunAsync(vm, DashboardPeriod.Today, DashboardGroupBy.Client);

        Assert.Equal(StoredTotal("Collect", _ => true), vm.Report.TotalIncomesValue);
        Assert.Equal(StoredTotal("Withdrawal", _ => true), vm.Report.TotalOutcomesValue);
        Assert.Equal(8000, vm.Report.IncomeItems.Single(i => i.Name == client.DisplayName).Value);
        Assert.Equal(2000, vm.Report.OutgoingItems.Single(i => i.Name == client.DisplayName).Value);
        // Running the report must raise no alert.
        Assert.Empty(app.Alerts);
        // What the page shows: the totals and the charts' data.
        var shown = page.GetVisualTreeDescendants().OfType<Label>().Select(l => l.Text).ToList();
        // N0 formats with no decimals and with the current culture's group separator, followed by
        // " FCFA".
        Assert.Contains($"{vm.Report.TotalIncomesValue:N0} FCFA", shown);
        Assert.Contains($"{vm.Report.TotalOutcomesValue:N0} FCFA", shown);
        var charts = page.GetVisualTreeDescendants().OfType<SfCircularChart>().ToList();
        Assert.True(charts.All(c => c.IsVisible));
        // The first chart must be fed the income items and the second the outgoing ones, and each
        // must use the report's own collection instance.
        Assert.Same(vm.Report.IncomeItems, charts[0].Series[0].ItemsSource);
        Assert.Same(vm.Report.OutgoingItems, charts[1].Series[0].ItemsSource);
    }

    [Fact]
    public async Task F1_CustomDatesCountOnlyWithCustomPeriod()
    {
        // Only 700 falls today, while 1100 falls forty days ago, inside the window set below,
        // which runs from 45 to 35 days ago.
        var (client, _) = Seed("agent", (700, 0), (1100, 40));
        var (_, vm) = await OpenDashboardAsync();
        vm.SelectedClient = vm.Clients.Single(c => c.Id == client.Id);
        (vm.Start, vm.End) = (DateTime.Today.AddDays(-45), DateTime.Today.AddDays(-35));

        // With the Today period the custom dates are ignored, so only today's 700 counts.
        await RunAsync(vm, DashboardPeriod.Today, DashboardGroupBy.Day);
        Assert.False(vm.ShowCustomDate);
        Assert.Equal(700, vm.Report.TotalIncomesValue);

        // With CustomPeriod only the window counts, so the total is the 1100 from forty days ago.
        await RunAsync(vm, DashboardPeriod.CustomPeriod, DashboardGroupBy.Day);
        Assert.True(vm.ShowCustomDate);
        Assert.Equal(1100, vm.Report.TotalIncomesValue);
    }

    [Fact]
    public async Task F1_GroupByDayGivesAnItemPerDayAndByClientOne()
    {
        // Two collections two days ago (600 + 500 = 1100) and one of 400 today.
        var (client, _) = Seed("agent", (400, 0), (600, 2), (500, 2));
        var (_, vm) = await OpenDashboardAsync();
        vm.SelectedClient = vm.Clients.Single(c => c.Id == client.Id);

        await RunAsync(vm, DashboardPeriod.All, DashboardGroupBy.Day);
        // Grouping by day gives one item per date, named yyyy-MM-dd and ordered oldest first: 1100
        // two days ago, then 400 today.
        Assert.Equal([($"{DateTime.Today.AddDays(-2):yyyy-MM-dd}", 1100m), ($"{DateTime.Today:yyyy-MM-dd}", 400m)],
            vm.Report.IncomeItems.Select(i => (i.Name, i.Value)));

        // Grouping by customer folds all three into one item of 1500.
        await RunAsync(vm, DashboardPeriod.All, DashboardGroupBy.Client);
        var item = Assert.Single(vm.Report.IncomeItems);
        Assert.Equal((client.DisplayName, 1500m), (item.Name, item.Value));
    }

    [Fact]
    public async Task F1_EmployeeFilterNarrowsTotals()
    {
        // Two authors collect today: 900 by the agent and 250 by newagent.
        Seed("agent", (900, 0));
        Seed("newagent", (250, 0));
        var (_, vm) = await OpenDashboardAsync();
        await RunAsync(vm, DashboardPeriod.Today, DashboardGroupBy.Author);
        // This unfiltered total also holds whatever other tests collected today.
        var all = vm.Report.TotalIncomesValue;

        // The agent's display name is Bruno Agent.
        vm.SelectedEmployee = vm.Employees.Single(e => e.DisplayName == "Bruno Agent");
        await RunAsync(vm, DashboardPeriod.Today, DashboardGroupBy.Author);
        var agentId = Store.FindUser("agent")!.Dto.Id;
        Assert.Equal(StoredTotal("Collect", t => t.AuthorId == agentId), vm.Report.TotalIncomesValue);
        // The newagent's 250 must be left out once the filter is on, so the filtered total is at
        // most the unfiltered one minus 250.
        Assert.True(vm.Report.TotalIncomesValue <= all - 250);
        Assert.Equal("Bruno Agent", Assert.Single(vm.Report.IncomeItems).Name);
    }
}
