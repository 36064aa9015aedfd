/*
 * Defines asynchronous employee operations, each wrapped in an ApiResponse. They cover reading the
 * current employee, creating, modifying and deleting employees, locking, unlocking and changing
 * state, listing through a GetAllModel, and generating a user.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Services;

public interface IEmployeeService
{
    Task<ApiResponse<EmployeeDto>> GetCurrentEmployee();
    Task<ApiResponse<UserDto>> GenerateUser(string emplId);
    /// <summary>
    /// Removal and assignment pair an employee id with a client id, both passed as strings, and
    /// answer with a ClientManagerDto.
    /// </summary>
    Task<ApiResponse<ClientManagerDto>> RemoveManager(string emplId, string cltId);
    Task<ApiResponse<ClientManagerDto>> AssignManager(string emplId, string cltId);
    Task<ApiResponse<EmployeeDto>> DeleteEmployee(string id);
    Task<ApiResponse<EmployeeDto>> UnlockEmployee(string id);
    Task<ApiResponse<EmployeeDto>> LockEmployee(string id);
    Task<ApiResponse<EmployeeDto>> ChangeEmployeeState(string id, string state);
    Task<ApiResponse<EmployeeDto>> GetEmployeeDetails(string id);
    Task<ApiResponse<EmployeeDto>> ModifyEmployee(string id, EditEmployeeModel employee);
    Task<ApiResponse<EmployeeDto>> CreateEmployee(CreateEmployeeModel employee);
    Task<ApiResponse<List<EmployeeDto>>> GetAllEmployees(GetAllModel model);
}
