/*
 * Defines asynchronous dashboard calls for filter data and for a transactions report driven by a
 * DashboardRequestModel.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Services
{
    public interface IDashboardService
    {
        Task<ApiResponse<DashboardFiltersDto>> GetFilterAsync();
        Task<ApiResponse<DashboardReport>> GetTransactionsReportsAsync(DashboardRequestModel model);
    }
}
