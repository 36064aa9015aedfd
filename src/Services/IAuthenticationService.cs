/*
 * Defines asynchronous login from an AuthModel, answered with an ApiResponse holding a string.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Services;

public interface IAuthenticationService
{
    Task<ApiResponse<string>> Login(AuthModel model);
}
