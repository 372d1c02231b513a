/*
 * Holds the app's text size and density choices, both "system" at first; Change replaces only the
 * values it gets and then always raises PreferencesChanged, even when nothing changed.
 */
using Core.Maui.SignIn;

namespace OperatorSignIn;

/// <summary>The app's display preferences, changed from the sign-in page's display dialog.</summary>
public sealed class DemoDisplayPreferences : IOperatorSignInDisplayPreferences
{
    public event EventHandler? PreferencesChanged;

    public string TextSize { get; private set; } = "system";

    public string Density { get; private set; } = "system";

    public void Change(string? textSize = null, string? density = null)
    {
        TextSize = textSize ?? TextSize;
        Density = density ?? Density;
        PreferencesChanged?.Invoke(this, EventArgs.Empty);
    }
}
