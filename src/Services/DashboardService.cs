/*
 * Both calls go through ProcessRequest. Filters come back from a GET, while the report is
 * requested by POST with the DashboardRequestModel serialized as the JSON body, so its filter
 * choices travel in the body rather than in the query string.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;
using System.Net.Http;

namespace QUAVERIX.Services
{
    /// <summary>
    /// Dashboard routes: the filters of the signed-in user and the transactions report.
    /// </summary>
    public class DashboardService : BaseClientService, IDashboardService
    {
        public DashboardService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
        {
        }

        public async Task<ApiResponse<DashboardFiltersDto>> GetFilterAsync()
        {
            var url = $"/dashboard/filters";
            return await ProcessRequest<DashboardFiltersDto>(url, HttpMethod.Get);
        }

        public async Task<ApiResponse<DashboardReport>> GetTransactionsReportsAsync(DashboardRequestModel model)
        {
            var url = $"/dashboard/transactions/report";
            return await ProcessRequest<DashboardReport>(url, HttpMethod.Post, model);
        }
    }
}
