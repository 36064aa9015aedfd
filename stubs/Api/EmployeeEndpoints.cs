// Stand-in server: routes of the employee area (see ApiServer.cs), the ones EmployeeService builds.
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Api;

public static class EmployeeEndpoints
{
    public static void MapEmployeeEndpoints(this WebApplication app)
    {
        app.MapGet("/employees/all", (string? limit, string? offset, string? sort_by, string? sort_direction, Store store) =>
            ApiServer.Ok(store.ListEmployees(int.TryParse(limit, out var l) ? l : 0, int.TryParse(offset, out var o) ? o : 0, sort_by, sort_direction)));

        app.MapPost("/employees/create", (CreateEmployeeModel model, HttpContext ctx, Store store) =>
        {
            var (employee, error) = store.CreateEmployee(model, ctx.CurrentUser());
            return employee is null ? ApiServer.Fail(error!) : ApiServer.Ok(employee);
        });

        app.MapGet("/employees/current-employee", (HttpContext ctx, Store store) =>
            store.EmployeeOfUser(ctx.CurrentUser().Dto.Id) is { } e ? ApiServer.Ok(e) : ApiServer.Fail("No employee record for this user", 404));

        app.MapGet("/employees/{id}/details", (string id, Store store) =>
            Guid.TryParse(id, out var g) && store.FindEmployee(g) is { } e ? ApiServer.Ok(e) : NotFound());

        app.MapPut("/employees/{id}/edit", (string id, EditEmployeeModel model, Store store) =>
        {
            if (!Guid.TryParse(id, out var g)) return NotFound();
            var (employee, error) = store.EditEmployee(g, model);
            return employee is null ? ApiServer.Fail(error!) : ApiServer.Ok(employee);
        });

        // The app also sends the state (or "") as a JSON body; only the path is read.
        app.MapPut("/employees/{id}/state/{state}", (string id, string state, Store store) =>
            Enum.TryParse<BusinessEntityState>(state, true, out var s) && Enum.IsDefined(s) ? SetState(store, id, s) : ApiServer.Fail("Unknown state: " + state));
        app.MapPut("/employees/{id}/lock", (string id, Store store) => SetState(store, id, BusinessEntityState.Locked));
        app.MapPut("/employees/{id}/unlock", (string id, Store store) => SetState(store, id, BusinessEntityState.Active));
        app.MapDelete("/employees/{id}/delete", (string id, Store store) => SetState(store, id, BusinessEntityState.Deleted));

        app.MapPut("/employees/{id}/clients/{cltId}/assign-manager", (string id, string cltId, Store store) =>
            Guid.TryParse(id, out var e) && Guid.TryParse(cltId, out var c) && store.FindEmployee(e) is not null
                ? ApiServer.Ok(store.AssignManager(e, c)) : NotFound());
        app.MapDelete("/employees/{id}/clients/{cltId}/remove-manager", (string id, string cltId, Store store) =>
            Guid.TryParse(id, out var e) && Guid.TryParse(cltId, out var c) && store.RemoveManager(e, c) is { } link
                ? ApiServer.Ok(link) : ApiServer.Fail("This employee does not manage this client", 404));

        // The temporary password of the new user comes back in the message.
        app.MapPost("/employees/{id}/generate-user", (string id, Store store) =>
        {
            if (!Guid.TryParse(id, out var g)) return NotFound();
            var (user, password, error) = store.GenerateUser(g);
            return user is null ? ApiServer.Fail(error!) : ApiServer.Ok(user, password);
        });
    }

    static IResult SetState(Store store, string id, BusinessEntityState state) =>
        Guid.TryParse(id, out var g) && store.SetEmployeeState(g, state) is { } e ? ApiServer.Ok(e) : NotFound();

    static IResult NotFound() => ApiServer.Fail("Employee not found", 404);
}
