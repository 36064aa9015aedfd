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
