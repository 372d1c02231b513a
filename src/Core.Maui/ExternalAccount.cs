/*
 * Holds the account data returned by an external sign-in, and every member except Email is
 * required.
 */
namespace Core.Maui;

public class ExternalAccount
{
    public string? Email { get; set; }
    public required string Name { get; set; }
    public required string Token { get; set; }
    public required string RealUserStatus { get; set; }
    public required string UserId { get; set; }
}
