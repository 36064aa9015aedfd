/*
 * Immutable record holding a dashboard query's required period and grouping, plus optional ids and
 * start/end times that default to null.
 */
namespace QUAVERIX.Models.DataModels;
public record DashboardRequestModel(
    DashboardPeriod Period,
    DashboardGroupBy GroupBy,
    Guid? ClientId = null,
    DateTime? Start = null,
    DateTime? End = null,
    Guid? BranchId = null,
    Guid? EmployeeId = null,
    Guid? AccountId = null
);
