/*
 * Wraps the employee endpoints of a remote API as async calls that each return the server's answer
 * as an ApiResponse of a DTO. Every method builds a relative URL from its arguments and hands it,
 * with an HTTP verb and sometimes a request body, to the inherited ProcessRequest. The class keeps
 * no state of its own, so the methods can be called in any order.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;
using QUAVERIX.Utilities;
using SQLite;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUAVERIX.Services
{
    public class EmployeeService : BaseClientService, IEmployeeService
    {
        /// <summary>
        /// Holds no fields; it only forwards the client factory, repository and SQLite service to
        /// the base class that ProcessRequest relies on.
        /// </summary>
        public EmployeeService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService): base(clientFactory, repository, sqlLiteService)
        {
        }

        public async Task<ApiResponse<List<EmployeeDto>>> GetAllEmployees(GetAllModel model)
        {
            // Paging and sorting values go into the query string as they stand; for example Limit
            // 20, Offset 40 gives "limit=20&offset=40" before the sort parameters.
            var url = $"/employees/all?limit={model.Limit}&offset={model.Offset}&sort_by={model.SortBy}&sort_direction={model.SortDirection}";
            return await ProcessRequest<List<EmployeeDto>>(url, HttpMethod.Get);
        }

        public async Task<ApiResponse<EmployeeDto>> CreateEmployee(CreateEmployeeModel employee)
        {
            var url = $"/employees/create";
            // The create model is passed to ProcessRequest as the POST body.
            return await ProcessRequest<EmployeeDto>(url, HttpMethod.Post, employee);
        }

        public async Task<ApiResponse<EmployeeDto>> ModifyEmployee(string id, EditEmployeeModel employee)
        {
            // The id is placed into the path as given, so id "42" becomes "/employees/42/edit".
            var url = $"/employees/{id}/edit";

            return await ProcessRequest<EmployeeDto>(url, HttpMethod.Put, employee);
        }

        public async Task<ApiResponse<EmployeeDto>> GetEmployeeDetails(string id)
        {
            var url = $"/employees/{id}/details";

            return await ProcessRequest<EmployeeDto>(url, HttpMethod.Get);
        }

        public async Task<ApiResponse<EmployeeDto>> ChangeEmployeeState(string id, string state)
        {
            var url = $"/employees/{id}/state/{state}";

            // The state string appears twice: once as a path segment and once as the request body.
            return await ProcessRequest<EmployeeDto>(url, HttpMethod.Put, state);
        }

        public async Task<ApiResponse<EmployeeDto>> LockEmployee(string id)
        {
            var url = $"/employees/{id}/lock";

            return await ProcessRequest<EmployeeDto>(url, HttpMethod.Put);
        }

        public async Task<ApiResponse<EmployeeDto>> UnlockEmployee(string id)
        {
            var url = $"/employees/{id}/unlock";

            return await ProcessRequest<EmployeeDto>(url, HttpMethod.Put, "");
        }

        public async Task<ApiResponse<EmployeeDto>> DeleteEmployee(string id)
        {
            var url = $"/employees/{id}/delete";

            return await ProcessRequest<EmployeeDto>(url, HttpMethod.Delete);
        }

        /// <summary>
        /// Unlike the other calls, the manager calls return a ClientManagerDto and need both an
        /// employee id and a client id in the path.
        /// </summary>
        public async Task<ApiResponse<ClientManagerDto>> AssignManager(string emplId, string cltId)
        {
            var url = $"/employees/{emplId}/clients/{cltId}/assign-manager";

            return await ProcessRequest<ClientManagerDto>(url, HttpMethod.Put);
        }

        public async Task<ApiResponse<ClientManagerDto>> RemoveManager(string emplId, string cltId)
        {
            var url = $"/employees/{emplId}/clients/{cltId}/remove-manager";

            return await ProcessRequest<ClientManagerDto>(url, HttpMethod.Delete);
        }

        public async Task<ApiResponse<UserDto>> GenerateUser(string emplId)
        {
            var url = $"/employees/{emplId}/generate-user";

            // The request is a POST with no body argument, and the response is read as a UserDto
            // rather than an EmployeeDto.
            return await ProcessRequest<UserDto>(url, HttpMethod.Post);
        }

        public async Task<ApiResponse<EmployeeDto>> GetCurrentEmployee()
        {
            // The path carries no id.
            var url = $"/employees/current-employee";

            return await ProcessRequest<EmployeeDto>(url, HttpMethod.Get);
        }


    }
}
