/*
 * Periods a dashboard can cover, including CustomPeriod and All.
 */
namespace QUAVERIX.Models.DataModels;
public enum DashboardPeriod
{
     Today,  Yesterday, ThisWeek, ThisMonth, PreviousMonth,
     ThisTrimester,  ThisSemester,  ThisYear,  PreviousYear,
     CustomPeriod, All
}
