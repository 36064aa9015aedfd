// Stand-in for the phone platform: the console entry point that launches the app in PhoneHost.
// Usage: QUAVERIX.Host [--data DIR] [--wait]
using QUAVERIX.Host;

string? dataDir = null;
var wait = false;
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--data" && i + 1 < args.Length)
        dataDir = args[++i];
    else if (args[i] == "--wait")
        wait = true;
}

var host = PhoneHost.Start(dataDir);
await Task.Delay(1000); // lets the first page's async loading show its alerts
Console.WriteLine($"[host] data: {host.DataDir}");
Console.WriteLine($"[host] showing: {host.CurrentPage?.GetType().Name ?? "(none)"}");
if (wait || !Console.IsInputRedirected)
{
    Console.WriteLine("[host] press Enter to quit");
    Console.ReadLine();
}
host.Stop();
