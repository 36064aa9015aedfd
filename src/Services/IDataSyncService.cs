/*
 * Defines one asynchronous sync call that takes a DataSyncModel and returns a DataSyncDto.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Services
{
    public interface IDataSyncService
    {
        Task<ApiResponse<DataSyncDto>> SyncDataAsync(DataSyncModel model);

    }
}
