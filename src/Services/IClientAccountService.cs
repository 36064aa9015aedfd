/*
 * Defines asynchronous client account operations, each result wrapped in an ApiResponse that
 * carries account DTOs.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Services
{
    public interface IClientAccountService
    {
        Task<ApiResponse<ClientAccountDto>> CreateClientAccount(CreateClientAccountModel model);
        Task<ApiResponse<ClientAccountsDto>> GetClientAccounts(Guid clientId);
        Task<ApiResponse<ClientAccountDto>> GetClientAccountDetail(Guid clientId, Guid accountId);
        /// <summary>
        /// Lock and unlock take client and account ids as strings, while the lookups above take
        /// Guids.
        /// </summary>
        Task<ApiResponse<ClientAccountDto>> LockAccountState(string cltId, string accountId);
        Task<ApiResponse<ClientAccountDto>> UnLockAccountState(string cltId, string accountId);
    }
}
