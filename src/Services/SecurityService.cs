/*
 * Sends a password-change model to the server's update-password route through the base class's
 * ProcessRequest, and reads the reply as a bool inside the ApiResponse.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

public class SecurityService : BaseClientService
{
    public SecurityService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
    {
    }

    public async Task<ApiResponse<bool>> UpdateUserPassword(UpdateUserPasswordModel model)
    {
        var url = $"/security/update-password";
        return await ProcessRequest<bool>(url, HttpMethod.Post, model);
    }
}
