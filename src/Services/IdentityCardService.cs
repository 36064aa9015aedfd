/*
 * Wraps the server's identity-card routes. Each method builds a route from a fixed path plus any
 * card or subject id. It then passes the route, the HTTP verb and an optional body to the base
 * class's ProcessRequest and returns the typed ApiResponse it gets back. No state is kept here;
 * the constructor only forwards the client factory, repository and local database service to the
 * base.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

public class IdentityCardService : BaseClientService, IIdentityCardService
{
    public IdentityCardService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
    {
    }

    /// <summary>
    /// Posts the model as the request body and reads the reply as an IdentificationCardDto.
    /// </summary>
    public async Task<ApiResponse<IdentificationCardDto>> CreateCardAsync(CreateIdentificationCardModel model)
    {
        return await ProcessRequest<IdentificationCardDto>("/identity-cards/create", HttpMethod.Post, model);
    }

    /// <summary>
    /// Sends the caller's multipart content unchanged with the PostFiles method, to the
    /// attach-scans route of the card given by cardId.
    /// </summary>
    public async Task<ApiResponse<IdentificationCardDto>> AttachScansAsync(Guid cardId, MultipartFormDataContent httpContent)
    {
        return await ProcessRequest<IdentificationCardDto>($"/identity-cards/{cardId}/attach-scans", HttpMethod.PostFiles, httpContent);
    }

    public async Task<ApiResponse<IdentificationCardDto>> GetIdentificationCardDetailsAsync(Guid cardId)
    {
        return await ProcessRequest<IdentificationCardDto>($"/identity-cards/{cardId}/details", HttpMethod.Get);
    }

    public async Task<ApiResponse<IdentificationCardDto>> ActivateCardAsync(Guid cardId)
    {
        return await ProcessRequest<IdentificationCardDto>($"/identity-cards/{cardId}/activate", HttpMethod.Put);
    }

    public async Task<ApiResponse<IdentificationCardDto>> DesActivateCardAsync(Guid cardId)
    {
        return await ProcessRequest<IdentificationCardDto>($"/identity-cards/{cardId}/deactivate", HttpMethod.Put);
    }

    /// <summary>
    /// Unlike the card routes above, this route takes a subject id, and the reply is read as an
    /// IdentificationCardWithFacesDto.
    /// </summary>
    public async Task<ApiResponse<IdentificationCardWithFacesDto>> GetIdCardForSubjectAsync(Guid subjectId)
    {
        return await ProcessRequest<IdentificationCardWithFacesDto>($"/identity-cards/{subjectId}/subject", HttpMethod.Get);
    }

    public async Task<ApiResponse<IdentificationCardDto>> DeleteCardAsync(Guid cardId)
    {
        return await ProcessRequest<IdentificationCardDto>($"/identity-cards/{cardId}/delete", HttpMethod.Delete);
    }

    /// <summary>
    /// Sends no paging or filter values, so the result is whatever the search route returns when
    /// called without parameters, read as a paginated list.
    /// </summary>
    public async Task<ApiResponse<PaginnatedResponse<List<IdentificationCardDto>>>> SearchCardsAsync()
    {
        return await ProcessRequest<PaginnatedResponse<List<IdentificationCardDto>>>("/identity-cards/search", HttpMethod.Get);
    }

    /// <summary>
    /// Posts the relation model to the relations route of the card given by cardId.
    /// </summary>
    public async Task<ApiResponse<IdentificationCardRelationDto>> CreateCardRelationAsync(Guid cardId, SetIdentificationCardModel model)
    {
        return await ProcessRequest<IdentificationCardRelationDto>($"/identity-cards/{cardId}/relations", HttpMethod.Post, model);
    }
}
