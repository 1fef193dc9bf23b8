/*
 * Shows one post in a flyout by loading its id through a feed model bound as the DataContext; the
 * model's events drive the timeline list, clearing its loading state and possibly autoplaying on
 * success, showing an error on failure, while pulling to refresh reloads the same id.
 */
using System;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.ViewModels;

namespace Calsania.WinRT.UserControls
{
    public partial class SinglePostFlyout : FlyoutWindow
    {
        public SinglePostFlyout(long postId)
        {
            this.InitializeComponent();
            SingleVineFeedModel model = new SingleVineFeedModel();
            model.VinesLoaded += vM_VinesLoaded;
            model.LoadFeed(postId);
            this.DataContext = model;
            model.ErrorLoading += (s, args) =>
            {
                this.vineTimelineList.ShowError("Couldn't load posts");
            };
            this.vineTimelineList.Refresh += (sender, e) =>
            {
                // The loading state set here is cleared only by vM_VinesLoaded.
                this.vineTimelineList.SetIsLoading(true);
                model.LoadFeed(postId);
            };
        }

        private void vM_VinesLoaded(object sender, EventArgs e)
        {
            this.vineTimelineList.SetIsLoading(false);
            if (App.mainViewModel.IsAutoPlay)
            {
                // The sender is passed on as the record to play; if it is not a VineRecord, Play
                // receives null.
                this.vineTimelineList.Play(sender as VineRecord);
            }
        }
    }
}
