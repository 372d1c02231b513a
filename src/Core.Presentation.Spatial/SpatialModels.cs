/*
 * Density levels, input postures and platform families used to resolve spacing.
 */
namespace Core.Presentation.Spatial;

public enum SpatialDensity
{
    Compact,
    Standard,
    Comfortable
}

public enum PointerPosture
{
    Pointer,
    Touch
}

public enum TargetPlatform
{
    Android,
    Apple,
    Other
}
