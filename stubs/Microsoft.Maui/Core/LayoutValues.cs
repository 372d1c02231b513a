// Stand-in for Microsoft.Maui.Core (not served here): the values and the visual tree contract the library uses.
namespace Microsoft.Maui;

public readonly record struct Thickness(double Left, double Top, double Right, double Bottom)
{
    public Thickness(double uniformSize)
        : this(uniformSize, uniformSize, uniformSize, uniformSize)
    {
    }

    public Thickness(double horizontalSize, double verticalSize)
        : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
    {
    }
}

public enum GridUnitType
{
    Absolute,
    Star,
    Auto
}

/// <summary>
/// A negative or NaN value is accepted here, unlike MAUI's GridLength, which throws
/// ArgumentException.
/// </summary>
public readonly record struct GridLength(double Value, GridUnitType GridUnitType)
{
    public GridLength(double value)
        : this(value, GridUnitType.Absolute)
    {
    }

    public static GridLength Auto { get; } = new(1, GridUnitType.Auto);

    public static GridLength Star { get; } = new(1, GridUnitType.Star);
}

public sealed class Keyboard
{
    private Keyboard()
    {
    }

    public static Keyboard Default { get; } = new();

    public static Keyboard Numeric { get; } = new();
}

public interface IVisualTreeElement
{
    IReadOnlyList<IVisualTreeElement> GetVisualChildren();
}
