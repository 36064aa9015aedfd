namespace QUAVERIX.Helpers;

/// <summary>
/// Gives code that is not built by DI (view models created by XAML, static helpers) the app's
/// services once MauiProgram has built the app.
/// </summary>
public static class ServiceHelper
{
    public static IServiceProvider Services { get; private set; }

    public static void Initialize(IServiceProvider services) => Services = services;

    public static T GetService<T>() => Services.GetService<T>();
}
