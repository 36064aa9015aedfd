/*
 * Defines asynchronous directory calls for creating an item and for reading currencies, countries,
 * roles, items and metadata, each wrapped in an ApiResponse.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Services;

public interface IDirectoryService
{
    Task<ApiResponse<DirectoryItemDto>> Create(DirectoryItemModel model);
    Task<ApiResponse<List<CurrencyDto>>> GetCurrencies();
    Task<ApiResponse<List<CountryDto>>> GetCountries();
    /// <summary>
    /// Takes a role code and returns plain strings, unlike the LookupDetailsDto records that the
    /// next method returns.
    /// </summary>
    Task<ApiResponse<string[]>> GetAvailableRolesAsync(string rolecode);
    Task<ApiResponse<LookupDetailsDto[]>> GetAllSystemRolesAsync();
    Task<ApiResponse<DirectoryItemDto[]>> GetAllItemsAsync();
    Task<ApiResponse<MetaDataDto>> GetMetaDataAsync();
}
