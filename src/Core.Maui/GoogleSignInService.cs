/*
 * Runs a Google sign-in through the MAUI WebAuthenticator and turns the callback URL into an
 * ExternalAccount. If the user cancels, the authenticator fails or the callback cannot be parsed,
 * the error is logged and null is returned instead of an exception.
 */
using Core.Logging;
using Microsoft.Maui.Authentication;
using System.Web;

namespace Core.Maui;

public class GoogleSignInService : IGoogleSignInService
{
    private readonly ICoreLogger _logger;

    public GoogleSignInService(ICoreLoggerFactory loggerFactory)
    {
        _logger = loggerFactory.CreateLogger<GoogleSignInService>();
    }

    public async Task<ExternalAccount?> SignInAsync(string authenticationUrl, string callbackUrl)
    {
        try
        {
            // Asks for an ephemeral browser session for the sign-in page.
            var webAuthenticatorResult = await WebAuthenticator.Default.AuthenticateAsync(
                new WebAuthenticatorOptions
                {
                    Url = new Uri(authenticationUrl),
                    CallbackUrl = new Uri(callbackUrl),
                    PrefersEphemeralWebBrowserSession = true
                });

            var resultUrl = webAuthenticatorResult.CallbackUri.OriginalString;

            try
            {
                // Only the part before '#' is printed, so the fragment that carries the token
                // never reaches the console.
                Console.WriteLine("New message received: " + resultUrl.Split('#')[0]);

                var uri = new Uri(resultUrl);
                // The values are read from the URL fragment, not from the query string. For
                // example, #access_token=t&name=n gives Token t and Name n, and any key that is
                // absent gives null.
                var queryParams = HttpUtility.ParseQueryString(uri.Fragment.TrimStart('#'));
                var accessToken = queryParams["access_token"];
                var name = queryParams["name"];
                var email = queryParams["email"];

                // The email address is also used as the user id.
                return new ExternalAccount
                {
                    Email = email,
                    UserId = email,
                    Name = name,
                    Token = accessToken,
                    RealUserStatus = null
                };
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to parse Google response", ex);
            }
        }
        catch (OperationCanceledException oce)
        {
            _logger.Error("Google sign in operation was canceled", oce);
        }
        catch (Exception e)
        {
            _logger.Error("Google sign in failed", e);
        }

        return null;
    }
}
