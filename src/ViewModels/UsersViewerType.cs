/*
 * Names the four kinds of user list a viewer can show.
 */
namespace Calsania.WinRT.ViewModels
{
    public enum UsersViewerType
    {
        Likes,
        Revines,
        Followers,
        Following
    }
}
