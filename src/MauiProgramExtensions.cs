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
    public static MauiAppBuilder RegisterServices(this MauiAppBuilder builder, string baseUrl)
    {
        var services = builder.Services;
        services.AddHttpClient(BaseClientService.ClientName, client =>
        {
            if (baseUrl != null)
                client.BaseAddress = new Uri(baseUrl);
        });
        services.AddSingleton<SqlLiteRepository>();
        services.AddSingleton<LocalSqlLiteCoreService>();
        // area: session
        services.AddSingleton<LoginService>();
        services.AddSingleton<ICoreApiAuthentificationService>(sp => sp.GetRequiredService<LoginService>());
        services.AddSingleton<SecurityService>();
        services.AddSingleton<DirectoryService>();
        services.AddSingleton<IDirectoryService>(sp => sp.GetRequiredService<DirectoryService>());
        // end area: session
        // area: customers
        services.AddSingleton<ClientService>();
        services.AddSingleton<ClientAccountService>();
        services.AddSingleton<ContactsService>();
        services.AddSingleton<IdentityCardService>();
        services.AddSingleton<DocumentService>();
        // end area: customers
        // area: cash
        services.AddSingleton<CashCollectService>();
        // end area: cash
        // area: employees
        services.AddSingleton<EmployeeService>();
        services.AddSingleton<IEmployeeService>(sp => sp.GetRequiredService<EmployeeService>());
        // end area: employees
        // area: sync
        services.AddSingleton<ISqlLiteSyncMetaDataService, SqlLiteSyncMetaDataService>();
        services.AddSingleton<IDataSyncService, DataSyncService>();
        // end area: sync
        // area: dashboard
        services.AddSingleton<IDashboardService, DashboardService>();
        // end area: dashboard
        return builder;
    }

    public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder builder)
    {
        var services = builder.Services;
        // area: session
        services.AddTransient<AppShellViewModel>();
        services.AddTransient<LoginViewModel>();
        // Set before its page is resolved (CustomersListPage), so one instance serves both.
        services.AddSingleton<ResetPasswordViewModel>();
        // end area: session
        // area: customers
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
        // end area: customers
        // area: cash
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
        // end area: cash
        // area: employees
        services.AddTransient<CreateEmployeeViewModel>();
        // end area: employees
        // area: sync
        services.AddTransient<DataSyncViewModel>();
        // end area: sync
        // area: dashboard
        services.AddTransient<DashboardViewModel>();
        // end area: dashboard
        return builder;
    }

    public static MauiAppBuilder RegisterViews(this MauiAppBuilder builder)
    {
        var services = builder.Services;
        // area: session
        services.AddTransient<AppShell>();
        services.AddTransient<LoginPage>();
        services.AddTransient<ResetPasswordPage>();
        // end area: session
        // area: customers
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
        // end area: customers
        // area: cash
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
        // end area: cash
        // area: employees
        services.AddTransient<CreateEmployeePage>();
        services.AddTransient<EmployeeListPage>();
        services.AddTransient<EmployeeDetailsPage>();
        services.AddTransient<GenerateTokenPage>();
        services.AddTransient<ActivationPage>();
        // end area: employees
        // area: sync
        services.AddTransient<DataSyncPage>();
        // end area: sync
        // area: dashboard
        services.AddTransient<DashboardPage>();
        // end area: dashboard
        return builder;
    }

    /// <summary>
    /// Initialises Sentry from the settings; an empty DSN (or no settings) leaves it off.
    /// </summary>
    public static MauiAppBuilder IntegrateSentry(this MauiAppBuilder builder, Configuration configuration)
    {
        var sentry = configuration?.Settings?.Sentry;
        if (string.IsNullOrWhiteSpace(sentry?.Dsn))
            return builder;

        SentrySdk.Init(options =>
        {
            options.Dsn = sentry.Dsn;
            options.Debug = sentry.Debug;
            options.Environment = sentry.Env;
            if (double.TryParse(sentry.Rate, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var rate))
                options.TracesSampleRate = rate;
        });
        MauiProgram.OnException += (_, e) =>
        {
            if (e.Exception != null && e.Source != "AppDomain.CurrentDomain.FirstChanceException")
                SentrySdk.CaptureException(e.Exception);
        };
        return builder;
    }
}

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
