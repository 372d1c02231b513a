/*
 * Contract for a logged-in flag with a setter method and a LoggedIn event.
 */
namespace Core.Maui.Services;

public interface IAuthStateService
{
    void SetLoggedIn(bool value);

    bool IsLoggedIn { get; }

    event Action LoggedIn;
}
