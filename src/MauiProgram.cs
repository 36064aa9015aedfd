using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Threading.Tasks;
using QUAVERIX.Helpers;
using QUAVERIX.Utilities;
using QUAVERIX.ViewsModels;
using QUAVERIX.Views;
using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Handlers;
using Syncfusion.Maui.Core.Hosting;
using Syncfusion.Maui.Toolkit.Hosting;

namespace QUAVERIX;

public class Configuration
    {
        public Settings Settings { get; set; }
    }

    public class Settings
    {
        public Environements Environements { get; set; }
        public SentrySetting Sentry { get; set; }
        public LocalDatabaseSetting LocalDatabase { get; set; }
        public JwtSetting Jwt { get; set; }
    }

    public class Environements
    {
        public string Current { get; set; }
        public Env Development { get; set; }
        public Env Production { get; set; }
        public Env Staging { get; set; }
    }

    public class Env
    {
        public string ServiceBaseUrl { get; set; }
        public string DisplayName { get; set; }
    }

    public class SentrySetting
    {
        public bool Debug { get; set; }
        public string Dsn { get; set; }
        public string Env { get; set; }
        public string Rate { get; set; }
    }

    public class LocalDatabaseSetting
    {
        public string FileName { get; set; }
    }

    public class JwtSetting
    {
        public string SigningKey { get; set; }
    }
public static class MauiProgram
{

    public static Configuration Configuration;

    public static MauiApp CreateMauiApp()
	{
		// Must run before the builder chain: it sets the static Configuration passed to
		// IntegrateSentry and yields the base URL. If the settings resource is missing,
		// Configuration stays null and the URL is null.
		var env = ReadCurrentEnv();

		AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
		AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
		TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
#if WINDOWS
		// This subscription is Windows-specific, so it is made only on the WinUI target.
		Microsoft.UI.Xaml.Application.Current.UnhandledException += Current_UnhandledException;
#endif

		MauiAppBuilder builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureSyncfusionToolkit()
			.ConfigureSyncfusionCore()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", alias: "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", alias: "OpenSansSemibold");
				fonts.AddFont("MaterialIcons-Regular.ttf", alias: "Material");
				fonts.AddFont("MaterialIconsOutlined-Regular.otf", alias: "MaterialOutlined");
			})
			.RegisterServices(env.ServiceBaseUrl)
			.RegisterViewModels()
			.RegisterViews()
			.IntegrateSentry(Configuration)
			.UseMauiCommunityToolkit();

		// Registered after RegisterServices so services can take the selected Env as a constructor
		// dependency.
		builder.Services.AddSingleton(env);

		EntryHandler.Mapper.AppendToMapping("NoUnderline", (h, v) =>
		{
		});

		var app = builder.Build();

		// Must follow Build: RuntimeStorage resolves services through ServiceHelper, so no such
		// lookup may happen before this line.
		ServiceHelper.Initialize(app.Services);

		return app;
	}

	/// <summary>
	/// The resource name is "&lt;assembly name&gt;.appsettings.json", so the file must be embedded
	/// at the project root. An unknown or absent Current falls back to Development. A missing
	/// resource returns an empty Env and leaves both configuration stores unset.
	/// </summary>
	public static Env ReadCurrentEnv()
    {
        var assembly = Assembly.GetExecutingAssembly();

        var stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.appsettings.json");
        try
        {
            if (stream!=null)
			{
				Configuration configuration;
				stream.Position = 0;

                configuration = JsonSerializer.Deserialize<Configuration>(stream);

                Env currentEnv = configuration.Settings.Environements.Development;

                // Exact, case-sensitive match, so "production" selects Development.
                switch (configuration.Settings.Environements.Current)
                {
                    case "Development":
                        currentEnv = configuration.Settings.Environements.Development;
                        break;
                    case "Production":
                        currentEnv = configuration.Settings.Environements.Production;
                        break;
                    case "Staging":
                        currentEnv = configuration.Settings.Environements.Staging;
                        break;
                    default:
                        currentEnv = configuration.Settings.Environements.Development;
                        break;
                }
				// The first RuntimeStorage.Instance() call happens here, and its constructor loads
				// persisted preferences.
				Configuration = configuration;
				RuntimeStorage.Instance().CurrentConfiguration = configuration;
				RuntimeStorage.Instance().CurrentEnv = currentEnv;
				return currentEnv;
            }
            else
            {
                System.Console.WriteLine("stream null");
                return new Env();
            }
        }
        finally
        {
            // Disposes the stream even when deserialization throws.
            if (stream != null)
            {
                stream.Dispose();
            }
        }
    }

	/// <summary>
	/// Raised from four sources. FirstChanceException fires for every thrown exception, including
	/// ones caught later. Handled is honoured only for unobserved tasks and XAML errors.
	/// </summary>
	public static event EventHandler<ExceptionEventArgs>? OnException;

	private static void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
		ExceptionEventArgs eventArgs = new ExceptionEventArgs("TaskScheduler.UnobservedTaskException", e.Exception);
		OnException?.Invoke(sender, eventArgs);
		if (eventArgs.Handled)
			e.SetObserved();
    }

    private static void CurrentDomain_FirstChanceException(object? sender, FirstChanceExceptionEventArgs e)
    {
		OnException?.Invoke(sender, new ExceptionEventArgs("AppDomain.CurrentDomain.FirstChanceException", e.Exception));
    }

    private static void CurrentDomain_UnhandledException(object? sender, UnhandledExceptionEventArgs e)
    {
		// ExceptionObject need not be an Exception, and then listeners receive null.
		var exception = e.ExceptionObject as Exception;
		OnException?.Invoke(sender, new ExceptionEventArgs("AppDomain.CurrentDomain.UnhandledException", exception));
    }

#if WINDOWS
	private static void Current_UnhandledException(object? sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
    {
		ExceptionEventArgs eventArgs = new ExceptionEventArgs("Microsoft.UI.Xaml.Application.Current.UnhandledException", e.Exception);
		OnException?.Invoke(sender, eventArgs);
		// Marking the XAML error handled keeps the app from terminating.
		if (eventArgs.Handled)
			e.Handled = true;
    }
#endif
}
