/*
 * Document routes for a subject's files: create, edit, delete, list by subject, read one and
 * attach files. Every call except attaching sends its model as JSON; attaching passes ready-made
 * HttpContent with PostFiles, which ProcessRequest sends unchanged by POST.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

public class DocumentService : BaseClientService, IDocumentService
{
    public DocumentService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
    {
    }

    public async Task<ApiResponse<DocumentDto>> CreateAsync(CreateDocumentModel document)
    {
        return await ProcessRequest<DocumentDto>("/documents/create", HttpMethod.Post, document);
    }

    public async Task<ApiResponse<DocumentDto>> UpdateAsync(EditDocumentModel document, Guid documentId)
    {
        return await ProcessRequest<DocumentDto>($"/documents/{documentId}/edit", HttpMethod.Put, document);
    }

    public async Task<ApiResponse<DocumentDto>> DeleteAsync(Guid documentId)
    {
        return await ProcessRequest<DocumentDto>($"/documents/{documentId}/delete", HttpMethod.Delete);
    }

    public async Task<ApiResponse<DocumentDto[]>> GetForEntityAsync(Guid subjectId, SubjectNames subjectType)
    {
        // subjectType becomes the enum member's name in the path, as in the contacts routes.
        return await ProcessRequest<DocumentDto[]>($"/documents/{subjectType}/{subjectId}", HttpMethod.Get);
    }

    public async Task<ApiResponse<DocumentDto>> GetDetailsAsync(Guid documentId)
    {
        return await ProcessRequest<DocumentDto>($"/documents/{documentId}/details", HttpMethod.Get);
    }

    /// <summary>
    /// ProcessRequest disposes the request, and with it this content, so a retry needs freshly
    /// built content.
    /// </summary>
    public async Task<ApiResponse<DocumentDto>> AttachFilesAsync(Guid documentId, HttpContent httpContent)
    {
        return await ProcessRequest<DocumentDto>($"/documents/{documentId}/attach-files", HttpMethod.PostFiles, httpContent);
    }
}
