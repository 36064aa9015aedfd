/*
 * Defines asynchronous document create, update, delete, lookup and file-attach calls, each
 * returning DocumentDto data in an ApiResponse.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Services;

public interface IDocumentService
{
    Task<ApiResponse<DocumentDto>> CreateAsync(CreateDocumentModel document);
    Task<ApiResponse<DocumentDto>> UpdateAsync(EditDocumentModel document, Guid documentId);
    Task<ApiResponse<DocumentDto>> DeleteAsync(Guid documentId);
    Task<ApiResponse<DocumentDto[]>> GetForEntityAsync(Guid subjectId, SubjectNames subjectType);
    Task<ApiResponse<DocumentDto>> GetDetailsAsync(Guid documentId);
    /// <summary>
    /// Files arrive as an HttpContent body built by the caller and are tied to an existing document
    /// by its Guid.
    /// </summary>
    Task<ApiResponse<DocumentDto>> AttachFilesAsync(Guid documentId, HttpContent httpContent);
}
