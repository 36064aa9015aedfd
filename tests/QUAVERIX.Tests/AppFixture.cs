// Shared test fixture: the API stand-in in-process on the app's Development URL, and the app
// started through the phone stand-in (stubs/Host) on a fresh data folder. Tests in the "app"
// collection share it and run one at a time.
extern alias api;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUAVERIX.Tests;

[CollectionDefinition(Name)]
public sealed class AppCollection : ICollectionFixture<AppFixture>
{
    public const string Name = "app";
}

public sealed class AppFixture : IDisposable
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

    public AppFixture()
    {
        Url = ReadServiceBaseUrl();
        Api = api::QUAVERIX.Api.ApiServer.Start(Url);
        DataDir = Path.Combine(Path.GetTempPath(), "quaverix-tests-" + Guid.NewGuid().ToString("N"));
        Host = PhoneHost.Start(DataDir);
    }

    public string Url { get; }
    public WebApplication Api { get; }
    public string DataDir { get; }

    /// <summary>The running app; replaced by <see cref="Restart"/>, so read it anew each time.</summary>
    public PhoneHost Host { get; private set; }

    /// <summary>The page the user sees now (top modal, else the Shell's current page).</summary>
    public Page? CurrentPage => Host.CurrentPage;

    public IReadOnlyList<HostAlert> Alerts => Host.Alerts;

    public void ClearAlerts() => Host.ClearAlerts();

    /// <summary>Closes the app and launches it again on the same data folder.</summary>
    public PhoneHost Restart() => Host = Host.Restart();

    /// <summary>Polls until <paramref name="condition"/> holds (commands are async void).</summary>
    public async Task WaitUntil(Func<bool> condition, string? what = null, TimeSpan? timeout = null)
    {
        var end = DateTime.UtcNow + (timeout ?? Timeout);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("Timed out waiting for " + (what ?? "a condition"));
            await Task.Delay(25);
        }
    }

    /// <summary>Waits until the page the user sees is a <typeparamref name="T"/> and returns it.</summary>
    public async Task<T> WaitForPage<T>(TimeSpan? timeout = null) where T : Page
    {
        T? page = null;
        await WaitUntil(() => (page = CurrentPage as T) != null, $"{typeof(T).Name} to be shown (showing {CurrentPage?.GetType().Name})", timeout);
        return page!;
    }

    /// <summary>A <typeparamref name="T"/> the app shows or keeps in its stacks (modal, pushed, tabs), or null.</summary>
    public T? FindPage<T>() where T : Page
    {
        var shell = Host.Shell;
        IEnumerable<Page?> pages = [CurrentPage, .. Host.Window.Navigation.ModalStack.Reverse(),
            .. shell?.Navigation.NavigationStack.Reverse() ?? [], Host.Window.Page];
        if (shell != null)
            pages = pages.Concat(shell.Items.SelectMany(i => i.Items).SelectMany(s => s.Items)
                .Select(c => ((IShellContentController)c).Page));
        return pages.OfType<T>().FirstOrDefault();
    }

    /// <summary>Waits until an alert beyond the first <paramref name="seen"/> appears and returns the newest.</summary>
    public async Task<HostAlert> WaitForAlert(int seen = 0, TimeSpan? timeout = null)
    {
        await WaitUntil(() => Alerts.Count > seen, "an alert", timeout);
        return Alerts[^1];
    }

    public void Dispose()
    {
        Host.Stop();
        Api.StopAsync().GetAwaiter().GetResult();
        try { Directory.Delete(DataDir, recursive: true); } catch (Exception) { }
    }

    // The app's own embedded appsettings.json: the Development ServiceBaseUrl.
    private static string ReadServiceBaseUrl()
    {
        using var stream = typeof(MauiProgram).Assembly.GetManifestResourceStream("QUAVERIX.appsettings.json")
            ?? throw new InvalidOperationException("QUAVERIX.appsettings.json is not embedded in the app");
        using var doc = JsonDocument.Parse(stream);
        return doc.RootElement.GetProperty("Settings").GetProperty("Environements")
            .GetProperty("Development").GetProperty("ServiceBaseUrl").GetString()!;
    }
}
