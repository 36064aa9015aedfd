// Stand-in for the phone platform's device services (MAUI Essentials): on a phone the platform
// supplies Preferences, SecureStorage, FileSystem, Connectivity, pickers and Share. Here they are
// small classes over a data folder, set into Essentials through its internal SetDefault/SetCurrent.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace QUAVERIX.Host;

/// <summary>The device stand-ins of one host, all rooted in its data folder.</summary>
public sealed class HostDevices
{
    public HostDevices(string dataDir, Action<string> log)
    {
        FileSystem = new HostFileSystem(dataDir);
        Preferences = new HostPreferences(Path.Combine(FileSystem.AppDataDirectory, "preferences.json"));
        SecureStorage = new HostSecureStorage(Path.Combine(FileSystem.AppDataDirectory, "securestorage.json"));
        Pickers = new HostPickers(FilesToPick);
        Share = new HostShare(log);
    }

    public HostFileSystem FileSystem { get; }
    public HostPreferences Preferences { get; }
    public HostSecureStorage SecureStorage { get; }
    public HostConnectivity Connectivity { get; } = new();
    public HostPickers Pickers { get; }
    public HostShare Share { get; }

    /// <summary>Files "given to the host": each pick or capture takes the next one; none left means cancelled.</summary>
    public ConcurrentQueue<string> FilesToPick { get; } = new();

    /// <summary>Sets these stand-ins into MAUI Essentials (their setters are internal).</summary>
    public void Install()
    {
        Set(typeof(Microsoft.Maui.Storage.Preferences), "SetDefault", Preferences);
        Set(typeof(Microsoft.Maui.Storage.SecureStorage), "SetDefault", SecureStorage);
        Set(typeof(Microsoft.Maui.Storage.FileSystem), "SetCurrent", FileSystem);
        Set(typeof(Microsoft.Maui.Networking.Connectivity), "SetCurrent", Connectivity);
        Set(typeof(FilePicker), "SetDefault", Pickers);
        Set(typeof(MediaPicker), "SetDefault", Pickers);
        Set(typeof(Microsoft.Maui.ApplicationModel.DataTransfer.Share), "SetDefault", Share);
    }

    private static void Set(Type essentials, string method, object implementation)
    {
        var m = essentials.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            ?? throw new MissingMethodException(essentials.FullName, method);
        m.Invoke(null, [implementation]);
    }
}

/// <summary>A string dictionary per shared name, saved to a JSON file on every change.</summary>
public class JsonFileStore
{
    private readonly string _path;
    private readonly object _gate = new();
    private readonly Dictionary<string, Dictionary<string, string>> _data;

    public JsonFileStore(string path)
    {
        _path = path;
        _data = File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path)) ?? new()
            : new();
    }

    protected string? Read(string? shared, string key)
    {
        lock (_gate)
            return _data.TryGetValue(shared ?? "", out var d) && d.TryGetValue(key, out var v) ? v : null;
    }

    protected void Write(string? shared, string key, string? value)
    {
        lock (_gate)
        {
            if (!_data.TryGetValue(shared ?? "", out var d))
                _data[shared ?? ""] = d = new();
            if (value == null)
                d.Remove(key);
            else
                d[key] = value;
            Save();
        }
    }

    protected void ClearAll(string? shared)
    {
        lock (_gate)
        {
            _data.Remove(shared ?? "");
            Save();
        }
    }

    private void Save() => File.WriteAllText(_path, JsonSerializer.Serialize(_data));
}

public sealed class HostPreferences(string path) : JsonFileStore(path), IPreferences
{
    public bool ContainsKey(string key, string? sharedName = null) => Read(sharedName, key) != null;

    public void Remove(string key, string? sharedName = null) => Write(sharedName, key, null);

    public void Clear(string? sharedName = null) => ClearAll(sharedName);

    public void Set<T>(string key, T value, string? sharedName = null) => Write(sharedName, key, value switch
    {
        null => null,
        DateTime d => d.ToString("o", CultureInfo.InvariantCulture),
        DateTimeOffset d => d.ToString("o", CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString(),
    });

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        var s = Read(sharedName, key);
        if (s == null)
            return defaultValue;
        var type = typeof(T);
        object value = type == typeof(string) ? s
            : type == typeof(DateTime) ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(s, CultureInfo.InvariantCulture)
            : Convert.ChangeType(s, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        return (T)value;
    }
}

/// <summary>
/// Values go into a plain JSON file beside the preferences, while MAUI's SecureStorage keeps them
/// in the platform's keychain or keystore.
/// </summary>
public sealed class HostSecureStorage(string path) : JsonFileStore(path), ISecureStorage
{
    public Task<string?> GetAsync(string key) => Task.FromResult(Read(null, key));

    public Task SetAsync(string key, string value)
    {
        Write(null, key, value);
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        var had = Read(null, key) != null;
        Write(null, key, null);
        return had;
    }

    public void RemoveAll() => ClearAll(null);
}

public sealed class HostFileSystem : IFileSystem
{
    public HostFileSystem(string dataDir)
    {
        AppDataDirectory = Directory.CreateDirectory(Path.Combine(dataDir, "AppData")).FullName;
        CacheDirectory = Directory.CreateDirectory(Path.Combine(dataDir, "Cache")).FullName;
    }

    public string AppDataDirectory { get; }
    public string CacheDirectory { get; }

    /// <summary>
    /// Package files are read from the host's base directory, where MAUI reads them from the app
    /// package's bundled raw assets.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>
/// The network state is only what SetOnline last gave (it starts online), and an online state
/// always reports WiFi; on a phone, MAUI reports the device's real network and profiles.
/// </summary>
public sealed class HostConnectivity : IConnectivity
{
    private volatile bool _online = true;

    public NetworkAccess NetworkAccess => _online ? NetworkAccess.Internet : NetworkAccess.None;

    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        _online ? [ConnectionProfile.WiFi] : [];

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

    /// <summary>Switches the network on or off and raises ConnectivityChanged when it changes.</summary>
    public void SetOnline(bool online)
    {
        if (_online == online)
            return;
        _online = online;
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
    }
}

/// <summary>FilePicker and MediaPicker: each returns the next file(s) given to the host; none left means cancelled.</summary>
public sealed class HostPickers(ConcurrentQueue<string> files) : IFilePicker, IMediaPicker
{
    private FileResult? Next() => files.TryDequeue(out var path) ? HostFileResult.Create(path) : null;

    private List<FileResult> All()
    {
        var list = new List<FileResult>();
        while (files.TryDequeue(out var path))
            list.Add(HostFileResult.Create(path));
        return list;
    }

    /// <summary>
    /// PickOptions and MediaPickerOptions are ignored here: no picker or camera opens and a queued
    /// file is returned whatever its type, whereas the platform shows its UI and limits the choice
    /// to the requested file types.
    /// </summary>
    public Task<FileResult?> PickAsync(PickOptions? options = null) => Task.FromResult(Next());

    public Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null) =>
        Task.FromResult<IEnumerable<FileResult>?>(All() is { Count: > 0 } list ? list : null);

    /// <summary>
    /// Always true here, while MAUI reports whether the device can actually capture.
    /// </summary>
    public bool IsCaptureSupported => true;
    public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Task.FromResult(Next());
    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) => Task.FromResult(All());
    public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Task.FromResult(Next());
    public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => Task.FromResult(Next());
    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) => Task.FromResult(All());
    public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => Task.FromResult(Next());
}

/// <summary>
/// A FileResult that can be read. Essentials' portable build reads files only through the
/// platform's internal override of FileBase.PlatformOpenReadAsync; this subclass supplies that
/// override, built once at run time since the member is internal to Essentials.
/// </summary>
public static class HostFileResult
{
    private static readonly Lazy<Type> ReadableType = new(BuildType);

    public static FileResult Create(string path) =>
        (FileResult)Activator.CreateInstance(ReadableType.Value, path, ContentTypeOf(path))!;

    public static Task<Stream> Open(string path) => Task.FromResult<Stream>(File.OpenRead(path));

    private static string ContentTypeOf(string path) => Path.GetExtension(path).ToLowerInvariant() switch
    {
        ".jpg" or ".jpeg" => "image/jpeg",
        ".png" => "image/png",
        ".gif" => "image/gif",
        ".pdf" => "application/pdf",
        ".txt" => "text/plain",
        _ => "application/octet-stream",
    };

    private static Type BuildType()
    {
        var baseType = typeof(FileResult);
        var target = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic)!;
        var asm = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("QUAVERIX.Host.Files"), AssemblyBuilderAccess.Run);
        asm.SetCustomAttribute(new CustomAttributeBuilder(
            typeof(IgnoresAccessChecksToAttribute).GetConstructor([typeof(string)])!, [baseType.Assembly.GetName().Name!]));
        var type = asm.DefineDynamicModule("Files").DefineType("ReadableFileResult", TypeAttributes.Public | TypeAttributes.Sealed, baseType);

        var ctor = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [typeof(string), typeof(string)]);
        var il = ctor.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Ldarg_2);
        il.Emit(OpCodes.Call, baseType.GetConstructor([typeof(string), typeof(string)])!);
        il.Emit(OpCodes.Ret);

        var open = type.DefineMethod(target.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig,
            typeof(Task<Stream>), Type.EmptyTypes);
        il = open.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath))!.GetMethod!);
        il.Emit(OpCodes.Call, typeof(HostFileResult).GetMethod(nameof(Open))!);
        il.Emit(OpCodes.Ret);
        type.DefineMethodOverride(open, target);
        return type.CreateType();
    }
}

/// <summary>Share: records and prints what the app shares.</summary>
public sealed class HostShare(Action<string> log) : IShare
{
    public ConcurrentQueue<string> Shared { get; } = new();

    private Task Record(string what)
    {
        Shared.Enqueue(what);
        log("[share] " + what);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Nothing opens here: the shared text, link or file paths are only queued and logged, where
    /// MAUI shows the system share sheet.
    /// </summary>
    public Task RequestAsync(ShareTextRequest request) => Record(request.Text ?? request.Uri ?? "");
    public Task RequestAsync(ShareFileRequest request) => Record(request.File?.FullPath ?? "");
    public Task RequestAsync(ShareMultipleFilesRequest request) =>
        Record(string.Join(", ", request.Files?.Select(f => f.FullPath) ?? []));
}
