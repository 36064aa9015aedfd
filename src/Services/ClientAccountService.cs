/*
 * Thin wrappers over the API for a client's accounts: create, list, read one, lock and unlock.
 * Each builds a route and hands it to ProcessRequest, so HTTP error statuses and network failures
 * come back as an unsuccessful ApiResponse rather than an exception. None of these methods checks
 * connectivity or falls back to local storage.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

public class ClientAccountService : BaseClientService, IClientAccountService
{
    public ClientAccountService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
    {
    }

    public async Task<ApiResponse<ClientAccountDto>> CreateClientAccount(CreateClientAccountModel model)
    {
        return await ProcessRequest<ClientAccountDto>("/accounts/create", HttpMethod.Post, model);
    }

    public async Task<ApiResponse<ClientAccountsDto>> GetClientAccounts(Guid clientId)
    {
        return await ProcessRequest<ClientAccountsDto>($"/clients/{clientId}/accounts", HttpMethod.Get);
    }

    public async Task<ApiResponse<ClientAccountDto>> GetClientAccountDetail(Guid clientId, Guid accountId)
    {
        return await ProcessRequest<ClientAccountDto>($"/clients/{clientId}/accounts/{accountId}/details", HttpMethod.Get);
    }

    /// <summary>
    /// Lock and unlock send PUT with no body, and the changed account is read from the response.
    /// </summary>
    public async Task<ApiResponse<ClientAccountDto>> LockAccountState(string cltId, string accountId)
    {
        return await ProcessRequest<ClientAccountDto>($"/clients/{cltId}/accounts/{accountId}/lock", HttpMethod.Put);
    }

    public async Task<ApiResponse<ClientAccountDto>> UnLockAccountState(string cltId, string accountId)
    {
        return await ProcessRequest<ClientAccountDto>($"/clients/{cltId}/accounts/{accountId}/unlock", HttpMethod.Put);
    }
}
