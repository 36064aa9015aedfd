/*
 * The whole offline batch goes in one POST to /sync/data; the DataSyncDto reply holds one result
 * per sent item in the order sent, so each result is tied to its local row by position.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services
{
    /// <summary>Sends the data kept offline to the server in one batch.</summary>
    public class DataSyncService : BaseClientService, IDataSyncService
    {
        public DataSyncService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
        {
        }

        public async Task<ApiResponse<DataSyncDto>> SyncDataAsync(DataSyncModel model)
        {
            var url = $"/sync/data";
            return await ProcessRequest<DataSyncDto>(url, HttpMethod.Post, model);
        }
    }
}
