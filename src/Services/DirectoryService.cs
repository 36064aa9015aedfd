/*
 * Reads reference data from /directory routes (currencies, countries, roles, all items and a
 * combined metadata bundle) and creates new directory items, each through one ProcessRequest call.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

public class DirectoryService : BaseClientService, IDirectoryService
{
    public DirectoryService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
    {
    }

    public async Task<ApiResponse<DirectoryItemDto>> Create(DirectoryItemModel model)
    {
        var url = $"/directory/create";
        return await ProcessRequest<DirectoryItemDto>(url, HttpMethod.Post, model);
    }

    /// <summary>
    /// Entries are read as CurrencyDto, which differs from DirectoryItemDto only by type, so each
    /// has the same id, kind, code and display name fields.
    /// </summary>
    public async Task<ApiResponse<List<CurrencyDto>>> GetCurrencies()
    {
        var url = $"/directory/currencies";
        return await ProcessRequest<List<CurrencyDto>>(url, HttpMethod.Get);
    }

    public async Task<ApiResponse<List<CountryDto>>> GetCountries()
    {
        var url = $"/directory/countries";
        return await ProcessRequest<List<CountryDto>>(url, HttpMethod.Get);
    }

    /// <summary>
    /// The answer is a plain string array, not LookupDetailsDto entries like the full role list.
    /// </summary>
    public async Task<ApiResponse<string[]>> GetAvailableRolesAsync(string rolecode)
    {
        var url = $"/directory/roles/{rolecode}/available";
        return await ProcessRequest<string[]>(url, HttpMethod.Get);
    }

    public async Task<ApiResponse<LookupDetailsDto[]>> GetAllSystemRolesAsync()
    {
        var url = $"/directory/roles";
        return await ProcessRequest<LookupDetailsDto[]>(url, HttpMethod.Get);
    }

    public async Task<ApiResponse<DirectoryItemDto[]>> GetAllItemsAsync()
    {
        var url = $"/directory/items";
        return await ProcessRequest<DirectoryItemDto[]>(url, HttpMethod.Get);
    }

    /// <summary>
    /// Brings directory items and roles together in one MetaDataDto, using the same types that
    /// GetAllItemsAsync and GetAllSystemRolesAsync read on their own.
    /// </summary>
    public async Task<ApiResponse<MetaDataDto>> GetMetaDataAsync()
    {
        var url = $"/directory/metadata";
        return await ProcessRequest<MetaDataDto>(url, HttpMethod.Get);
    }
}
