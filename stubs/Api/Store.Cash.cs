// Stand-in server: the cash data of the back end (collections, reports and their deposits,
// transfers, withdrawals, organization accounts) and the rules that keep the money consistent.
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Api;

/// <summary>A collection (Kind "Collect"), a paid withdrawal ("Withdrawal") or a report's deposit ("Deposit").</summary>
public class CashTransaction
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Reference { get; set; } = "";
    public string Kind { get; set; } = "Collect";
    public decimal Amount { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    public Guid ClientId { get; set; }
    /// <summary>The client account; for a deposit the organization account it was confirmed into, if any.</summary>
    public Guid AccountId { get; set; }
    public Guid AuthorId { get; set; }
    public Guid? ReceiverId { get; set; }
    public string State { get; set; } = nameof(CashState.Created);
    public string? ReportId { get; set; }
}

public class CashReport
{
    public string Id { get; set; } = "";
    public Guid AuthorId { get; set; }
    public DateTime CreatedOn { get; set; } = DateTime.Now;
    public string State { get; set; } = nameof(CashState.Created);
}

public class StoredTransfer
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Reference { get; set; } = "";
    public Guid AuthorId { get; set; }
    public Guid AccountId { get; set; }
    public decimal Amount { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    public string State { get; set; } = nameof(CashState.Pending);
    public string? Description { get; set; }
    public decimal BalanceBefore { get; set; }
    public decimal BalanceAfter { get; set; }
}

public class StoredWithdrawal
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid ClientId { get; set; }
    public Guid AccountId { get; set; }
    public Guid EmployeeId { get; set; }
    public decimal Amount { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    public string State { get; set; } = nameof(CashState.Created);
    /// <summary>The agent paid internally, who then pays the client.</summary>
    public Guid? PaidToBgoId { get; set; }
    public Guid? PayerId { get; set; }
}

public class OrganizationAccount
{
    public Guid Id { get; set; }
    public string DisplayName { get; set; } = "";
    public decimal Balance { get; set; }
}

public partial class Store
{
    public const string BranchManager = "organization_branch_manager", Manager = "organization_manager", Bgo = "organization_bgo";
    public static readonly string[] SupervisorRoles = [BranchManager, "organization_operator_manager", "organization_bgo_manager", Manager, "organization_executive_manager", "organization_admin"];
    static readonly string[] OpenWithdrawalStates = [nameof(CashState.Created), nameof(CashState.Validated), nameof(CashState.Approved), nameof(CashState.InternalPaid)];

    /// <summary>Collections and paid withdrawals.</summary>
    public List<CashTransaction> Transactions { get; } = new();
    public List<CashTransaction> Deposits { get; } = new();
    public List<CashReport> Reports { get; } = new();
    public List<StoredTransfer> Transfers { get; } = new();
    public List<StoredWithdrawal> Withdrawals { get; } = new();
    /// <summary>The organization's own accounts; the first is the cash safe that transfers fill.</summary>
    public List<OrganizationAccount> OrganizationAccounts { get; } = new();
    int _lastReference = 100000;

    public static bool HasRole(StoredUser user, params string[] codes) => user.Dto.Roles.Any(r => codes.Contains(r.Role.Code));

    public string NextReference() => (++_lastReference).ToString();

    /// <summary>Collects into the client's account: the account is credited, and the amount counts in
    /// the agent's cash on hand and open report.</summary>
    public (CashTransaction? Transaction, string? Error) Collect(StoredUser agent, Guid clientId, Guid accountId, decimal amount, DateTime? at)
    {
        lock (Gate)
        {
            if (amount <= 0)
                return (null, "The amount must be greater than zero");
            var account = FindAccount(accountId);
            if (account is null || account.ClientId != clientId)
                return (null, "Account not found");
            account.Balance += amount;
            var transaction = new CashTransaction
            {
                Reference = NextReference(), Amount = amount, CreatedAt = at ?? DateTime.Now,
                ClientId = clientId, AccountId = accountId, AuthorId = agent.Dto.Id
            };
            Transactions.Add(transaction);
            return (transaction, null);
        }
    }

    /// <summary>The cash an employee holds: collections, plus deposits received in hand and
    /// withdrawals paid to them internally, less deposits paid in, transfers made and withdrawals paid out.</summary>
    public decimal CashOnHand(Guid userId)
    {
        lock (Gate)
        {
            const string done = nameof(CashState.Completed);
            return Transactions.Where(t => t.Kind == "Collect" && t.AuthorId == userId).Sum(t => t.Amount)
                - Deposits.Where(d => d.AuthorId == userId && d.State == done).Sum(d => d.Amount)
                + Deposits.Where(d => d.ReceiverId == userId && d.AccountId == Guid.Empty && d.State == done).Sum(d => d.Amount)
                - Transfers.Where(t => t.AuthorId == userId && t.State == done).Sum(t => t.Amount)
                + Withdrawals.Where(w => w.PaidToBgoId == userId && (w.State == done || w.State == nameof(CashState.InternalPaid))).Sum(w => w.Amount)
                - Withdrawals.Where(w => w.PayerId == userId && w.State == done).Sum(w => w.Amount);
        }
    }

    /// <summary>What the account's open withdrawal requests hold back.</summary>
    public decimal Reserved(Guid accountId)
    {
        lock (Gate)
            return Withdrawals.Where(w => w.AccountId == accountId && OpenWithdrawalStates.Contains(w.State)).Sum(w => w.Amount);
    }

    NamedItemDto? UserItem(Guid? id)
    {
        var user = Users.FirstOrDefault(u => u.Dto.Id == id);
        return user is null ? null : new NamedItemDto { Id = user.Dto.Id, DisplayName = $"{user.Dto.FirstName} {user.Dto.LastName}".Trim() };
    }

    NamedItemDto ClientItem(Guid id)
    {
        var client = FindClient(id);
        return new NamedItemDto { Id = id, DisplayName = client?.DisplayName, Description = client?.ClientNo };
    }

    NamedItemDto AccountItem(Guid id)
    {
        var organization = OrganizationAccounts.FirstOrDefault(a => a.Id == id);
        var name = organization?.DisplayName ?? FindAccount(id)?.DisplayName;
        return new NamedItemDto { Id = id, DisplayName = name, Description = name };
    }

    public DisplayTransactionDto ToDto(CashTransaction t) => new()
    {
        Id = t.Id, Reference = t.Reference, Kind = t.Kind, Amount = t.Amount, CreatedAt = t.CreatedAt, PayAt = t.CreatedAt,
        State = t.State, ReportId = t.ReportId, Author = UserItem(t.AuthorId), Receiver = UserItem(t.ReceiverId),
        Client = t.ClientId == Guid.Empty ? null : ClientItem(t.ClientId),
        Account = t.AccountId == Guid.Empty ? null : AccountItem(t.AccountId)
    };

    /// <summary>A report of the given collections; the preview (no report yet) has no id.</summary>
    public ReportDto ToDto(CashReport? report, Guid authorId, List<CashTransaction> collections) => new()
    {
        ReportId = report?.Id, State = report?.State ?? nameof(CashState.Preview), CreatedOn = report?.CreatedOn ?? DateTime.Now,
        Author = UserItem(authorId), Balance = (int)collections.Sum(t => t.Amount),
        ClientCount = collections.Select(t => t.ClientId).Distinct().Count(),
        Description = $"{collections.Count} collection(s)", Transactions = collections.Select(ToDto).ToList()
    };

    public ReportDto ToDto(CashReport report) => ToDto(report, report.AuthorId, Transactions.Where(t => t.ReportId == report.Id).ToList());

    public CashTransfer ToDto(StoredTransfer t) => new()
    {
        Id = t.Id, Reference = t.Reference, Account = AccountItem(t.AccountId), Amount = t.Amount, CreatedAt = t.CreatedAt,
        Author = UserItem(t.AuthorId), State = t.State, Description = t.Description,
        BalanceBefore = t.BalanceBefore, BalanceAfter = t.BalanceAfter
    };

    public WithdrawalDto ToDto(StoredWithdrawal w) => new()
    {
        Id = w.Id, Client = ClientItem(w.ClientId), Account = AccountItem(w.AccountId), Employee = UserItem(w.EmployeeId),
        Amount = w.Amount, CreatedAt = w.CreatedAt, State = w.State,
        CurrentAccountBalance = FindAccount(w.AccountId)?.Balance ?? 0, CurrentAccountReservedAmount = Reserved(w.AccountId)
    };

    /// <summary>A confirmed deposit closes its report and the report's collections.</summary>
    public void CompleteDeposit(CashTransaction deposit, StoredUser receiver, Guid accountId)
    {
        deposit.State = nameof(CashState.Completed);
        deposit.ReceiverId = receiver.Dto.Id;
        deposit.AccountId = accountId;
        foreach (var report in Reports.Where(r => r.Id == deposit.ReportId))
            report.State = nameof(CashState.Completed);
        foreach (var collection in Transactions.Where(t => t.ReportId == deposit.ReportId))
            collection.State = nameof(CashState.Completed);
    }
}
