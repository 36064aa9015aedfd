using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

public class SecurityService : BaseClientService
{
    public SecurityService(IHttpClientFactory client, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(client, repository, sqlLiteService)
    {
    }

    public async Task<ApiResponse<bool>> UpdateUserPassword(UpdateUserPasswordModel model)
    {
        var url = $"/security/update-password";
        return await ProcessRequest<bool>(url, HttpMethod.Post, model);
    }
}
