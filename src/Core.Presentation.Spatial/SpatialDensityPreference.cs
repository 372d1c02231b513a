namespace Core.Presentation.Spatial;

public static class SpatialDensityPreference
{
    public static SpatialDensity Resolve(string? storedPreference, bool isDesktopIdiom)
    {
        return storedPreference switch
        {
            "compact" => SpatialDensity.Compact,
            "standard" => SpatialDensity.Standard,
            "comfortable" => SpatialDensity.Comfortable,
            // "system", empty or unknown: a desktop's pointer gets compact, a touch idiom gets standard.
            _ => isDesktopIdiom ? SpatialDensity.Compact : SpatialDensity.Standard
        };
    }
}
