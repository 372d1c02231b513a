/*
 * Maps the device's idiom and platform onto the presentation layer's pointer posture and platform
 * types, then resolves density metrics from a density value or from a stored preference string.
 * Each property reads DeviceInfo again on every access.
 */
using Core.Presentation.Spatial;
using Microsoft.Maui.Devices;

namespace Core.Maui.Spatial;

public static class MauiSpatialMetrics
{
    public static PointerPosture Posture =>
        DeviceInfo.Idiom == DeviceIdiom.Desktop
            ? PointerPosture.Pointer
            : PointerPosture.Touch;

    /// <summary>
    /// Android maps to Android, and iOS, MacCatalyst and macOS map to Apple. Any other platform,
    /// such as Windows, maps to Other.
    /// </summary>
    public static TargetPlatform Platform =>
        DeviceInfo.Platform == DevicePlatform.Android
            ? TargetPlatform.Android
            : DeviceInfo.Platform == DevicePlatform.iOS
                || DeviceInfo.Platform == DevicePlatform.MacCatalyst
                || DeviceInfo.Platform == DevicePlatform.macOS
                    ? TargetPlatform.Apple
                    : TargetPlatform.Other;

    public static bool IsDesktopIdiom =>
        DeviceInfo.Idiom == DeviceIdiom.Desktop;

    public static SpatialDensityMetrics For(SpatialDensity density)
    {
        return SpatialDensityMetrics.Resolve(density, Posture, Platform);
    }

    public static SpatialDensityMetrics ForPreference(string? storedPreference)
    {
        // The stored string is resolved to a density using the desktop flag, and For then adds the
        // posture and the platform.
        var density = SpatialDensityPreference.Resolve(storedPreference, IsDesktopIdiom);

        return For(density);
    }
}
