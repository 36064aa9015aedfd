// Start and session (jobs A1-A6): sign-in, sign-out, language, password change and error
// reporting, driven through the started app's own pages and view models.
using QUAVERIX.Helpers;
using QUAVERIX.Views;
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Tests;

[Collection(AppCollection.Name)]
public class SessionTests(AppFixture app)
{
    /// <summary>
    /// The initializer runs as each test instance is built, so the fixture's UseMainThread call is
    /// made before any test method body starts.
    /// </summary>
    readonly bool _onMainThread = app.UseMainThread();

    /// <summary>
    /// A single shared storage read by every test, so session state carries from one test to the
    /// next unless a helper resets it.
    /// </summary>
    static RuntimeStorage Storage => RuntimeStorage.Instance();

    /// <summary>
    /// Logs out only when a user is current, then clears recorded alerts so a later WaitForAlert
    /// sees only this test's alerts, and returns the login page's view model once that page is
    /// shown.
    /// </summary>
    async Task<LoginViewModel> SignedOutAsync()
    {
        if (Storage.CurrentUser != null)
            await ServiceHelper.GetService<AppShellViewModel>().LogOutAsync();
        app.ClearAlerts();
        return (LoginViewModel)(await app.WaitForPage<LoginPage>()).BindingContext;
    }

    /// <summary>
    /// Always passes through the signed-out state first, so one user's session never carries into
    /// another's sign-in.
    /// </summary>
    async Task SignInAsync(string login, string password)
    {
        await SignedOutAsync();
        await app.SignInAsync(login, password);
    }

    /// <summary>
    /// Flattens the tabs of every shell item and takes the first with the route; First throws when
    /// no tab has that route, so a missing tab fails the test instead of reading as hidden.
    /// </summary>
    static bool TabVisible(string route) =>
        Shell.Current.Items.SelectMany(i => i.Items).First(t => t.Route == route).IsVisible;

    [Fact]
    public async Task Start_without_a_session_shows_sign_in_over_the_customers_tab()
    {
        await SignedOutAsync();
        // Signing out before the restart leaves no saved session to restore, so the fresh start
        // must fall back to sign-in.
        app.Restart();

        await app.WaitForPage<LoginPage>();
        Assert.Null(Storage.CurrentUser);
        // The login page is shown above the Customers tab, which stays the current section
        // underneath.
        Assert.Equal("Customers", Shell.Current.CurrentItem.CurrentItem.Route);
        Assert.True(TabVisible("Customers"));
    }

    [Fact]
    public async Task Sign_in_keeps_and_saves_the_session_loads_metadata_and_shows_the_agent_tabs()
    {
        await SignInAsync("agent@quaverix.test", "Agent@123");

        Assert.Equal("agent", Storage.CurrentUser!.UserName);
        Assert.False(string.IsNullOrEmpty(Storage.JwtToken));
        // The saved preference data must hold the same user id as memory, and the token saved on
        // its own must equal the token in memory.
        Assert.Equal(Storage.CurrentUser.Id, PreferencesServiceHelper.GetPreferenceData()!.CurrentUser!.Id);
        Assert.Equal(Storage.JwtToken, PreferencesServiceHelper.GetToken());
        Assert.Contains(await Storage.GetCountries(), c => c.DisplayName == "Cameroon");
        Assert.NotEmpty(await Storage.GetCurrencies());
        Assert.True(TabVisible("DataSync"));
        // The agent gets DataSync but not Employees; the administrator test checks the reverse.
        Assert.False(TabVisible("Employees"));
    }

    [Fact]
    public async Task Tabs_follow_the_roles_of_an_administrator()
    {
        await SignInAsync("admin", "Admin@123");

        Assert.True(TabVisible("Employees"));
        Assert.False(TabVisible("DataSync"));
    }

    [Theory]
    [InlineData("agent", "wrong", "Invalid login or password")]
    [InlineData("agent", "", "You must fill all the formular")]
    public async Task A_wrong_password_or_an_empty_field_shows_the_error_and_keeps_no_session(string login, string password, string error)
    {
        var vm = await SignedOutAsync();
        (vm.Login, vm.Password) = (login, password);
        vm.LoginCommand.Execute(null);

        // The message is matched exactly: the first row is a rejected password, the second an
        // empty field rejected by the view model.
        Assert.Equal(error, (await app.WaitForAlert()).Message);
        Assert.Null(Storage.CurrentUser);
        // No preference data means a failed sign-in saves nothing.
        Assert.Null(PreferencesServiceHelper.GetPreferenceData());
    }

    [Fact]
    public async Task A_second_start_restores_the_saved_session()
    {
        await SignInAsync("agent", "Agent@123");
        // Kept so that after the restart the same token proves the saved session was reused rather
        // than replaced.
        var token = Storage.JwtToken;

        app.Restart();

        // Reaching the customers list instead of the login page is what shows the session was
        // restored.
        await app.WaitForPage<CustomersListPage>();
        Assert.Equal("agent", Storage.CurrentUser!.UserName);
        Assert.Equal(token, Storage.JwtToken);
    }

    [Fact]
    public async Task Sign_out_clears_the_session_in_memory_and_in_preferences()
    {
        await SignInAsync("agent", "Agent@123");

        ((AppShellViewModel)Shell.Current.BindingContext).LogOutCommand.Execute(null);

        // Waiting for the login page lets the logout finish before storage is checked.
        await app.WaitForPage<LoginPage>();
        Assert.Null(Storage.CurrentUser);
        // The token is reset to an empty string, not null.
        Assert.Equal("", Storage.JwtToken);
        Assert.Null(PreferencesServiceHelper.GetPreferenceData());
    }

    [Fact]
    public async Task The_language_switch_swaps_every_text()
    {
        await SignInAsync("agent", "Agent@123");
        var shellVm = (AppShellViewModel)Shell.Current.BindingContext;
        var customersTab = Shell.Current.Items.SelectMany(i => i.Items).First(t => t.Route == "Customers");

        // The same tab object is checked after each switch, so the title must change in place.
        shellVm.IsFrench = true;
        Assert.Equal("Clients", customersTab.Title);
        Assert.Equal("Connexion", TranslateService.Translate("connection"));
        Assert.Equal("Français", shellVm.LanguageLabel);

        shellVm.IsFrench = false;
        Assert.Equal("Customers", customersTab.Title);
        Assert.Equal("Sign In", TranslateService.Translate("connection"));
    }

    [Fact]
    public async Task A_forced_password_change_checks_the_old_password_and_logs_out_on_success()
    {
        await SignInAsync("newagent", "Temp@123");
        // The sign-in is expected to land on the reset page instead of the customers list.
        var reset = (ResetPasswordViewModel)(await app.WaitForPage<ResetPasswordPage>()).BindingContext;

        (reset.OldPassword, reset.NewPassword) = ("bad", "New@12345");
        reset.ResetCommand.Execute(null);
        Assert.Equal("The old password is incorrect", (await app.WaitForAlert()).Message);

        // Clears the failure alert so that Alerts[0] below is the success message.
        app.ClearAlerts();
        reset.OldPassword = "Temp@123";
        reset.ResetCommand.Execute(null);
        await app.WaitForPage<LoginPage>();
        Assert.Equal("Successful", app.Alerts[0].Message);
        Assert.Null(Storage.CurrentUser);

        // Signing in with the new password shows it was stored; with RequireChangePassword false
        // the app goes to the customers list, not the reset page.
        await SignInAsync("newagent", "New@12345");
        Assert.False(Storage.CurrentUser!.RequireChangePassword);
        await app.WaitForPage<CustomersListPage>();
    }

    [Fact]
    public void Exceptions_reach_OnException_and_an_empty_dsn_leaves_Sentry_off()
    {
        var seen = new List<ExceptionEventArgs>();
        // The lock guards the list because the handler may be called from whatever thread raises
        // an exception.
        EventHandler<ExceptionEventArgs> handler = (_, e) => { lock (seen) seen.Add(e); };
        MauiProgram.OnException += handler;
        try
        {
            // Thrown and caught at once; the first-chance notification is raised when the
            // exception is thrown, even though it is caught.
            try { throw new InvalidOperationException("probe"); } catch (InvalidOperationException) { }
        }
        finally
        {
            // Unsubscribed in finally so the handler stops collecting once the probe is done.
            MauiProgram.OnException -= handler;
        }

        // Contains rather than Single, since other first-chance exceptions can arrive while the
        // handler is attached.
        Assert.Contains(seen, e => e.Exception?.Message == "probe" && e.Source == "AppDomain.CurrentDomain.FirstChanceException");
        Assert.False(Sentry.SentrySdk.IsEnabled);
    }
}
