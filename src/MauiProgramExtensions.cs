/*
 * Fills the MAUI builder's service collection with the app's HTTP client, data services, view
 * models and pages, and can start Sentry error reporting. Each step returns the same builder, so
 * MauiProgram can chain the calls. Every service in RegisterServices is a singleton, and the
 * factory registrations make an interface and its concrete class resolve to one shared instance.
 * Most view models and pages are transient, so each resolve builds a fresh one; the few singletons
 * are the ones set before their page is resolved. IntegrateSentry also hooks
 * MauiProgram.OnException so reported exceptions reach Sentry, with ExceptionEventArgs carrying
 * each one and its source.
 */
using BELDAVO.ClientLib.Shared.Services;
using QUAVERIX.Helpers;
using QUAVERIX.Repositories;
using QUAVERIX.Services;
using QUAVERIX.Views;
using QUAVERIX.ViewsModels;
using Sentry;

namespace QUAVERIX;

/// <summary>
/// The builder steps MauiProgram.CreateMauiApp chains: services, view models, pages and Sentry.
/// </summary>
public static class MauiProgramExtensions
{
    /// <summary>
    /// A singleton lives as long as the service provider, so every view model that asks for one of
    /// these services gets the same object and any state it holds.
    /// </summary>
    public static MauiAppBuilder RegisterServices(this MauiAppBuilder builder, string baseUrl)
    {
        var services = builder.Services;
        // Named client: only a request for this name through IHttpClientFactory gets the base
        // address set here.
        services.AddHttpClient(BaseClientService.ClientName, client =>
        {
            // With a null baseUrl no BaseAddress is set, so only absolute request URIs can be
            // sent; an empty or relative string would make the Uri constructor throw here.
            if (baseUrl != null)
                client.BaseAddress = new Uri(baseUrl);
        });
        // One repository object for the app, shared by every service that takes it.
        services.AddSingleton<SqlLiteRepository>();
        services.AddSingleton<LocalSqlLiteCoreService>();
        // Session
        services.AddSingleton<LoginService>();
        // Resolving the interface through the concrete singleton makes code asking for
        // ICoreApiAuthentificationService and code asking for LoginService share one LoginService;
        // a plain interface-to-type mapping would build a second instance.
        services.AddSingleton<ICoreApiAuthentificationService>(sp => sp.GetRequiredService<LoginService>());
        services.AddSingleton<SecurityService>();
        services.AddSingleton<DirectoryService>();
        // Same pattern: IDirectoryService and DirectoryService are one instance.
        services.AddSingleton<IDirectoryService>(sp => sp.GetRequiredService<DirectoryService>());
        // Customers
        services.AddSingleton<ClientService>();
        services.AddSingleton<ClientAccountService>();
        services.AddSingleton<ContactsService>();
        services.AddSingleton<IdentityCardService>();
        services.AddSingleton<DocumentService>();
        // Cash
        services.AddSingleton<CashCollectService>();
        // Employees
        services.AddSingleton<EmployeeService>();
        // Same pattern: IEmployeeService and EmployeeService are one instance.
        services.AddSingleton<IEmployeeService>(sp => sp.GetRequiredService<EmployeeService>());
        // Sync
        services.AddSingleton<ISqlLiteSyncMetaDataService, SqlLiteSyncMetaDataService>();
        // These sync services and the dashboard service are registered only by interface, so they
        // must be asked for as the interface; the concrete class alone is not registered.
        services.AddSingleton<IDataSyncService, DataSyncService>();
        // Dashboard
        services.AddSingleton<IDashboardService, DashboardService>();
        return builder;
    }

    /// <summary>
    /// Transient view models start empty on each resolve, so nothing carries over from an earlier
    /// visit. The singleton ones keep their state after the user leaves a page, even across
    /// sign-ins, until it is set again.
    /// </summary>
    public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder builder)
    {
        var services = builder.Services;
        // Session
        services.AddTransient<AppShellViewModel>();
        // Transient, so each sign-in page starts with empty fields.
        services.AddTransient<LoginViewModel>();
        // Set before its page is resolved (CustomersListPage), so one instance serves both.
        services.AddSingleton<ResetPasswordViewModel>();
        // Customers
        services.AddTransient<CustomerListViewModel>();
        services.AddTransient<CreateCustomerViewModel>();
        // Set (BindDetailsData, SetClient, SetId) before their page is resolved, so one instance serves both.
        services.AddSingleton<ClientDetailViewModel>();
        services.AddSingleton<EditCustomerViewModel>();
        services.AddSingleton<EditContactViewModel>();
        services.AddSingleton<EditDocumentViewModel>();
        services.AddTransient<CreateClientAccountViewModel>();
        services.AddTransient<CreateContactViewModel>();
        services.AddTransient<CreateIdentityCardViewModel>();
        services.AddTransient<CreateDocumentViewModel>();
        // Cash
        services.AddTransient<CalculatorViewModel>();
        services.AddTransient<TransactionsViewModel>();
        services.AddTransient<CashCollectViewModel>();
        services.AddTransient<TransactionDetailViewModel>();
        services.AddTransient<PreviewReportViewModel>();
        services.AddTransient<ReportViewModel>();
        services.AddTransient<MyTodayReportsViewModel>();
        services.AddTransient<TresorerieViewModel>();
        services.AddTransient<TransfertListViewModel>();
        // Set by BindData before its page is resolved (TransfertListViewModel), so one instance serves both.
        services.AddSingleton<TransferDetailViewModel>();
        services.AddTransient<CreateWithdrawalViewModel>();
        services.AddTransient<WithdrawalsListViewModel>();
        services.AddTransient<ConfirmTransactionViewModel>();
        // Employees
        services.AddTransient<CreateEmployeeViewModel>();
        // Sync
        services.AddTransient<DataSyncViewModel>();
        // Dashboard
        services.AddTransient<DashboardViewModel>();
        return builder;
    }

    /// <summary>
    /// A transient page is rebuilt on each resolve, together with its transient view model.
    /// </summary>
    public static MauiAppBuilder RegisterViews(this MauiAppBuilder builder)
    {
        var services = builder.Services;
        // Session
        services.AddTransient<AppShell>();
        services.AddTransient<LoginPage>();
        services.AddTransient<ResetPasswordPage>();
        // Customers
        services.AddTransient<CustomersListPage>();
        services.AddTransient<CreateCustomerPage>();
        // One details page over the one ClientDetailViewModel: a second page would also run its switch's lock/unlock.
        services.AddSingleton<ClientDetailPage>();
        services.AddTransient<EditCustomerPage>();
        services.AddTransient<CreateClientAccountPage>();
        services.AddTransient<CreateContactPage>();
        services.AddTransient<EditContactPage>();
        services.AddTransient<CreateIdentityCardPage>();
        services.AddTransient<CreateDocumentPage>();
        services.AddTransient<EditDocumentPage>();
        // Cash
        services.AddTransient<CalculatorPage>();
        services.AddTransient<TransactionsPage>();
        services.AddTransient<CashCollectPage>();
        services.AddTransient<TransactionDetailPage>();
        services.AddTransient<ReportPage>();
        services.AddTransient<ReportView>();
        services.AddTransient<MyTodayReportsPage>();
        services.AddTransient<TresoreriePage>();
        services.AddTransient<TransfertListPage>();
        services.AddTransient<TransferDetailPage>();
        services.AddTransient<CreateWithdrawalPage>();
        services.AddTransient<WithdrawalsListPage>();
        services.AddTransient<ConfirmTransactionPage>();
        // Employees
        services.AddTransient<CreateEmployeePage>();
        services.AddTransient<EmployeeListPage>();
        services.AddTransient<EmployeeDetailsPage>();
        services.AddTransient<GenerateTokenPage>();
        services.AddTransient<ActivationPage>();
        // Sync
        services.AddTransient<DataSyncPage>();
        // Dashboard
        services.AddTransient<DashboardPage>();
        return builder;
    }

    /// <summary>
    /// Initialises Sentry from the settings; an empty DSN (or no settings) leaves it off.
    /// </summary>
    public static MauiAppBuilder IntegrateSentry(this MauiAppBuilder builder, Configuration configuration)
    {
        // The configuration and its Settings may each be null; the null-conditional chain then
        // leaves sentry null, and the DSN test below returns before Init.
        var sentry = configuration?.Settings?.Sentry;
        if (string.IsNullOrWhiteSpace(sentry?.Dsn))
            return builder;

        SentrySdk.Init(options =>
        {
            // The DSN test above guarantees sentry is not null inside this lambda.
            options.Dsn = sentry.Dsn;
            options.Debug = sentry.Debug;
            options.Environment = sentry.Env;
            // Rate is parsed with the invariant culture, so "0.2" reads as 0.2 even when the
            // current culture is French; a missing or unparsable Rate leaves TracesSampleRate
            // unset.
            if (double.TryParse(sentry.Rate, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var rate))
                options.TracesSampleRate = rate;
        });
        // Subscribed only when Sentry was initialised, so without a DSN no exception is sent.
        // First-chance events are skipped because they fire for exceptions that may still be
        // caught, and events with no Exception have nothing to capture.
        MauiProgram.OnException += (_, e) =>
        {
            if (e.Exception != null && e.Source != "AppDomain.CurrentDomain.FirstChanceException")
                SentrySdk.CaptureException(e.Exception);
        };
        return builder;
    }
}

/// <summary>
/// Event data for MauiProgram.OnException: the text naming where the exception came from, the
/// exception itself (possibly null), and a Handled flag subscribers may set.
/// </summary>
public class ExceptionEventArgs : EventArgs
{
    public ExceptionEventArgs(string source, Exception? exception)
    {
        Source = source;
        Exception = exception;
    }

    public string Source { get; }
    public Exception? Exception { get; }
    public bool Handled { get; set; }
}
