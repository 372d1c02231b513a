/*
 * Holds one logged-in flag and raises LoggedIn only when it changes from false to true; setting
 * the same value again, or logging out, raises nothing.
 */
using System;

namespace Core.Maui.Services;

public sealed class AuthStateService : IAuthStateService
{
    public static IAuthStateService? Instance { get; set; }

    public bool IsLoggedIn { get; private set; }

    public event Action? LoggedIn;

    public void SetLoggedIn(bool value)
    {
        if (IsLoggedIn == value)
        {
            return;
        }

        IsLoggedIn = value;

        if (value)
        {
            LoggedIn?.Invoke();
        }
    }
}
