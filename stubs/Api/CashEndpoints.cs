// Stand-in server: routes of the cash area (see ApiServer.cs): collections, today's transactions,
// cash balance, reports and their deposits, transfers, withdrawals and organization accounts.
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Api;

public static class CashEndpoints
{
    const string Completed = nameof(CashState.Completed);

    public static void MapCashEndpoints(this WebApplication app)
    {
        app.MapPost("/cash/collects", (HttpContext ctx, Store store, CreateCollectTransactionModel model) =>
        {
            var (transaction, error) = store.Collect(ctx.CurrentUser(), model.ClientId, model.ClientAccountId, model.Amount, null);
            lock (store.Gate)
                return transaction is null ? ApiServer.Fail(error!) : ApiServer.Ok(store.ToDto(transaction));
        });

        app.MapGet("/cash/transactions/today", (HttpContext ctx, Store store) =>
        {
            var me = ctx.CurrentUser().Dto.Id;
            lock (store.Gate)
                return ApiServer.Ok(store.Transactions.Where(t => t.Kind == "Collect" && t.AuthorId == me && t.CreatedAt.Date == DateTime.Today)
                    .Select(store.ToDto).ToList());
        });

        app.MapGet("/cash/balance", (HttpContext ctx, Store store) => ApiServer.Ok(store.CashOnHand(ctx.CurrentUser().Dto.Id)));

        app.MapGet("/cash/reports/preview", (HttpContext ctx, Store store) =>
        {
            var me = ctx.CurrentUser().Dto.Id;
            lock (store.Gate)
                return ApiServer.Ok(store.ToDto(null, me, OpenCollections(store, me)));
        });

        app.MapPost("/cash/reports/create", (HttpContext ctx, Store store) =>
        {
            var me = ctx.CurrentUser().Dto.Id;
            lock (store.Gate)
            {
                var collections = OpenCollections(store, me);
                if (collections.Count == 0)
                    return ApiServer.Fail("There is no open collection to report");
                var report = new CashReport { Id = "R" + store.NextReference(), AuthorId = me };
                store.Reports.Add(report);
                foreach (var collection in collections)
                {
                    collection.ReportId = report.Id;
                    collection.State = nameof(CashState.Processing);
                }
                return ApiServer.Ok(store.ToDto(report));
            }
        });

        app.MapGet("/cash/reports/today", (HttpContext ctx, Store store) =>
        {
            var me = ctx.CurrentUser().Dto.Id;
            lock (store.Gate)
                return ApiServer.Ok(store.Reports.Where(r => r.AuthorId == me && r.CreatedOn.Date == DateTime.Today).Select(store.ToDto).ToList());
        });

        app.MapPost("/cash/reports/{id}/pay", (HttpContext ctx, Store store, string id) =>
        {
            var me = ctx.CurrentUser().Dto.Id;
            lock (store.Gate)
            {
                var report = store.Reports.FirstOrDefault(r => r.Id == id && r.AuthorId == me);
                if (report is null)
                    return ApiServer.Fail("Report not found", 404);
                if (report.State != nameof(CashState.Created))
                    return ApiServer.Fail("The report is already paid in");
                report.State = nameof(CashState.Pending);
                var deposit = new CashTransaction
                {
                    Kind = "Deposit", Reference = store.NextReference(), AuthorId = me, ReportId = report.Id,
                    Amount = store.Transactions.Where(t => t.ReportId == report.Id).Sum(t => t.Amount), State = nameof(CashState.Pending)
                };
                store.Deposits.Add(deposit);
                return ApiServer.Ok(store.ToDto(deposit));
            }
        });

        app.MapGet("/cash/deposits", (HttpContext ctx, Store store) =>
        {
            var user = ctx.CurrentUser();
            var all = Store.HasRole(user, Store.SupervisorRoles);
            lock (store.Gate)
                return ApiServer.Ok(store.Deposits.Where(d => all || d.AuthorId == user.Dto.Id).Select(store.ToDto).ToList());
        });

        // A supervisor takes the cash in hand, then hands it to the cash safe by a transfer to complete.
        app.MapPost("/cash/deposits/{id:guid}/confirm", (HttpContext ctx, Store store, Guid id) =>
        {
            var user = ctx.CurrentUser();
            if (!Store.HasRole(user, Store.SupervisorRoles))
                return ApiServer.Fail("Only a supervisor confirms a deposit", 403);
            lock (store.Gate)
            {
                var deposit = store.Deposits.FirstOrDefault(d => d.Id == id);
                if (deposit is null)
                    return ApiServer.Fail("Deposit not found", 404);
                if (deposit.State != nameof(CashState.Pending))
                    return ApiServer.Fail("The deposit is already confirmed");
                store.CompleteDeposit(deposit, user, Guid.Empty);
                store.Transfers.Add(new StoredTransfer
                {
                    Reference = store.NextReference(), AuthorId = user.Dto.Id, AccountId = store.OrganizationAccounts[0].Id,
                    Amount = deposit.Amount, Description = $"Deposit {deposit.Reference}"
                });
                return ApiServer.Ok(store.ToDto(deposit));
            }
        });

        // A pending deposit, by id or reference, confirmed straight into an organization account.
        app.MapPost("/cash/transactions/{key}/confirm", (HttpContext ctx, Store store, string key, CashAccountModel model) =>
        {
            var user = ctx.CurrentUser();
            if (!Store.HasRole(user, Store.SupervisorRoles))
                return ApiServer.Fail("Only a supervisor confirms a transaction", 403);
            lock (store.Gate)
            {
                var deposit = store.Deposits.FirstOrDefault(d => d.Reference == key || d.Id.ToString() == key);
                var account = store.OrganizationAccounts.FirstOrDefault(a => a.Id == model.AccountId);
                if (deposit is null || account is null)
                    return ApiServer.Fail(deposit is null ? "Transaction not found" : "Account not found", 404);
                if (deposit.State != nameof(CashState.Pending))
                    return ApiServer.Fail("The transaction is already confirmed");
                store.CompleteDeposit(deposit, user, account.Id);
                account.Balance += deposit.Amount;
                return ApiServer.Ok(store.ToDto(deposit));
            }
        });

        app.MapGet("/cash/transfers", (HttpContext ctx, Store store) =>
        {
            var user = ctx.CurrentUser();
            var all = Store.HasRole(user, Store.Manager);
            lock (store.Gate)
            {
                var list = store.Transfers.Where(t => all || t.AuthorId == user.Dto.Id).OrderByDescending(t => t.CreatedAt).Select(store.ToDto).ToList();
                return ApiServer.Ok(new PaginnatedResponse<List<CashTransfer>> { Data = list, Meta = new PageMeta { Limit = list.Count, Total = list.Count } });
            }
        });

        app.MapPost("/cash/transfers/{id:guid}/complete", (HttpContext ctx, Store store, Guid id) =>
        {
            var user = ctx.CurrentUser();
            lock (store.Gate)
            {
                var transfer = store.Transfers.FirstOrDefault(t => t.Id == id);
                if (transfer is null || (transfer.AuthorId != user.Dto.Id && !Store.HasRole(user, Store.Manager)))
                    return ApiServer.Fail("Transfer not found", 404);
                if (transfer.State == Completed)
                    return ApiServer.Fail("The transfer is already completed");
                var account = store.OrganizationAccounts.First(a => a.Id == transfer.AccountId);
                transfer.BalanceBefore = account.Balance;
                account.Balance += transfer.Amount;
                transfer.BalanceAfter = account.Balance;
                transfer.State = Completed;
                return ApiServer.Ok(store.ToDto(transfer));
            }
        });

        app.MapPost("/cash/withdrawals", (HttpContext ctx, Store store, CreateWithdrawalModel model) =>
        {
            var user = ctx.CurrentUser();
            lock (store.Gate)
            {
                var account = store.FindAccount(model.ClientAccountId);
                if (account is null || account.ClientId != model.ClientId)
                    return ApiServer.Fail("Account not found", 404);
                if (model.Amount <= 0)
                    return ApiServer.Fail("The amount must be greater than zero");
                var available = account.Balance - store.Reserved(account.Id);
                if (model.Amount > available)
                    return ApiServer.Fail($"The amount exceeds the available balance ({available:N0})");
                var withdrawal = new StoredWithdrawal { ClientId = model.ClientId, AccountId = account.Id, EmployeeId = user.Dto.Id, Amount = model.Amount };
                store.Withdrawals.Add(withdrawal);
                return ApiServer.Ok(store.ToDto(withdrawal));
            }
        });

        app.MapGet("/cash/withdrawals", (HttpContext ctx, Store store) =>
        {
            var user = ctx.CurrentUser();
            var all = Store.HasRole(user, Store.SupervisorRoles);
            lock (store.Gate)
                return ApiServer.Ok(store.Withdrawals.Where(w => all || w.EmployeeId == user.Dto.Id).Select(store.ToDto).ToList());
        });

        // A supervisor pays the agent from an organization account; the agent then pays the client.
        app.MapPost("/cash/withdrawals/{id:guid}/paytobgo", (HttpContext ctx, Store store, Guid id, CashAccountModel model) =>
        {
            var user = ctx.CurrentUser();
            lock (store.Gate)
            {
                var withdrawal = store.Withdrawals.FirstOrDefault(w => w.Id == id);
                var account = store.OrganizationAccounts.FirstOrDefault(a => a.Id == model.AccountId);
                if (withdrawal is null || account is null)
                    return ApiServer.Fail(withdrawal is null ? "Withdrawal not found" : "Account not found", 404);
                if (withdrawal.State != nameof(CashState.Approved) || !Store.HasRole(user, Store.BranchManager))
                    return ApiServer.Fail("This step is not allowed", 403);
                account.Balance -= withdrawal.Amount;
                withdrawal.PaidToBgoId = withdrawal.EmployeeId;
                withdrawal.State = nameof(CashState.InternalPaid);
                return ApiServer.Ok(store.ToDto(withdrawal));
            }
        });

        app.MapPost("/cash/withdrawals/{id:guid}/{action}", (HttpContext ctx, Store store, Guid id, string action) =>
        {
            var user = ctx.CurrentUser();
            lock (store.Gate)
            {
                var withdrawal = store.Withdrawals.FirstOrDefault(w => w.Id == id);
                if (withdrawal is null)
                    return ApiServer.Fail("Withdrawal not found", 404);
                // Each step: the state it starts from, the role it needs, the state it leads to.
                var (from, role, to) = action switch
                {
                    "validate" => (nameof(CashState.Created), Store.BranchManager, nameof(CashState.Validated)),
                    "reject" => (nameof(CashState.Created), Store.BranchManager, nameof(CashState.Canceled)),
                    "approve" => (nameof(CashState.Validated), Store.Manager, nameof(CashState.Approved)),
                    "pay" when withdrawal.State == nameof(CashState.InternalPaid) => (nameof(CashState.InternalPaid), Store.Bgo, Completed),
                    "pay" => (nameof(CashState.Approved), Store.BranchManager, Completed),
                    _ => ("", "", "")
                };
                if (withdrawal.State != from || !Store.HasRole(user, role)
                    || (from == nameof(CashState.InternalPaid) && withdrawal.PaidToBgoId != user.Dto.Id))
                    return ApiServer.Fail("This step is not allowed", 403);
                withdrawal.State = to;
                if (to == Completed)
                {
                    // Paid: the client's account is debited and the payment joins the transactions.
                    store.FindAccount(withdrawal.AccountId)!.Balance -= withdrawal.Amount;
                    withdrawal.PayerId = user.Dto.Id;
                    store.Transactions.Add(new CashTransaction
                    {
                        Kind = "Withdrawal", Reference = store.NextReference(), Amount = withdrawal.Amount, ClientId = withdrawal.ClientId,
                        AccountId = withdrawal.AccountId, AuthorId = user.Dto.Id, State = Completed
                    });
                }
                return ApiServer.Ok(store.ToDto(withdrawal));
            }
        });

        app.MapGet("/cash/accounts", (Store store) =>
        {
            lock (store.Gate)
                return ApiServer.Ok(store.OrganizationAccounts.Select(a => new NamedItemDto { Id = a.Id, DisplayName = a.DisplayName }).ToList());
        });
    }

    /// <summary>The agent's collections not yet in a report.</summary>
    static List<CashTransaction> OpenCollections(Store store, Guid authorId) =>
        store.Transactions.Where(t => t.Kind == "Collect" && t.AuthorId == authorId && t.ReportId == null).ToList();
}
