// Shared test fixture: the API stand-in in-process on the app's Development URL, and the app
// started through the phone stand-in (stubs/Host) on a fresh data folder. Tests in the "app"
// collection share it and run one at a time.
extern alias api;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using QUAVERIX.Helpers;
using QUAVERIX.Views;
using QUAVERIX.ViewsModels;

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

    /// <summary>
    /// Runs the calling test on the phone's main thread from its first await on, so that the
    /// app's work and the test's taps and reads take turns there as on a phone.
    /// </summary>
    public bool UseMainThread()
    {
        SynchronizationContext.SetSynchronizationContext(MainThreadContext.Instance);
        return true;
    }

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
        // A read that meets a list the app is refilling counts as "not yet".
        bool Holds()
        {
            try { return condition(); }
            catch (Exception e) when (e is InvalidOperationException or NullReferenceException or ArgumentException) { return false; }
        }
        while (!Holds())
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

    public api::QUAVERIX.Api.Store Store => Api.Services.GetRequiredService<api::QUAVERIX.Api.Store>();

    /// <summary>A new customer of the user, with one empty XAF account, stored on the server.</summary>
    public (api::QUAVERIX.Models.Dtos.ClientDto Client, api::QUAVERIX.Models.Dtos.ClientAccountDto Account) NewCustomerWithAccount(string user = "agent")
    {
        var client = Store.CreateClient(Store.FindUser(user)!, new api::QUAVERIX.Models.DataModels.CreateClientModel
        {
            FirstName = "Test" + Guid.NewGuid().ToString("N")[..6], LastName = "Tester", Phone = "699000111",
            CountryId = Guid.Parse("30000000-0000-0000-0000-000000000001")
        });
        var account = new api::QUAVERIX.Models.Dtos.ClientAccountDto
        {
            Id = Guid.NewGuid(), ClientId = client.Id, DisplayName = "Savings",
            CurrencyId = Guid.Parse("40000000-0000-0000-0000-000000000001"), CurrencyCode = "XAF"
        };
        lock (Store.Gate) Store.Accounts.Add(account);
        return (client, account);
    }

    /// <summary>
    /// Signs in through the sign-in page, as a user would, unless that user already is signed in,
    /// and waits for the shell rebuilt for the user.
    /// </summary>
    public async Task SignInAsync(string login, string password)
    {
        if (RuntimeStorage.Instance().CurrentUser?.UserName == login)
            return;
        if (RuntimeStorage.Instance().CurrentUser != null)
            await ServiceHelper.GetService<AppShellViewModel>().LogOutAsync();
        var vm = (LoginViewModel)(await WaitForPage<LoginPage>()).BindingContext;
        var shell = Host.Shell;
        (vm.Login, vm.Password) = (login, password);
        vm.LoginCommand.Execute(null);
        await WaitUntil(() => Host.Shell is { } s && s != shell && s.CurrentPage is { Handler: not null }
            && CurrentPage is CustomersListPage or ResetPasswordPage, "sign-in as " + login);
        await Task.Delay(50);
    }

    /// <summary>Closes every modal and pushed page and forgets the alerts seen so far.</summary>
    public async Task CloseAllAsync()
    {
        var nav = Shell.Current!.Navigation;
        while (nav.ModalStack.Count > 0)
            await nav.PopModalAsync();
        await nav.PopToRootAsync();
        ClearAlerts();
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
