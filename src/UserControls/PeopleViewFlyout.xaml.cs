/*
 * Shows a flyout that lists users bound to a PeopleModel and titles it by the kind of list it
 * holds. A user's follow button flips that user's follow flag at once and then calls the Vine
 * client, undoing the flip if the call fails. Clicking a row opens that user's profile.
 */
using Calsania.WinRT.API.Models;
using Calsania.WinRT.API;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.ViewModels;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Calsania.WinRT.UserControls
{
    public partial class PeopleViewFlyout : FlyoutWindow
    {
        public PeopleViewFlyout(PeopleModel viewModel) : base()
        {
            this.InitializeComponent();
            DataContext = viewModel;
            // Viewer types other than these four leave Title unchanged.
            switch (viewModel.viewerType)
            {
                case UsersViewerType.Likes:
                    Title = "Likes";
                    break;
                case UsersViewerType.Revines:
                    Title = "Revines";
                    break;
                case UsersViewerType.Followers:
                    Title = "Followers";
                    break;
                case UsersViewerType.Following:
                    Title = "Following";
                    break;
            }
        }

        private void PeopleViewFlyout_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private async void followButton_Click(object sender, RoutedEventArgs e)
        {
            var selectedUser = (sender as Button).Tag as UserRecord;
            // The flag is flipped before the request so the bound button updates at once; the call
            // then gets the pre-click value, e.g. true for a user who was followed.
            selectedUser.following = !selectedUser.following;
            try
            {
                await App.vineClient.FollowUser(selectedUser.userId.Value, !selectedUser.following);
            }
            catch
            {
                // Any exception from the request restores the pre-click flag, so the UI matches
                // what the request left unchanged.
                selectedUser.following = !selectedUser.following;
            }
        }

        private void peopleListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            var item = e.ClickedItem as UserRecord;

            // The clicked item is the UserRecord itself, so its id goes straight to profile
            // navigation.
            ProtocolNavigationHelper.OpenProfile(item.userId.Value);
        }
    }
}
