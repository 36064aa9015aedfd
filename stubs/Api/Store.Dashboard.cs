// Stand-in server: the dashboard's figures, computed from the stored transactions: collections are
// incomes, paid withdrawals outgoings. A field agent (BGO) sees only his own clients and work.
using System.Globalization;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Api;

public partial class Store
{
    public DashboardFiltersDto DashboardFilters(StoredUser user)
    {
        lock (Gate)
        {
            var own = HasRole(user, Bgo);
            var me = EmployeeOfUser(user.Dto.Id);
            var clients = own ? ClientsOf(user) : Clients.ToList();
            return new DashboardFiltersDto
            {
                Clients = clients.Select(c => FilterItem(c.Id, c.DisplayName)).ToList(),
                Branches = Branches.Where(b => !own || b.Id == me?.BranchId).Select(b => FilterItem(b.Id, b.Name)).ToList(),
                Employees = Employees.Where(e => own ? e == me : e.State != nameof(BusinessEntityState.Deleted))
                    .Select(e => FilterItem(e.Id, e.DisplayName)).ToList(),
                Accounts = Accounts.Select(a => (Account: a, Client: clients.FirstOrDefault(c => c.Id == a.ClientId))).Where(x => x.Client is not null)
                    .Select(x => FilterItem(x.Account.Id, $"{x.Client!.DisplayName} - {x.Account.DisplayName}")).ToList()
            };
        }
    }

    /// <summary>The transactions of the period that pass the filters, grouped, with their totals.</summary>
    public DashboardReport DashboardReport(StoredUser user, DashboardRequestModel m)
    {
        lock (Gate)
        {
            var own = HasRole(user, Bgo);
            var (from, to) = PeriodBounds(m.Period, m.Start, m.End);
            var employeeUser = Employees.FirstOrDefault(e => e.Id == m.EmployeeId)?.UserId;
            var rows = Transactions.Where(t => (!own || t.AuthorId == user.Dto.Id)
                && (from is null || t.CreatedAt >= from) && (to is null || t.CreatedAt < to)
                && (m.ClientId is null || t.ClientId == m.ClientId) && (m.AccountId is null || t.AccountId == m.AccountId)
                && (m.EmployeeId is null || t.AuthorId == employeeUser)
                && (m.BranchId is null || EmployeeOfUser(t.AuthorId)?.BranchId == m.BranchId)).ToList();
            var incomes = Group(rows.Where(t => t.Kind == "Collect"), m.GroupBy);
            var outgoings = Group(rows.Where(t => t.Kind == "Withdrawal"), m.GroupBy);
            return new DashboardReport
            {
                IncomeItems = incomes, OutgoingItems = outgoings,
                TotalIncomesValue = incomes.Sum(i => i.Value), TotalOutcomesValue = outgoings.Sum(i => i.Value)
            };
        }
    }

    static DashboardFilterItem FilterItem(Guid id, string? name) => new() { Id = id, DisplayName = name ?? "" };

    /// <summary>From (included) and to (excluded) of the period in local time; null is open.</summary>
    static (DateTime? From, DateTime? To) PeriodBounds(DashboardPeriod period, DateTime? start, DateTime? end)
    {
        var today = DateTime.Today;
        var week = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        var month = new DateTime(today.Year, today.Month, 1);
        var trimester = new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1);
        var semester = new DateTime(today.Year, today.Month <= 6 ? 1 : 7, 1);
        var year = new DateTime(today.Year, 1, 1);
        return period switch
        {
            DashboardPeriod.Today => (today, today.AddDays(1)),
            DashboardPeriod.Yesterday => (today.AddDays(-1), today),
            DashboardPeriod.ThisWeek => (week, week.AddDays(7)),
            DashboardPeriod.ThisMonth => (month, month.AddMonths(1)),
            DashboardPeriod.PreviousMonth => (month.AddMonths(-1), month),
            DashboardPeriod.ThisTrimester => (trimester, trimester.AddMonths(3)),
            DashboardPeriod.ThisSemester => (semester, semester.AddMonths(6)),
            DashboardPeriod.ThisYear => (year, year.AddYears(1)),
            DashboardPeriod.PreviousYear => (year.AddYears(-1), year),
            DashboardPeriod.CustomPeriod => (start?.Date, end?.Date.AddDays(1)),
            _ => (null, null)
        };
    }

    List<DashboardReportItem> Group(IEnumerable<CashTransaction> rows, DashboardGroupBy by) =>
        rows.GroupBy(t => GroupName(t, by)).OrderBy(g => g.Key, StringComparer.Ordinal)
            .Select(g => new DashboardReportItem { Name = g.Key, Value = g.Sum(t => t.Amount) }).ToList();

    string GroupName(CashTransaction t, DashboardGroupBy by) => by switch
    {
        DashboardGroupBy.Day => t.CreatedAt.ToString("yyyy-MM-dd"),
        DashboardGroupBy.Week => $"{ISOWeek.GetYear(t.CreatedAt)}-W{ISOWeek.GetWeekOfYear(t.CreatedAt):00}",
        DashboardGroupBy.Month => t.CreatedAt.ToString("yyyy-MM"),
        DashboardGroupBy.Year => t.CreatedAt.ToString("yyyy"),
        DashboardGroupBy.Trimester => $"{t.CreatedAt.Year}-T{(t.CreatedAt.Month + 2) / 3}",
        DashboardGroupBy.Semester => $"{t.CreatedAt.Year}-S{(t.CreatedAt.Month + 5) / 6}",
        DashboardGroupBy.Branch => Branches.FirstOrDefault(b => b.Id == EmployeeOfUser(t.AuthorId)?.BranchId)?.Name ?? "-",
        DashboardGroupBy.State => t.State,
        DashboardGroupBy.Author => UserItem(t.AuthorId)?.DisplayName ?? "-",
        DashboardGroupBy.BusinessType => DirectoryItems.FirstOrDefault(d => d.Id == FindClient(t.ClientId)?.BusinessTypeId)?.DisplayName ?? "-",
        _ => FindClient(t.ClientId)?.DisplayName ?? "-"
    };
}
