/*
 * Defines asynchronous identification card operations, from creation, scan attachment and lookup
 * to activation, deletion, search and linking, each wrapped in an ApiResponse.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Services;

public interface IIdentityCardService
{
    Task<ApiResponse<IdentificationCardDto>> CreateCardAsync(CreateIdentificationCardModel model);
    /// <summary>
    /// Scans are sent as multipart form content built by the caller, for the card with this Guid.
    /// </summary>
    Task<ApiResponse<IdentificationCardDto>> AttachScansAsync(Guid cardId, MultipartFormDataContent httpContent);
    Task<ApiResponse<IdentificationCardDto>> GetIdentificationCardDetailsAsync(Guid cardId);
    Task<ApiResponse<IdentificationCardDto>> ActivateCardAsync(Guid cardId);
    Task<ApiResponse<IdentificationCardDto>> DesActivateCardAsync(Guid cardId);
    Task<ApiResponse<IdentificationCardWithFacesDto>> GetIdCardForSubjectAsync(Guid subjectId);
    Task<ApiResponse<IdentificationCardDto>> DeleteCardAsync(Guid cardId);
    /// <summary>
    /// Search takes no criteria and returns a PaginnatedResponse around a list of cards.
    /// </summary>
    Task<ApiResponse<PaginnatedResponse<List<IdentificationCardDto>>>> SearchCardsAsync();
    Task<ApiResponse<IdentificationCardRelationDto>> CreateCardRelationAsync(Guid cardId, SetIdentificationCardModel model);
}
