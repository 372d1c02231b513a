/*
 * Exposes text size and density preferences as strings, with a change event.
 */
namespace Core.Maui.SignIn;

public interface IOperatorSignInDisplayPreferences
{
    event EventHandler? PreferencesChanged;

    string TextSize { get; }

    string Density { get; }
}
