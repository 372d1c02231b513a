// Stand-in for the device behind Microsoft.Maui.Essentials: this machine's app bundle folder, app and device
// facts, the browser of a web sign-in, and the main thread.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Devices;

/// <summary>The app's bundled files are the files of the folder the app runs from.</summary>
internal sealed class StandInFileSystem(string appDataDirectory) : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(appDataDirectory, "cache")).FullName;

    public string AppDataDirectory => appDataDirectory;

    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>The running app: the entry assembly's name and version.</summary>
internal sealed class StandInAppInfo : IAppInfo
{
    private readonly AssemblyName _app = (Assembly.GetEntryAssembly() ?? typeof(StandInAppInfo).Assembly).GetName();

    public string PackageName => _app.Name!;

    public string Name => _app.Name!;

    public Version Version => _app.Version ?? new Version(1, 0, 0, 0);

    public string VersionString => Version.ToString(3);

    public string BuildString => Version.Revision.ToString(CultureInfo.InvariantCulture);

    public AppTheme RequestedTheme => AppTheme.Light;

    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;

    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public void ShowSettingsUI()
    {
        // This machine has no settings screen for the app.
    }
}

/// <summary>This machine's model and operating system, with the idiom and platform of StandInDevice.</summary>
internal sealed class StandInDeviceInfo : IDeviceInfo
{
    public string Model => ReadMachineFact("product_name");

    public string Manufacturer => ReadMachineFact("sys_vendor");

    public string Name => Environment.MachineName;

    public string VersionString => Version.ToString();

    public Version Version => Environment.OSVersion.Version;

    public DevicePlatform Platform => StandInDevice.Platform;

    public DeviceIdiom Idiom => StandInDevice.Idiom;

    public DeviceType DeviceType => DeviceType.Physical;

    private static string ReadMachineFact(string name)
    {
        var path = Path.Combine("/sys/class/dmi/id", name);
        return File.Exists(path) ? File.ReadAllText(path).Trim() : "Unknown";
    }
}

/// <summary>The browser and sign-in provider: StandInDevice.SignInResponder answers; no answer cancels.</summary>
internal sealed class StandInWebAuthenticator : IWebAuthenticator
{
    public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions) =>
        AuthenticateAsync(webAuthenticatorOptions, CancellationToken.None);

    public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions, CancellationToken cancellationToken) =>
        StandInDevice.SignInResponder?.Invoke(webAuthenticatorOptions) is { } callbackUri
            ? Task.FromResult(new WebAuthenticatorResult(callbackUri))
            : Task.FromCanceled<WebAuthenticatorResult>(new CancellationToken(true));
}

/// <summary>The main thread: one thread that runs what is posted to it in order, and resumes awaits on itself.</summary>
internal sealed class MainLoop : SynchronizationContext
{
    private readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> _queue = new();
    private readonly Thread _thread;

    public MainLoop()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "Main thread" };
        _thread.Start();
    }

    public bool IsCurrent => Thread.CurrentThread == _thread;

    public override void Post(SendOrPostCallback d, object? state) => _queue.Add((d, state));

    private void Run()
    {
        SetSynchronizationContext(this);
        foreach (var (callback, state) in _queue.GetConsumingEnumerable())
        {
            callback(state);
        }
    }
}
