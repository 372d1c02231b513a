// Stand-in for the device behind Microsoft.Maui.Essentials: off a phone, tablet or desktop host, Essentials'
// net10.0 build has no platform. Start() hands this machine's implementations to Essentials' entry points, as a
// MAUI host does at startup; the example and the tests call it first.
using System.Runtime.InteropServices;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Devices;

public static class StandInDevice
{
    private static readonly Lazy<MainLoop> MainThreadLoop = new(() => new MainLoop());

    /// <summary>The idiom DeviceInfo reports: the desktop, unless a caller sets another.</summary>
    public static DeviceIdiom Idiom { get; set; } = DeviceIdiom.Desktop;

    /// <summary>The platform DeviceInfo reports: this machine's operating system, unless a caller sets another.</summary>
    public static DevicePlatform Platform { get; set; } = DevicePlatform.Create(RuntimeInformation.OSDescription);

    /// <summary>Plays the person in the browser: gives the callback URI for a sign-in, or null to cancel it.</summary>
    public static Func<WebAuthenticatorOptions, Uri?>? SignInResponder { get; set; }

    /// <summary>Starts the device; preferences and secure storage live under the app data folder given, else the user's.</summary>
    public static void Start(string? appDataDirectory = null)
    {
        var appInfo = new StandInAppInfo();
        var folder = appDataDirectory
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appInfo.Name);
        Directory.CreateDirectory(folder);
        Preferences.SetDefault(new FileStore(Path.Combine(folder, "preferences.json")));
        SecureStorage.SetDefault(new FileStore(Path.Combine(folder, "secure-storage.json")));
        FileSystem.SetCurrent(new StandInFileSystem(folder));
        AppInfo.SetCurrent(appInfo);
        DeviceInfo.SetCurrent(new StandInDeviceInfo());
        WebAuthenticator.SetDefault(new StandInWebAuthenticator());
        MainThread.SetCustomImplementation(
            () => MainThreadLoop.Value.IsCurrent,
            action => MainThreadLoop.Value.Post(_ => action(), null));
    }
}
