// Stand-in for the phone platform's UI dispatcher: on a phone the platform gives MAUI its
// main-thread dispatcher. Here work runs inline on the calling thread; delayed work and timers
// run on the thread pool.
using Microsoft.Maui.Dispatching;

namespace QUAVERIX.Host;

public sealed class HostDispatcherProvider : IDispatcherProvider
{
    public static readonly HostDispatcher Dispatcher = new();

    public IDispatcher? GetForCurrentThread() => Dispatcher;
}

public sealed class HostDispatcher : IDispatcher
{
    public bool IsDispatchRequired => false;

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => action(), TaskScheduler.Default);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new HostTimer();
}

public sealed class HostTimer : IDispatcherTimer
{
    private Timer? _timer;

    public TimeSpan Interval { get; set; } = TimeSpan.FromMilliseconds(100);
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer != null;

    public event EventHandler? Tick;

    public void Start()
    {
        Stop();
        var period = IsRepeating ? Interval : Timeout.InfiniteTimeSpan;
        _timer = new Timer(_ => OnTick(), null, Interval, period);
    }

    public void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }

    private void OnTick()
    {
        if (!IsRepeating)
            Stop();
        Tick?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>
/// The phone's main thread: what is posted to it runs there one item at a time, in order, so an
/// await begun on it comes back to it, as on a phone's UI thread.
/// </summary>
public sealed class MainThreadContext : SynchronizationContext
{
    public static readonly MainThreadContext Instance = new();

    private readonly System.Collections.Concurrent.BlockingCollection<(SendOrPostCallback Callback, object? State)> _queue = new();
    private readonly Thread _thread;

    private MainThreadContext()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    private void Run()
    {
        SetSynchronizationContext(this);
        foreach (var (callback, state) in _queue.GetConsumingEnumerable())
        {
            try
            {
                callback(state);
            }
            catch (Exception e)
            {
                // On a phone an exception escaping to the main loop ends the app; here it is printed.
                Console.Error.WriteLine("[main] " + e);
            }
        }
    }

    public override void Post(SendOrPostCallback d, object? state) => _queue.Add((d, state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (Thread.CurrentThread == _thread)
        {
            d(state);
            return;
        }
        var done = new TaskCompletionSource();
        Post(_ =>
        {
            try { d(state); done.SetResult(); }
            catch (Exception e) { done.SetException(e); }
        }, null);
        done.Task.GetAwaiter().GetResult();
    }

    public override SynchronizationContext CreateCopy() => this;
}
