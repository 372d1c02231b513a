using System.Diagnostics.CodeAnalysis;
using Core.Maui.ShellAdapters;
using Core.Maui.Spatial;
using Core.Presentation.Spatial;
using Core.Shell.Contracts;
using Core.Shell.Resolution;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace Core.Maui.Tests;

public sealed class SpatialDensityTests : IDisposable
{
    public SpatialDensityTests() => TestDevice.Start();

    public void Dispose() => TestDevice.Start();

    [Fact]
    public void ApplyForPreference_WritesTheDevicesMetricsUnderAllSevenKeys()
    {
        StandInDevice.Idiom = DeviceIdiom.Phone;
        StandInDevice.Platform = DevicePlatform.Android;
        var resources = new ResourceDictionary();

        // An Android phone is a touch device, so compact's floor becomes 48, not the pointer value
        // of 40.
        var metrics = MauiSpatialResources.ApplyForPreference(resources, "compact");

        Assert.Equal(new SpatialDensityMetrics(2, 4, 8, 12, 20, 40, 48), metrics);
        // The seven keys, in this order, hold the seven metric fields as doubles.
        Assert.Equal(
            [2.0, 4, 8, 12, 20, 40, 48],
            new[]
            {
                MauiSpatialResources.GroupGapKey, MauiSpatialResources.ComponentGapKey, MauiSpatialResources.InlineGapKey,
                MauiSpatialResources.ContentInsetKey, MauiSpatialResources.IconSizeKey,
                MauiSpatialResources.NavigationRowEnvelopeKey, MauiSpatialResources.InteractiveTargetFloorKey
            }.Select(key => (double)resources[key]));
    }

    /// <summary>
    /// Known values win whatever the idiom. "system", null, empty and unknown values fall back by
    /// idiom: desktop gets Compact, anything else gets Standard.
    /// </summary>
    [Theory]
    [InlineData("compact", false, SpatialDensity.Compact)]
    [InlineData("standard", true, SpatialDensity.Standard)]
    [InlineData("comfortable", true, SpatialDensity.Comfortable)]
    [InlineData("system", true, SpatialDensity.Compact)]
    [InlineData("system", false, SpatialDensity.Standard)]
    [InlineData(null, true, SpatialDensity.Compact)]
    [InlineData("", false, SpatialDensity.Standard)]
    [InlineData("roomy", true, SpatialDensity.Compact)]
    public void StoredPreferences_ResolveByValueElseByIdiom(string? stored, bool isDesktopIdiom, SpatialDensity expected)
    {
        Assert.Equal(expected, SpatialDensityPreference.Resolve(stored, isDesktopIdiom));
    }

    [Fact]
    public void Densities_StepAlongTheSpacingScale_AndTouchKeepsThePlatformsMinimumTarget()
    {
        var standard = SpatialDensityMetrics.Resolve(SpatialDensity.Standard, PointerPosture.Pointer, TargetPlatform.Other);
        var compact = SpatialDensityMetrics.Resolve(SpatialDensity.Compact, PointerPosture.Pointer, TargetPlatform.Other);
        var comfortable = SpatialDensityMetrics.Resolve(SpatialDensity.Comfortable, PointerPosture.Pointer, TargetPlatform.Other);

        // Under a pointer, the last field, InteractiveTargetFloor, equals the navigation row
        // envelope: 44, 40 or 48.
        Assert.Equal(new SpatialDensityMetrics(4, 6, 10, 16, 22, 44, 44), standard);
        Assert.Equal(new SpatialDensityMetrics(2, 4, 8, 12, 20, 40, 40), compact);
        Assert.Equal(new SpatialDensityMetrics(6, 8, 12, 20, 24, 48, 48), comfortable);
        // Under touch, the floor is the larger of the envelope and the platform minimum. Compact's
        // 40 rises to 48 on Android and 44 elsewhere, and comfortable keeps 48 on Apple.
        Assert.Equal(48, SpatialDensityMetrics.Resolve(SpatialDensity.Compact, PointerPosture.Touch, TargetPlatform.Android).InteractiveTargetFloor);
        Assert.Equal(44, SpatialDensityMetrics.Resolve(SpatialDensity.Compact, PointerPosture.Touch, TargetPlatform.Apple).InteractiveTargetFloor);
        Assert.Equal(44, SpatialDensityMetrics.Resolve(SpatialDensity.Compact, PointerPosture.Touch, TargetPlatform.Other).InteractiveTargetFloor);
        Assert.Equal(48, SpatialDensityMetrics.Resolve(SpatialDensity.Comfortable, PointerPosture.Touch, TargetPlatform.Apple).InteractiveTargetFloor);
    }

    [Fact]
    public void MauiSpatialMetrics_TakePostureAndPlatformFromTheDevice()
    {
        // The desktop idiom from TestDevice means pointer posture, and "system" resolves to
        // compact, whose floor is 40.
        Assert.Equal((PointerPosture.Pointer, true), (MauiSpatialMetrics.Posture, MauiSpatialMetrics.IsDesktopIdiom));
        Assert.Equal(40, MauiSpatialMetrics.ForPreference("system").InteractiveTargetFloor);

        // A tablet idiom switches the posture to touch. iOS and both Mac platforms map to Apple,
        // and WinUI maps to Other.
        StandInDevice.Idiom = DeviceIdiom.Tablet;
        (DevicePlatform Device, TargetPlatform Target)[] platforms =
        [
            (DevicePlatform.Android, TargetPlatform.Android), (DevicePlatform.iOS, TargetPlatform.Apple),
            (DevicePlatform.MacCatalyst, TargetPlatform.Apple), (DevicePlatform.macOS, TargetPlatform.Apple),
            (DevicePlatform.WinUI, TargetPlatform.Other)
        ];
        foreach (var (device, target) in platforms)
        {
            StandInDevice.Platform = device;
            Assert.Equal((PointerPosture.Touch, target), (MauiSpatialMetrics.Posture, MauiSpatialMetrics.Platform));
        }

        // The loop ended on WinUI, so a tablet's "system" preference gives Standard metrics for
        // touch on Other.
        Assert.Equal(SpatialDensityMetrics.Resolve(SpatialDensity.Standard, PointerPosture.Touch, TargetPlatform.Other), MauiSpatialMetrics.ForPreference("system"));
    }
}

public sealed class MauiShellCatalogAdapterTests
{
    [Fact]
    public void Project_KeepsTheCatalogOrderAndDropsHiddenAndUnresolvedDestinations()
    {
        var catalog = new ShellCatalog(
        [
            new ShellDestination("fleet:home", "Home", "icon.home"),
            new ShellDestination("fleet:hidden", "Hidden", "icon.hidden"),
            new ShellDestination("fleet.trips_active", "Trips", "icon.route"),
            new ShellDestination("fleet:unrouted", "Nowhere", "icon.none"),
            new ShellDestination("fleet_settings", "Settings", "icon.gear")
        ]);

        // Catalog order is kept. "fleet:hidden" fails the visibility check and "fleet:unrouted"
        // has no route, so both are dropped.
        var projected = MauiShellCatalogAdapter.Project(catalog, new Routes(), new Visibility());

        // The last field turns ':', '.' and '_' in the id into '-' after a "shell-" prefix. The
        // deep link is set only where the target gives one.
        Assert.Equal(
        [
            new MauiShellDestination("fleet:home", "Home", "icon.home", "//home", null, "shell-fleet-home"),
            new MauiShellDestination("fleet.trips_active", "Trips", "icon.route", "//trips", "fleet://trips", "shell-fleet-trips-active"),
            new MauiShellDestination("fleet_settings", "Settings", "icon.gear", "//settings", null, "shell-fleet-settings")
        ], projected);
    }

    private sealed class Routes : IShellTargetResolver<MauiShellTarget>
    {
        private readonly Dictionary<string, MauiShellTarget> _routes = new()
        {
            ["fleet:home"] = new("//home"),
            ["fleet:hidden"] = new("//hidden"),
            ["fleet.trips_active"] = new("//trips", "fleet://trips"),
            ["fleet_settings"] = new("//settings")
        };

        /// <summary>
        /// Resolves purely by destination id, and any id not in the table fails.
        /// </summary>
        public bool TryResolve(ShellDestination destination, [MaybeNullWhen(false)] out MauiShellTarget target) =>
            _routes.TryGetValue(destination.Id, out target);
    }

    private sealed class Visibility : IShellVisibilityEvaluator
    {
        public bool IsVisible(ShellDestination destination) => destination.Id != "fleet:hidden";
    }
}
