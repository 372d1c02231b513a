/*
 * Derives a density's spacing and sizes from fixed standard values: compact moves each one to the
 * next smaller step of the spacing scale, comfortable to the next larger. A touch posture then
 * lifts the interactive target floor to the platform minimum.
 */
namespace Core.Presentation.Spatial;

public sealed record SpatialDensityMetrics(
    double GroupGap,
    double ComponentGap,
    double InlineGap,
    double ContentInset,
    double IconSize,
    double NavigationRowEnvelope,
    double InteractiveTargetFloor)
{
    // The spacing scale of Resources/Styles/SpatialRhythm.xaml (SpaceReset to Space24x).
    private static readonly double[] SpacingScale = [0, 2, 4, 6, 8, 10, 12, 16, 20, 24, 32, 40, 48, 64, 80, 96];

    // Standard is the rhythm SpatialRhythm.xaml writes as its Density* defaults.
    private static readonly SpatialDensityMetrics Standard = new(4, 6, 10, 16, 22, 44, 44);

    public static SpatialDensityMetrics Resolve(SpatialDensity density, PointerPosture posture, TargetPlatform platform)
    {
        // Compact and comfortable take the next value down or up the spacing scale.
        Func<double, double> step = density switch
        {
            SpatialDensity.Compact => value => SpacingScale.Last(scale => scale < value),
            SpatialDensity.Comfortable => value => SpacingScale.First(scale => scale > value),
            _ => value => value
        };

        // E.g. compact gives GroupGap 2, IconSize 20 and floor 40 from 4, 22 and 44; comfortable
        // gives 6, 24 and 48. Every standard value lies strictly inside the scale, so Last and
        // First always find one.
        var metrics = new SpatialDensityMetrics(
            step(Standard.GroupGap),
            step(Standard.ComponentGap),
            step(Standard.InlineGap),
            step(Standard.ContentInset),
            step(Standard.IconSize),
            step(Standard.NavigationRowEnvelope),
            step(Standard.InteractiveTargetFloor));

        return posture == PointerPosture.Touch
            ? metrics with { InteractiveTargetFloor = Math.Max(metrics.InteractiveTargetFloor, MinimumTouchTarget(platform)) }
            : metrics;
    }

    private static double MinimumTouchTarget(TargetPlatform platform) => platform == TargetPlatform.Android ? 48 : 44;
}
