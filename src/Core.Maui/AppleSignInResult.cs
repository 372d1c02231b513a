/*
 * Pairs a status code with the external account from an Apple sign-in, if there is one.
 */
namespace Core.Maui;

public class AppleSignInResult
{
    public int StatusCode { get; set; }
    public ExternalAccount? Account { get; set; }
}
