// Stand-in for the QUAVERIX back-end server: an ASP.NET Core minimal API on in-memory data seeded
// from seed.json. Every route but sign-in needs the bearer token that sign-in returned.
using System.Text.Json;
using QUAVERIX.Models;

namespace QUAVERIX.Api;

public static class ApiServer
{
    public const string DefaultUrl = "http://127.0.0.1:5195";

    /// <summary>Starts the server on the URL and returns it running.</summary>
    public static WebApplication Start(string url, string? seedFile = null)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var store = Store.Load(seedFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        builder.Services.AddSingleton(store);

        var app = builder.Build();
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "";
            var header = context.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ") ? header["Bearer ".Length..] : "";
            var user = store.UserForToken(token);
            if (user is null && path != "/auth/login")
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsJsonAsync(new ApiResponse<object> { Success = false, ErrorCode = 401, Error = "Unauthorized" });
                return;
            }
            context.Items["user"] = user;
            await next();
        });

        app.MapAuthEndpoints();
        app.MapCustomerEndpoints();
        app.MapCashEndpoints();
        app.MapEmployeeEndpoints();
        app.MapSyncEndpoints();
        app.MapDashboardEndpoints();
        app.Start();
        return app;
    }

    public static void Main(string[] args)
    {
        var url = args.Length > 0 ? args[0] : UrlFromAppSettings() ?? DefaultUrl;
        var app = Start(url);
        Console.WriteLine($"API stand-in listening on {url}");
        app.WaitForShutdown();
    }

    static string? UrlFromAppSettings()
    {
        var file = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "src", "appsettings.json");
        if (!File.Exists(file)) return null;
        using var doc = JsonDocument.Parse(File.ReadAllText(file));
        return doc.RootElement.GetProperty("Settings").GetProperty("Environements").GetProperty("Development").GetProperty("ServiceBaseUrl").GetString();
    }

    /// <summary>The signed-in user of the request.</summary>
    public static StoredUser CurrentUser(this HttpContext context) => (StoredUser)context.Items["user"]!;

    public static IResult Ok<T>(T data, string? message = null) =>
        Results.Json(new ApiResponse<T> { Success = true, ResponseData = data, Message = message });

    public static IResult Fail(string error, int code = 400) =>
        Results.Json(new ApiResponse<object> { Success = false, ErrorCode = code, Error = error }, statusCode: code);
}
