/*
 * Lists the sign-in states a user account can be in.
 */
namespace Calsania.WinRT.API
{
    public enum AuthenticationState
    {
        NotAuthenticated,
        Authenticated,
        NotSignedUpYet,
        NewUser
    }
}
