/*
 * Contact routes for any subject: create, edit, delete, list by owner and read one. Each is a
 * single ProcessRequest call whose failures come back inside ApiResponse.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

public class ContactsService : BaseClientService, IContactsService
{
    public ContactsService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
    {
    }

    public async Task<ApiResponse<ContactDto>> CreateContactAsync(CreateContactModel contact)
    {
        return await ProcessRequest<ContactDto>("/contacts/create", HttpMethod.Post, contact);
    }

    /// <summary>
    /// Unlike create, edit takes the target id separately and places it in the route.
    /// </summary>
    public async Task<ApiResponse<ContactDto>> UpdateContactAsync(EditContactModel contactModel, Guid contactId)
    {
        return await ProcessRequest<ContactDto>($"/contacts/{contactId}/edit", HttpMethod.Put, contactModel);
    }

    public async Task<ApiResponse<ContactDto>> DeleteContactAsync(Guid contactId)
    {
        return await ProcessRequest<ContactDto>($"/contacts/{contactId}/delete", HttpMethod.Delete);
    }

    public async Task<ApiResponse<ContactDto[]>> GetContactsForEntityAsync(Guid subjectId, SubjectNames subjectType)
    {
        // subjectType is interpolated through ToString, so the enum member's name, not its number,
        // becomes the path segment; for example, a member named Client gives
        // /contacts/Client/{id}.
        return await ProcessRequest<ContactDto[]>($"/contacts/{subjectType}/{subjectId}", HttpMethod.Get);
    }

    public async Task<ApiResponse<ContactDto>> GetContactDetailsAsync(Guid contactId)
    {
        return await ProcessRequest<ContactDto>($"/contacts/{contactId}/details", HttpMethod.Get);
    }
}
