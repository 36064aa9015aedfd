/*
 * Defines asynchronous login from an AuthModel, answered with an ApiResponse carrying a UserDto.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace BELDAVO.ClientLib.Shared.Services;

public interface ICoreApiAuthentificationService
{
    Task<ApiResponse<UserDto>> Login(AuthModel model);
}
