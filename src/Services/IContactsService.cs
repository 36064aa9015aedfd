/*
 * Defines asynchronous contact create, update, delete and lookup calls that return ContactDto data
 * in an ApiResponse.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Services;

public interface IContactsService
{
    Task<ApiResponse<ContactDto>> CreateContactAsync(CreateContactModel contact);
    Task<ApiResponse<ContactDto>> UpdateContactAsync(EditContactModel contactModel, Guid contactId);
    Task<ApiResponse<ContactDto>> DeleteContactAsync(Guid contactId);
    /// <summary>
    /// Lists a subject's contacts, which are selected by the subject's Guid together with a
    /// SubjectNames value.
    /// </summary>
    Task<ApiResponse<ContactDto[]>> GetContactsForEntityAsync(Guid subjectId, SubjectNames subjectType);
    Task<ApiResponse<ContactDto>> GetContactDetailsAsync(Guid contactId);
}
