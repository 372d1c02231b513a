using Microsoft.Maui.Devices;

// The device stand-in and Application.Current are process-wide, as on a device.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Maui.Tests;

/// <summary>Starts the device stand-in as a host would, over one temporary app data folder, with this machine's facts.</summary>
internal static class TestDevice
{
    /// <summary>
    /// One folder for the whole run, so storage survives Start calls like an app restart.
    /// </summary>
    private static readonly string AppData = Directory.CreateTempSubdirectory("core-maui-tests-").FullName;
    /// <summary>
    /// Read once before any test changes it, so Start restores the real platform.
    /// </summary>
    private static readonly DevicePlatform MachinePlatform = StandInDevice.Platform;

    public static void Start()
    {
        StandInDevice.Start(AppData);
        StandInDevice.Idiom = DeviceIdiom.Desktop;
        StandInDevice.Platform = MachinePlatform;
        // Drops a responder a previous test left behind.
        StandInDevice.SignInResponder = null;
    }
}
