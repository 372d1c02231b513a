/*
 * Carries the text, colors and layout switches for an operator sign-in surface, with fallbacks for
 * the identifier keyboard and the page automation ID.
 */
using Microsoft.Maui.Graphics;

namespace Core.Maui.SignIn;

public sealed record OperatorSignInSurfaceOptions(string AutomationPrefix, string BrandMark, string BrandOrganization, string BrandProduct, string VisualEyebrow, string VisualTitle, string VisualBody, Color BrandPrimary, Color BrandPrimaryDark, Color VisualGradientStart, Color VisualGradientMiddle, Color VisualGradientEnd, Keyboard? IdentifierKeyboard = null, bool ShowVisualPanel = true, string? VersionText = null, string? PageAutomationId = null)
{
    public Keyboard EffectiveIdentifierKeyboard => this.IdentifierKeyboard ?? Keyboard.Default;
    /// <summary>
    /// With no explicit ID, the prefix "signin" gives "signin.page".
    /// </summary>
    public string EffectivePageAutomationId => this.PageAutomationId ?? this.AutomationPrefix + ".page";
}
