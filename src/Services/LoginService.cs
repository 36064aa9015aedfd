using BELDAVO.ClientLib.Shared.Services;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

/// <summary>Sign-in: the user comes back in the data and the token in the message.</summary>
public class LoginService : BaseClientService, ICoreApiAuthentificationService
{
    public LoginService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
    {
    }

    public async Task<ApiResponse<UserDto>> Login(AuthModel model)
    {
        var url = $"/auth/login";
        return await ProcessRequest<UserDto>(url, HttpMethod.Post, model);
    }
}
