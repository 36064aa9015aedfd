/*
 * Each operation maps to a /clients route through ProcessRequest, and only creation checks
 * connectivity. Offline, CreateClientAsync passes the model to the local SQLite service's
 * SaveCustomerAsync and returns that result, so callers get the same ApiResponse<ClientDto> shape
 * either way.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

/// <summary>The signed-in agent's customers: list, create, details, edit, lock, unlock, delete.</summary>
public class ClientService : BaseClientService
{
    public ClientService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
    {
    }

    public async Task<ApiResponse<List<CustomerDto>>> GetAllClientsAsync()
    {
        return await ProcessRequest<List<CustomerDto>>("/clients/all", HttpMethod.Get);
    }

    public async Task<ApiResponse<ClientDto>> CreateClientAsync(CreateClientModel client)
    {
        // IsConnected is read once at call time; if the link drops after this check, the POST
        // fails and comes back as a failed response instead of falling back to local storage.
        if (!Helpers.NetworkHelper.IsConnected)
            return await _sqlLiteService.SaveCustomerAsync(client);
        return await ProcessRequest<ClientDto>("/clients/create", HttpMethod.Post, client);
    }

    public async Task<ApiResponse<ClientDto>> GetClientDetailsAsync(Guid id)
    {
        return await ProcessRequest<ClientDto>($"/clients/{id}/details", HttpMethod.Get);
    }

    public async Task<ApiResponse<ClientDto>> EditClientAsync(EditClientModel client, Guid id)
    {
        // The id goes in the path and EditClientModel in the PUT body.
        return await ProcessRequest<ClientDto>($"/clients/{id}/edit", HttpMethod.Put, client);
    }

    public async Task<ApiResponse<ClientDto>> LockClientStateAsync(Guid id)
    {
        return await ProcessRequest<ClientDto>($"/clients/{id}/lock", HttpMethod.Put);
    }

    public async Task<ApiResponse<ClientDto>> UnLockClientStateAsync(Guid id)
    {
        return await ProcessRequest<ClientDto>($"/clients/{id}/unlock", HttpMethod.Put);
    }

    public async Task<ApiResponse<ClientDto>> DeleteClientAsync(Guid id)
    {
        // Delete sends the DELETE verb with no body and still reads a ClientDto from the answer.
        return await ProcessRequest<ClientDto>($"/clients/{id}/delete", HttpMethod.Delete);
    }
}
