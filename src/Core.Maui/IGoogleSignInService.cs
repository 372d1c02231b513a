namespace Core.Maui;

public interface IGoogleSignInService
{
    /// <summary>
    /// Performs Google Sign In and return the result.
    /// </summary>
    Task<ExternalAccount> SignInAsync(string authenticationUrl, string callbackUrl);
}
