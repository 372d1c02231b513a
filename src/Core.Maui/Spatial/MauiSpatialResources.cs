/*
 * Writes density metrics into a MAUI ResourceDictionary under fixed keys, so any lookup of those
 * keys reads the current spacing, icon and target sizes. ApplyForPreference resolves the metrics
 * from a stored preference and applies them in one call.
 */
using Core.Presentation.Spatial;
using Microsoft.Maui.Controls;

namespace Core.Maui.Spatial;

public static class MauiSpatialResources
{
    /// <summary>
    /// These key names form the contract with resource lookups, so renaming one leaves lookups of
    /// the old name unresolved.
    /// </summary>
    public const string GroupGapKey = "DensityGroupGap";
    public const string ComponentGapKey = "DensityComponentGap";
    public const string InlineGapKey = "DensityInlineGap";
    public const string ContentInsetKey = "DensityContentInset";
    public const string IconSizeKey = "DensityIconSize";
    public const string NavigationRowEnvelopeKey = "DensityNavigationRowEnvelope";
    public const string InteractiveTargetFloorKey = "DensityInteractiveTargetFloor";

    public static void Apply(ResourceDictionary resources, SpatialDensityMetrics metrics)
    {
        // Both arguments are checked before anything is written, so a null never leaves the
        // dictionary partly updated.
        ArgumentNullException.ThrowIfNull(resources);
        ArgumentNullException.ThrowIfNull(metrics);

        // Indexer assignment adds a missing key or replaces an existing one, so calling Apply
        // again swaps in the new metrics.
        resources[GroupGapKey] = metrics.GroupGap;
        resources[ComponentGapKey] = metrics.ComponentGap;
        resources[InlineGapKey] = metrics.InlineGap;
        resources[ContentInsetKey] = metrics.ContentInset;
        resources[IconSizeKey] = metrics.IconSize;
        resources[NavigationRowEnvelopeKey] = metrics.NavigationRowEnvelope;
        resources[InteractiveTargetFloorKey] = metrics.InteractiveTargetFloor;
    }

    public static SpatialDensityMetrics ApplyForPreference(
        ResourceDictionary resources,
        string? storedPreference)
    {
        var metrics = MauiSpatialMetrics.ForPreference(storedPreference);

        Apply(resources, metrics);

        // The applied metrics are returned so the caller can use the same values without reading
        // them back.
        return metrics;
    }
}
