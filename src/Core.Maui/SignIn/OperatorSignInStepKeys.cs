/*
 * Constant string keys for four operator sign-in steps, written as lowercase hyphenated
 * identifiers.
 */
namespace Core.Maui.SignIn;

public static class OperatorSignInStepKeys
{
    public const string Identifier = "identifier";

    public const string Password = "password";

    public const string OneTimeCode = "one-time-code";

    public const string ProductSpecific = "product-specific";
}
