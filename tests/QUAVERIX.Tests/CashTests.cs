// Cash operations (jobs C1-C8): each test drives the cash pages' view models in the started app as
// the agent, the supervisor or the manager would, and checks what the app shows and the server stores.
extern alias api;
using Microsoft.Extensions.DependencyInjection;
using QUAVERIX.Helpers;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using QUAVERIX.Views;
using QUAVERIX.ViewsModels;
using Store = api::QUAVERIX.Api.Store;

namespace QUAVERIX.Tests;

[Collection(AppCollection.Name)]
public class CashTests(AppFixture app)
{
    /// <summary>
    /// Setting this field runs UseMainThread while the class is being built, before the test method
    /// starts, so every await in the test resumes on the phone's main-thread context. xUnit builds
    /// a new instance for every test, so each test gets this.
    /// </summary>
    readonly bool _onMainThread = app.UseMainThread();

    /// <summary>
    /// Resolved anew from the running API's services on each read, so the tests change and check
    /// the same in-memory store the app talks to.
    /// </summary>
    Store Store => app.Api.Services.GetRequiredService<Store>();

    /// <summary>
    /// Passwords of the users the store knows; SignInAsync with any other name throws
    /// KeyNotFoundException here.
    /// </summary>
    static readonly Dictionary<string, string> Passwords = new() { ["agent"] = "Agent@123", ["supervisor"] = "Super@123", ["admin"] = "Admin@123" };

    /// <summary>A customer of the agent with one empty account, stored on the server.</summary>
    (ClientDto Client, Guid AccountId) Customer()
    {
        var (client, account) = app.NewCustomerWithAccount();
        // Rebuilds the customer as the app's own ClientDto, a different type from the server's
        // under the api alias, copying only the fields the cash pages read; "Tester" is the last
        // name NewCustomerWithAccount always gives.
        return (new ClientDto { Id = client.Id, FirstName = client.FirstName, LastName = "Tester" }, account.Id);
    }

    /// <summary>Signs in as the user if needed and closes whatever is open.</summary>
    async Task SignInAsync(string user)
    {
        // Does nothing when this user is already signed in, so consecutive tests as the same user
        // skip the sign-in page.
        await app.SignInAsync(user, Passwords[user]);
        // Also clears the alerts, so each test counts alerts from zero; the refusal test relies on
        // this when it waits past exactly four.
        await app.CloseAllAsync();
    }

    /// <summary>The Calculator tab's view model, authorized for the signed-in user as on appearing.</summary>
    async Task<CalculatorViewModel> CalculatorAsync()
    {
        // The absolute route switches to the Calculator tab whatever is pushed, and the page's
        // appearing sets up the view model for the signed-in user.
        await Shell.Current.GoToAsync("//tabbar/Calculator");
        return (CalculatorViewModel)(await app.WaitForPage<CalculatorPage>()).BindingContext;
    }

    /// <summary>Polls a condition over lists the app may be refilling meanwhile, then lets the
    /// app's bindings settle before the test types or taps.</summary>
    async Task Until(Func<bool> condition, string what)
    {
        await app.WaitUntil(condition, what);
        // Commands are async void, so the condition can hold before the app has finished applying
        // the results to the bound properties.
        await Task.Delay(50);
    }

    /// <summary>
    /// With seen at 0 this returns the newest alert as soon as any alert exists, which is only
    /// right when the alerts were just cleared.
    /// </summary>
    async Task<string> AlertAsync(int seen = 0) => (await app.WaitForAlert(seen)).Message;

    /// <summary>Opens the collect page for the customer, as the list's cash-collect action does, and collects each amount.</summary>
    async Task<CashCollectViewModel> CollectAsync(ClientDto client, Guid accountId, params string[] amounts)
    {
        // Takes the page from the container and gives it the customer before pushing, in the order
        // the list's action uses.
        var page = ServiceHelper.GetService<CashCollectPage>();
        page.SetClientData(client);
        await Shell.Current.Navigation.PushAsync(page);
        var vm = (CashCollectViewModel)(await app.WaitForPage<CashCollectPage>()).BindingContext;
        // Selecting an account before the list has loaded would leave nothing to pick.
        await Until(() => vm.ClientAccounts.Any(), "the accounts");
        foreach (var amount in amounts)
        {
            // Picks the account by id every round, so a list the app refilled after the last
            // collection still yields a current item.
            vm.SelectedAccount = vm.ClientAccounts.First(a => a.Id == accountId);
            vm.Amount = amount;
            // The count is taken before Execute, so the wait below ends on the alert this
            // collection raises and not an earlier one.
            var seen = app.Alerts.Count;
            vm.CollectCommand.Execute(null);
            await app.WaitForAlert(seen);
        }
        return vm;
    }

    /// <summary>The agent collects, reports and pays the report in: a pending deposit.</summary>
    async Task<DisplayTransactionDto> PaidInDepositAsync(int amount)
    {
        await SignInAsync("agent");
        var (client, accountId) = Customer();
        // Collects straight on the server, so only the report and pay-in steps go through the
        // app's service.
        Store.Collect(Store.FindUser("agent")!, client.Id, accountId, amount, null);
        var service = ServiceHelper.GetService<CashCollectService>();
        var report = (await service.CreateReport()).ResponseData!;
        // The paid-in report comes back as the pending deposit; its amount covers every open
        // collection of the agent, not just this one.
        return (await service.PayReport(report.ReportId)).ResponseData!;
    }

    [Fact]
    public async Task C1_CollectCreditsTheChosenAccount()
    {
        await SignInAsync("agent");
        var (client, accountId) = Customer();
        // The account starts empty, so 1500 then 2500 must leave 4000 on it.
        var vm = await CollectAsync(client, accountId, "1500", "2500");
        Assert.Equal(TranslateService.Translate("success"), app.Alerts[^1].Message);
        Assert.Equal(4000, Store.FindAccount(accountId)!.Balance);
        // The page's selected account only shows the new balance after the app reloads it.
        await Until(() => vm.SelectedAccount?.Balance == 4000, "the account balance to follow");
    }

    [Fact]
    public async Task C2_TodayTransactionsShowTheCollectionsNewestFirst()
    {
        await SignInAsync("agent");
        var (client, accountId) = Customer();
        var collect = await CollectAsync(client, accountId, "300", "400");
        collect.TransactionsCommand.Execute(null);
        var vm = (TransactionsViewModel)(await app.WaitForPage<TransactionsPage>()).BindingContext;
        // The fixture's agent also holds collections from other tests, so only this customer's
        // rows are counted.
        await Until(() => vm.MyTransactions.Count(t => t.Client?.Id == client.Id) == 2, "both collections");
        var mine = vm.MyTransactions.Where(t => t.Client?.Id == client.Id).Select(t => t.Amount).ToList();
        // Collected as 300 then 400, so newest first reads 400, 300.
        Assert.Equal([400m, 300m], mine);
        // The total covers every row in the list, not only this customer's.
        Assert.Equal(vm.MyTransactions.Sum(t => t.Amount), vm.Balance);

        // The supervisor's only collection of the day becomes yesterday's: the reload shows no list and no total.
        await SignInAsync("supervisor");
        var supervisor = Store.FindUser("supervisor")!;
        Store.Collect(supervisor, client.Id, accountId, 500, null);
        await Shell.Current.GoToAsync("//tabbar/Transactions");
        var theirs = (TransactionsViewModel)(await app.WaitForPage<TransactionsPage>()).BindingContext;
        await Until(() => theirs.Balance == 500 && !theirs.IsBusy, "the supervisor's collection");
        // Moves the supervisor's transactions back one day under the store's lock, so the reload
        // finds none dated today.
        lock (Store.Gate) Store.Transactions.Where(t => t.AuthorId == supervisor.Dto.Id).ToList().ForEach(t => t.CreatedAt = t.CreatedAt.AddDays(-1));
        theirs.LoadDataCommand.Execute(null);
        await Until(() => theirs.MyTransactions.Count == 0 && !theirs.IsBusy, "the empty reload");
        Assert.Equal(0m, theirs.Balance);
    }

    [Fact]
    public async Task C3_BalanceShowsTheAgentsCashOnHand()
    {
        await SignInAsync("agent");
        var (client, accountId) = Customer();
        // Read before the collection, so the alert must show exactly 700 more: a balance of 2000
        // gives "Solde : 2700".
        var before = Store.CashOnHand(Store.FindUser("agent")!.Dto.Id);
        await CollectAsync(client, accountId, "700");
        var calculator = await CalculatorAsync();
        var seen = app.Alerts.Count;
        calculator.CalculateCommand.Execute(null);
        Assert.Equal($"Solde : {before + 700}", await AlertAsync(seen));
    }

    [Fact]
    public async Task C4_PreviewCreateAndPayInAReport()
    {
        await SignInAsync("agent");
        var (client, accountId) = Customer();
        await CollectAsync(client, accountId, "900");
        var calculator = await CalculatorAsync();
        calculator.ReportCommand.Execute(null);
        var preview = (PreviewReportViewModel)(await app.WaitForPage<ReportPage>()).BindingContext;
        // The preview can only create a report once it has loaded the agent's open collections.
        await Until(() => preview.CanCreateReport, "the preview");
        Assert.Contains(preview.CurrentReport.Transactions, t => t.Client?.Id == client.Id && t.Amount == 900);
        preview.CreateReportCommand.Execute(null);
        // The preview switches to its created-report view; CanCreateReport then goes false, so the
        // same collections cannot be reported twice from it.
        await Until(() => preview.ShowFlow, "the created report");
        var reportId = preview.CurrentReport.ReportId;
        Assert.False(preview.CanCreateReport);

        // Back to the Calculator tab's root before opening the list of today's reports.
        await Shell.Current.Navigation.PopToRootAsync();
        calculator.ReportsCommand.Execute(null);
        var reports = (MyTodayReportsViewModel)(await app.WaitForPage<MyTodayReportsPage>()).BindingContext;
        await Until(() => reports.MyReports.Any(r => r.ReportId == reportId && r.State == "Created"), "the report");
        // PayCommand takes the report id; paying it in moves the report from Created to Pending
        // and gives the server a pending deposit.
        reports.PayCommand.Execute(reportId);
        await Until(() => reports.MyReports.Any(r => r.ReportId == reportId && r.State == "Pending"), "the report paid in");
        lock (Store.Gate) Assert.Contains(Store.Deposits, d => d.ReportId == reportId && d.State == "Pending");
    }

    [Fact]
    public async Task C5_SupervisorConfirmsADeposit()
    {
        // The deposit also carries the agent's other open collections, so the checks below use
        // deposit.Amount, not 1200.
        var deposit = await PaidInDepositAsync(1200); // with the agent's other open collections
        await SignInAsync("supervisor");
        var supervisorId = Store.FindUser("supervisor")!.Dto.Id;
        var before = Store.CashOnHand(supervisorId);
        var calculator = await CalculatorAsync();
        // IsAuthorized is a string and is set only after the page has worked out the signed-in
        // role.
        await Until(() => calculator.IsAuthorized == "True", "treasury and transfers to be offered");
        calculator.TreasuryCommand.Execute(null);
        var vm = (TresorerieViewModel)(await app.WaitForPage<TresoreriePage>()).BindingContext;
        await Until(() => vm.CashTransactions.Any(d => d.Id == deposit.Id), "the deposit");
        // The confirm action is offered to the supervisor.
        Assert.True(vm.IsConfirmVisible);
        vm.ConfirmDepositCommand.Execute(vm.CashTransactions.First(d => d.Id == deposit.Id));
        await Until(() => vm.CashTransactions.Any(d => d.Id == deposit.Id && d.State == "Completed"), "the confirmed deposit");
        // Confirming moves the deposit's full amount into the supervisor's cash on hand.
        Assert.Equal(before + deposit.Amount, Store.CashOnHand(supervisorId));
    }

    [Fact]
    public async Task C6_SupervisorCompletesTheTransferOnce()
    {
        var deposit = await PaidInDepositAsync(800);
        await SignInAsync("supervisor");
        // Confirms through the app's service, skipping the treasury page, so the transfer for this
        // deposit exists before the list loads.
        await ServiceHelper.GetService<CashCollectService>().ConfirmDeposit(deposit.Id);
        var calculator = await CalculatorAsync();
        calculator.TransferCommand.Execute(null);
        var vm = (TransfertListViewModel)(await app.WaitForPage<TransfertListPage>()).BindingContext;
        // The transfer is matched by its description, which names the deposit's reference.
        await Until(() => vm.CashTransfers.Any(t => t.Description == $"Deposit {deposit.Reference}"), "the transfer");
        Assert.Equal(Store.CashOnHand(Store.FindUser("supervisor")!.Dto.Id), vm.Balance);
        var transfer = vm.CashTransfers.First(t => t.Description == $"Deposit {deposit.Reference}");
        vm.ViewTransferDetails.Execute(transfer);
        var details = (TransferDetailViewModel)(await app.WaitForPage<TransferDetailPage>()).BindingContext;
        // The detail page formats the amount with N0, so it carries the current culture's group
        // separators and no decimals.
        Assert.Equal($"{deposit.Amount:N0}", details.Amount);
        await Shell.Current.Navigation.PopAsync();

        // The balance of the first organization account before completing.
        var safe = Store.OrganizationAccounts[0].Balance;
        vm.CompleteTransfertCommand.Execute(transfer);
        await Until(() => vm.CashTransfers.Any(t => t.Id == transfer.Id && t.State == "Completed"), "the completed transfer");
        Assert.Equal(safe + deposit.Amount, Store.OrganizationAccounts[0].Balance);
        // Completing the same transfer again is refused by the server, so the money moves once.
        Assert.False((await ServiceHelper.GetService<CashCollectService>().CompleteTransfer(transfer.Id.ToString())).Success);
    }

    /// <summary>The withdrawals page of the signed-in user, with its roles and accounts set as on appearing.</summary>
    async Task<WithdrawalsListViewModel> WithdrawalsAsync(string user, Guid withdrawalId)
    {
        // Switching user logs the other one out first, since SignInAsync does that before signing
        // in.
        await SignInAsync(user);
        (await CalculatorAsync()).WithdrawalsCommand.Execute(null);
        var vm = (WithdrawalsListViewModel)(await app.WaitForPage<WithdrawalsListPage>()).BindingContext;
        // Waits for the accounts too, because the payment step selects one of them.
        await Until(() => vm.WithdrawalsList.Any(w => w.Id == withdrawalId) && vm.Accounts.Any(), "the withdrawal");
        return vm;
    }

    /// <summary>
    /// Runs one workflow command and waits until the list shows the withdrawal in the state that
    /// step leads to; the parameter is the id for most commands and the list item for the internal
    /// payment.
    /// </summary>
    async Task StepAsync(WithdrawalsListViewModel vm, Guid id, Command command, object parameter, string state)
    {
        command.Execute(parameter);
        await Until(() => vm.WithdrawalsList.Any(w => w.Id == id && w.State == state), state);
    }

    [Fact]
    public async Task C7_WithdrawalWalksThroughToPaid()
    {
        await SignInAsync("agent");
        var (client, accountId) = Customer();
        Store.Collect(Store.FindUser("agent")!, client.Id, accountId, 5000, null);
        var create = ServiceHelper.GetService<CreateWithdrawalViewModel>();
        create.BindClient(client);
        await Shell.Current.Navigation.PushModalAsync(new CreateWithdrawalPage(create));
        await Until(() => create.ClientAccounts.Any(), "the accounts");
        (create.SelectedAccount, create.Amount) = (create.ClientAccounts[0], "2000");
        create.CreateWithdrawalRequestCommand.Execute(null);
        // The request reserves the 2000 on the server and the modal page closes.
        await Until(() => Store.Reserved(accountId) == 2000 && app.CurrentPage is not CreateWithdrawalPage, "the request");
        Guid id;
        // The account is new, so exactly one withdrawal belongs to it.
        lock (Store.Gate) id = Store.Withdrawals.Single(w => w.AccountId == accountId).Id;

        var vm = await WithdrawalsAsync("supervisor", id);
        // The supervisor's list shows the 2000 held back on the account.
        Assert.Equal(2000, vm.WithdrawalsList.First(w => w.Id == id).CurrentAccountReservedAmount);
        // Supervisor validates, manager approves, supervisor pays from a chosen account, then the
        // agent confirms the payment.
        await StepAsync(vm, id, vm.ValidatedCommand, id, "Validated");
        vm = await WithdrawalsAsync("admin", id);
        await StepAsync(vm, id, vm.ApproveCommand, id, "Approved");
        vm = await WithdrawalsAsync("supervisor", id);
        // The internal payment uses the page's selected account as its source.
        vm.SelectedAccount = vm.Accounts[1];
        await StepAsync(vm, id, vm.ProcessInternalPayment, vm.WithdrawalsList.First(w => w.Id == id), "InternalPaid");
        vm = await WithdrawalsAsync("agent", id);
        await StepAsync(vm, id, vm.ConfirmPaymentCommand, id, "Completed");
        var paid = vm.WithdrawalsList.First(w => w.Id == id);
        // 5000 collected minus 2000 paid leaves 3000, with nothing reserved any more.
        Assert.Equal((3000m, 0m), (paid.CurrentAccountBalance, paid.CurrentAccountReservedAmount));
    }

    [Fact]
    public async Task C8_ConfirmATransactionIntoAnOrganizationAccount()
    {
        var deposit = await PaidInDepositAsync(600);
        await SignInAsync("supervisor");
        await Shell.Current.Navigation.PushModalAsync(ServiceHelper.GetService<ConfirmTransactionPage>());
        var vm = (ConfirmTransactionViewModel)(await app.WaitForPage<ConfirmTransactionPage>()).BindingContext;
        // Both organization accounts must be loaded before the second one can be chosen.
        await Until(() => vm.Accounts.Count == 2, "the organization accounts");
        var bank = Store.OrganizationAccounts[1].Balance;
        (vm.TransactionId, vm.SelectedAccount) = (deposit.Reference, vm.Accounts[1]);
        vm.ConfirmCommand.Execute(null);
        Assert.Equal(TranslateService.Translate("success"), await AlertAsync());
        // The chosen account grows by the deposit's amount and the deposit turns Completed.
        Assert.Equal(bank + deposit.Amount, Store.OrganizationAccounts[1].Balance);
        lock (Store.Gate) Assert.Equal("Completed", Store.Deposits.Single(d => d.Id == deposit.Id).State);
    }

    [Fact]
    public async Task Rule_BadAmountsAndNoAccountAreRefused()
    {
        await SignInAsync("agent");
        var (client, accountId) = Customer();
        // Each of the four amounts is refused with its own alert, so four alerts stand when this
        // returns.
        var vm = await CollectAsync(client, accountId, "0", "", "-5", "abc");
        Assert.All(app.Alerts, a => Assert.Equal(TranslateService.Translate("NotAllowedAmount"), a.Message));
        vm.SelectedAccount = null;
        vm.Amount = "100";
        vm.CollectCommand.Execute(null);
        // Waits for the fifth alert, the one for the missing account.
        Assert.Equal(TranslateService.Translate("AccountRequired"), await AlertAsync(4));
        // None of the five attempts put any money on the account.
        Assert.Equal(0, Store.FindAccount(accountId)!.Balance);
    }

    [Fact]
    public async Task Rule_WithdrawalOverTheAvailableBalanceIsRefused()
    {
        await SignInAsync("agent");
        var (client, accountId) = Customer();
        Store.Collect(Store.FindUser("agent")!, client.Id, accountId, 1000, null);
        var create = ServiceHelper.GetService<CreateWithdrawalViewModel>();
        create.BindClient(client);
        await Shell.Current.Navigation.PushModalAsync(new CreateWithdrawalPage(create));
        await Until(() => create.ClientAccounts.Any(), "the accounts");
        (create.SelectedAccount, create.Amount) = (create.ClientAccounts[0], "800");
        create.CreateWithdrawalRequestCommand.Execute(null);
        await Until(() => Store.Reserved(accountId) == 800 && app.CurrentPage is not CreateWithdrawalPage, "the first request");
        // Keeps the current list so the wait below can tell when the reopened page has loaded a
        // new one.
        var accounts = create.ClientAccounts;
        await Shell.Current.Navigation.PushModalAsync(new CreateWithdrawalPage(create));
        await Until(() => create.ClientAccounts != accounts, "the accounts again");
        (create.SelectedAccount, create.Amount) = (create.ClientAccounts[0], "300");
        var seen = app.Alerts.Count;
        create.CreateWithdrawalRequestCommand.Execute(null);
        // 1000 collected minus 800 already reserved leaves 200 available, so 300 is refused.
        Assert.Contains("available balance (200)", await AlertAsync(seen));
        // The refused request reserves nothing more.
        Assert.Equal(800, Store.Reserved(accountId));
    }

    [Fact]
    public async Task Rule_ARoleWithoutTheRightSeesNoAction()
    {
        await SignInAsync("agent");
        var (client, accountId) = Customer();
        Store.Collect(Store.FindUser("agent")!, client.Id, accountId, 1000, null);
        // The request is made through the app's service while the agent is still signed in.
        var request = await ServiceHelper.GetService<CashCollectService>().CreateWithdrawal(new(client.Id, accountId, 100));
        var agent = await WithdrawalsAsync("agent", request.ResponseData!.Id);
        // The agent is not offered treasury and transfers.
        Assert.Equal("False", (await CalculatorAsync()).IsAuthorized);
        Assert.False(ValidateButtonShown(agent, request.ResponseData));
        // The server refuses the validate step from the agent as well, not just the page.
        Assert.False((await ServiceHelper.GetService<CashCollectService>().ChangeWithdrawalState(request.ResponseData.Id, "validate")).Success);
        var supervisor = await WithdrawalsAsync("supervisor", request.ResponseData.Id);
        Assert.True(ValidateButtonShown(supervisor, request.ResponseData));
    }

    /// <summary>Builds the withdrawals page's card for the item under the view model and reads its Validate button.</summary>
    static bool ValidateButtonShown(WithdrawalsListViewModel vm, WithdrawalDto item)
    {
        var page = new ContentPage { BindingContext = vm };
        // The page comes from the container only for its list's item template; CreateContent
        // builds a fresh card.
        var card = (View)ServiceHelper.GetService<WithdrawalsListPage>().FindByName<CollectionView>("WithdrawalsView").ItemTemplate.CreateContent();
        page.Content = new ContentView { Content = card };
        // The page gives the card an ancestor bound to the view model, as in the real list, while
        // the card itself binds to the withdrawal.
        card.BindingContext = item;
        // The first action button is Validate (WithdrawalsListPage.WithdrawalItemTemplate.cs).
        return card.GetVisualTreeDescendants().OfType<Button>().First().IsVisible;
    }
}
