// Stand-in for the phone platform: it does the part a phone's MAUI host does and no more.
// It sets the dispatcher and the device services, builds the app through MauiProgram, creates
// the App's window, gives the window and every page it shows a minimal handler (that is what makes
// MAUI's AlertManager subscribe, so DisplayAlertAsync completes), answers alerts through MAUI's
// keyed alert delegates, and, since headless Shell creates no tab content, creates the current
// ShellContent's page and raises its appearing, as the phone's Shell renderer would.
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace QUAVERIX.Host;

/// <summary>An alert (or action sheet) the app showed, as the user saw it.</summary>
public sealed record HostAlert(string Page, string? Title, string? Message, string? Accept, string? Cancel);

public sealed class PhoneHost
{
    private readonly TextWriter _output;
    private readonly object _gate = new();
    private readonly List<HostAlert> _alerts = new();
    private readonly List<string> _pagesShown = new();
    private readonly MauiContext _context;
    private Shell? _shell;
    private Page? _shellContentPage;
    private bool _showing, _showAgain;
    private int _appearings;
    private readonly ConditionalWeakTable<Page, StrongBox<int>> _lastAppearing = new();

    private PhoneHost(string dataDir, TextWriter output)
    {
        DataDir = Path.GetFullPath(dataDir);
        _output = output;
        Directory.CreateDirectory(DataDir);

        DispatcherProvider.SetCurrent(new HostDispatcherProvider());
        DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new HostFontNamedSizes());
        Devices = new HostDevices(DataDir, Log);
        Devices.Install();
        ResetAppStatics();

        MauiApp = MauiProgram.CreateMauiApp();
        _context = new MauiContext(new HostServices(MauiApp.Services, this));
        App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
        App.PageAppearing += OnPageAppearing;

        Window = (Window)((IApplication)App).CreateWindow(new ActivationState(_context));
        Window.ModalPushing += (_, e) => Attach(e.Modal);
        Window.DescendantAdded += (_, e) => { if (e.Element is Page p) Attach(p); };
        Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) OnWindowPage(); };
        Window.Handler = new HostHandler(_context);
        OnWindowPage();
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        ShowShellContent();
    }

    /// <summary>
    /// Starts the app as a phone would: device stand-ins under <paramref name="dataDir"/>
    /// (default: a folder under the temp dir, kept between runs), then the App and its window.
    /// Prints each page shown and each alert to <paramref name="output"/> (default: the console).
    /// </summary>
    public static PhoneHost Start(string? dataDir = null, TextWriter? output = null) =>
        new(dataDir ?? Path.Combine(Path.GetTempPath(), "quaverix-phone"), output ?? Console.Out);

    /// <summary>Closes this app and starts it again on the same data folder, as a second launch.</summary>
    public PhoneHost Restart()
    {
        Stop();
        return new PhoneHost(DataDir, _output);
    }

    /// <summary>Closes the window and disposes the app's services.</summary>
    public void Stop()
    {
        try { ((IWindow)Window).Destroying(); } catch (Exception e) { Log("[host] window close: " + e.Message); }
        try { MauiApp.Dispose(); } catch (Exception e) { Log("[host] dispose: " + e.Message); }
    }

    public string DataDir { get; }
    public HostDevices Devices { get; }
    public MauiApp MauiApp { get; }
    public Application App { get; }
    public Window Window { get; }
    public IServiceProvider Services => MauiApp.Services;
    public Shell? Shell => Window.Page as Shell;

    /// <summary>The page the user sees: top modal, else the Shell's current page, else the window's page.</summary>
    public Page? CurrentPage => Top(Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page);

    /// <summary>Alerts shown so far (a copy), oldest first.</summary>
    public IReadOnlyList<HostAlert> Alerts { get { lock (_gate) return _alerts.ToArray(); } }

    /// <summary>Type names of the pages shown so far (a copy), oldest first.</summary>
    public IReadOnlyList<string> PagesShown { get { lock (_gate) return _pagesShown.ToArray(); } }

    /// <summary>Answer given to alerts with two buttons: true taps Accept, false taps Cancel.</summary>
    public bool AcceptAlerts { get; set; } = true;

    /// <summary>Button chosen in action sheets; null taps the first button.</summary>
    public string? ActionSheetChoice { get; set; }

    public void ClearAlerts() { lock (_gate) _alerts.Clear(); }

    public void SetOnline(bool online) => Devices.Connectivity.SetOnline(online);

    /// <summary>Gives files to the host: the next pickers and captures return them in order.</summary>
    public void GiveFiles(params string[] paths)
    {
        foreach (var p in paths)
            Devices.FilesToPick.Enqueue(Path.GetFullPath(p));
    }

    private static Page? Top(Page? page) => page switch
    {
        Shell s => s.CurrentPage,
        NavigationPage n => Top(n.CurrentPage),
        FlyoutPage f => Top(f.Detail),
        TabbedPage t => Top(t.CurrentPage),
        _ => page,
    };

    private void Log(string line)
    {
        lock (_gate)
            _output.WriteLine(line);
    }

    // A new process would start with fresh statics; in-process restarts reset the app's singleton.
    private static void ResetAppStatics()
    {
        var storage = typeof(MauiProgram).Assembly.GetType("QUAVERIX.RuntimeStorage");
        storage?.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
    }

    // Only once the window has its handler: a page's handler arriving first would leave the
    // window's AlertManager unsubscribed.
    private void Attach(Page? page)
    {
        if (page != null && page.Handler == null && Window?.Handler != null)
            page.Handler = new HostHandler(_context);
    }

    private void OnPageAppearing(object? sender, Page page)
    {
        Attach(page);
        _lastAppearing.AddOrUpdate(page, new StrongBox<int>(Interlocked.Increment(ref _appearings)));
        lock (_gate)
            _pagesShown.Add(page.GetType().Name);
        Log("[page] " + page.GetType().Name);
    }

    private void OnWindowPage()
    {
        Attach(Window.Page);
        if (_shell == Window.Page)
            return;
        if (_shell != null)
        {
            _shell.Navigated -= OnShellNavigated;
            _shell.PropertyChanged -= OnShellPropertyChanged;
        }
        _shell = Window.Page as Shell;
        _shellContentPage = null;
        if (_shell != null)
        {
            _shell.Navigated += OnShellNavigated;
            _shell.PropertyChanged += OnShellPropertyChanged;
            if (Window.Handler != null && Window.IsActivated)
                ShowShellContent();
        }
    }

    private void OnShellNavigated(object? sender, ShellNavigatedEventArgs e) => ShowShellContent();

    // Shell raises Navigated only once the new tab's page exists, so build it as its state changes.
    private void OnShellPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(Shell.CurrentItem) or nameof(Shell.CurrentState))
            ShowShellContent();
    }

    // What the phone's Shell renderer does: build the current tab's page and show it. Creating
    // it may already make MAUI raise its appearing (and the page may navigate from there), so
    // appearing is raised here only if it did not happen meanwhile; nested calls are re-run after.
    private void ShowShellContent()
    {
        if (_showing)
        {
            _showAgain = true;
            return;
        }
        _showing = true;
        try
        {
            for (var i = 0; i < 5; i++)
            {
                _showAgain = false;
                ShowShellContentOnce();
                if (!_showAgain)
                    break;
            }
        }
        finally
        {
            _showing = false;
        }
    }

    private void ShowShellContentOnce()
    {
        var content = _shell?.CurrentItem?.CurrentItem?.CurrentItem;
        if (content == null)
            return;
        var mark = _appearings;
        var page = ((IShellContentController)content).GetOrCreateContent();
        Attach(page);
        if (page == _shellContentPage)
            return;
        if (_shellContentPage != null)
            ((IPageController)_shellContentPage).SendDisappearing();
        _shellContentPage = page;
        if (!(_lastAppearing.TryGetValue(page, out var seq) && seq.Value > mark))
            ((IPageController)page).SendAppearing();
    }

    private Task<bool> OnAlert(Page page, AlertArguments a)
    {
        lock (_gate)
            _alerts.Add(new HostAlert(page.GetType().Name, a.Title, a.Message, a.Accept, a.Cancel));
        Log($"[alert] {a.Title}: {a.Message}");
        return Task.FromResult(a.Accept != null && AcceptAlerts);
    }

    private Task<string> OnActionSheet(Page page, ActionSheetArguments a)
    {
        var choice = ActionSheetChoice ?? a.Buttons?.FirstOrDefault() ?? a.Cancel;
        lock (_gate)
            _alerts.Add(new HostAlert(page.GetType().Name, a.Title, string.Join(" | ", a.Buttons ?? []), choice, a.Cancel));
        Log($"[actionsheet] {a.Title}: {choice}");
        return Task.FromResult(choice!);
    }

    /// <summary>
    /// The services the handlers' MauiContext sees: the app's, plus MAUI's keyed alert delegates
    /// ("Microsoft.Maui.Controls.DisplayAlert" / "...DisplayActionSheet"), which a platform supplies.
    /// </summary>
    private sealed class HostServices(IServiceProvider inner, PhoneHost host) : IKeyedServiceProvider
    {
        public object? GetService(Type serviceType) => inner.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" when serviceType == typeof(Func<Page, AlertArguments, Task<bool>>)
                => new Func<Page, AlertArguments, Task<bool>>(host.OnAlert),
            "Microsoft.Maui.Controls.DisplayActionSheet" when serviceType == typeof(Func<Page, ActionSheetArguments, Task<string>>)
                => new Func<Page, ActionSheetArguments, Task<string>>(host.OnActionSheet),
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey)
            ?? throw new InvalidOperationException($"No keyed service {serviceType} '{serviceKey}'.");
    }
}
