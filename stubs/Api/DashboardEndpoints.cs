// Stand-in server: routes of the dashboard area (see ApiServer.cs): the filters the signed-in user
// may use and the report over the stored transactions (Store.Dashboard.cs).
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Api;

public static class DashboardEndpoints
{
    public static void MapDashboardEndpoints(this WebApplication app)
    {
        app.MapGet("/dashboard/filters", (HttpContext ctx, Store store) => ApiServer.Ok(store.DashboardFilters(ctx.CurrentUser())));

        app.MapPost("/dashboard/transactions/report", (HttpContext ctx, Store store, DashboardRequestModel model) =>
            ApiServer.Ok(store.DashboardReport(ctx.CurrentUser(), model)));
    }
}
