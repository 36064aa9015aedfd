// Stand-in server: sign-in, metadata (directory lists and roles) and password change.
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Api;

public static class AuthEndpoints
{
    public static void MapAuthEndpoints(this WebApplication app)
    {
        app.MapPost("/auth/login", (AuthModel model, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(model.Login) || string.IsNullOrWhiteSpace(model.Password))
                return ApiServer.Fail("Login and password are required");
            var user = store.FindUser(model.Login);
            if (user is null || user.Password != model.Password)
                return ApiServer.Fail("Invalid login or password", 401);
            var state = store.EmployeeOfUser(user.Dto.Id)?.State;
            if (state is nameof(BusinessEntityState.Locked) or nameof(BusinessEntityState.Deactivated) or nameof(BusinessEntityState.Deleted))
                return ApiServer.Fail($"This account is {state.ToLower()}", 403);
            return ApiServer.Ok(user.Dto, store.IssueToken(user));
        });

        app.MapGet("/directory/metadata", (Store store) =>
        {
            lock (store.Gate) return ApiServer.Ok(new MetaDataDto { DirectoryItems = store.DirectoryItems.ToArray(), Roles = store.Roles.ToArray() });
        });
        app.MapGet("/directory/currencies", (Store store) => ApiServer.Ok(Items<CurrencyDto>(store, nameof(DirectoryItemKinds.Currency))));
        app.MapGet("/directory/countries", (Store store) => ApiServer.Ok(Items<CountryDto>(store, nameof(DirectoryItemKinds.Country))));
        app.MapGet("/directory/roles", (Store store) =>
        {
            lock (store.Gate) return ApiServer.Ok(store.Roles.ToArray());
        });
        app.MapGet("/directory/items", (Store store) =>
        {
            lock (store.Gate) return ApiServer.Ok(store.DirectoryItems.ToArray());
        });
        app.MapGet("/directory/roles/{code}/available", (string code) => ApiServer.Ok(Store.AllowedRoles(code)));
        app.MapPost("/directory/create", (DirectoryItemModel model, Store store) =>
        {
            if (!Enum.GetNames<DirectoryItemKinds>().Contains(model.Kind))
                return ApiServer.Fail("Unknown kind: " + model.Kind);
            if (string.IsNullOrWhiteSpace(model.DisplayName))
                return ApiServer.Fail("The name is required");
            var item = new DirectoryItemDto { Id = Guid.NewGuid(), Kind = model.Kind, Code = model.Code, DisplayName = model.DisplayName.Trim() };
            lock (store.Gate) store.DirectoryItems.Add(item);
            return ApiServer.Ok(item);
        });

        app.MapPost("/security/update-password", (UpdateUserPasswordModel model, HttpContext ctx, Store store) =>
        {
            var user = ctx.CurrentUser();
            if (!Guid.TryParse(model.UserId, out var id) || id != user.Dto.Id)
                return ApiServer.Fail("You can only change your own password", 403);
            lock (store.Gate)
            {
                if (user.Password != model.OldPassword)
                    return ApiServer.Fail("The old password is incorrect");
                if (string.IsNullOrWhiteSpace(model.NewPassword))
                    return ApiServer.Fail("The new password is required");
                user.Password = model.NewPassword;
                user.Dto.RequireChangePassword = false;
            }
            return ApiServer.Ok(true);
        });
    }

    static List<T> Items<T>(Store store, string kind) where T : DirectoryItemDto, new()
    {
        lock (store.Gate)
            return store.DirectoryItems.Where(x => x.Kind == kind)
                .Select(x => new T { Id = x.Id, Kind = x.Kind, Code = x.Code, DisplayName = x.DisplayName }).ToList();
    }
}
