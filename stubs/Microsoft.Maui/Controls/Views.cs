// Stand-in for Microsoft.Maui.Controls (not served here): the controls the library's pages use. A host plays
// the person: it sets an Entry's Text, calls Unfocus(), SendClicked() on a Button and SendTapped() on a tap.
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

/// <summary>
/// An enum with three members here; MAUI's LayoutOptions is a struct with Start, Center, End and
/// Fill.
/// </summary>
public enum LayoutOptions
{
    Fill,
    Center,
    End
}

public enum FontAttributes
{
    None,
    Bold
}

/// <summary>The stand-in's own base of the controls that show text.</summary>
public abstract class TextView : View
{
    public string? Text
    {
        get;
        // Label and Button text is also written back to a writable bound source property here, as
        // Entry's is; in MAUI a Label's Text binding defaults to one-way.
        set => SetAndWriteBack(ref field, value);
    }

    public Color? TextColor { get; set; }

    public double FontSize { get; set; } = 14;

    public bool FontAutoScalingEnabled { get; set; } = true;

    public FontAttributes FontAttributes { get; set; }
}

public sealed class Label : TextView;

public sealed class Entry : TextView
{
    public string? Placeholder { get; set; }

    public bool IsReadOnly { get; set; }

    public bool IsPassword { get; set; }

    public Keyboard Keyboard { get; set; } = Keyboard.Default;
}

public sealed class Button : TextView
{
    public event EventHandler? Clicked;

    public ICommand? Command { get; set; }

    public object? CommandParameter { get; set; }

    public double CornerRadius { get; set; }

    public void SendClicked()
    {
        if (!IsEnabled)
        {
            return;
        }

        Clicked?.Invoke(this, EventArgs.Empty);
        if (Command?.CanExecute(CommandParameter) == true)
        {
            Command.Execute(CommandParameter);
        }
    }
}

public sealed class CheckBox : View
{
    public bool IsChecked
    {
        get;
        set => SetAndWriteBack(ref field, value);
    }

    public Color? Color { get; set; }
}

public sealed class ActivityIndicator : View
{
    public bool IsRunning { get; set; }

    public Color? Color { get; set; }
}

public sealed class TapGestureRecognizer : Element
{
    public event EventHandler<TappedEventArgs>? Tapped;

    public ICommand? Command { get; set; }

    public object? CommandParameter { get; set; }

    public void SendTapped(View sender)
    {
        Tapped?.Invoke(sender, new TappedEventArgs());
        if (Command?.CanExecute(CommandParameter) == true)
        {
            Command.Execute(CommandParameter);
        }
    }
}

public sealed class FocusEventArgs : EventArgs;

public sealed class TappedEventArgs : EventArgs;

public abstract class Brush : Element;

[ContentProperty(nameof(GradientStops))]
public sealed class LinearGradientBrush : Brush
{
    public Point StartPoint { get; set; }

    public Point EndPoint { get; set; }

    public List<GradientStop> GradientStops { get; } = [];
}

public sealed class GradientStop : Element
{
    public Color? Color { get; set; }

    public double Offset { get; set; }
}

public sealed class RoundRectangle : Element
{
    public double CornerRadius { get; set; }
}
