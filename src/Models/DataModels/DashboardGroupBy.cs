/*
 * Options for grouping dashboard data, by time span or by attribute.
 */
namespace QUAVERIX.Models.DataModels;

public enum DashboardGroupBy
{
     Day, Week, Month, Year, Trimester, Semester, Branch, State, Author, BusinessType, Client
}
