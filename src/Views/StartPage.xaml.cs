/*
 * Drives the signed-in start page from the app-wide VineModel: the constructor hooks its load and
 * error events and the timeline's Refresh request, Loaded starts the first feed load, and leaving
 * the page unhooks the events. A separate ProfileModel for the current user feeds the profile
 * frame.
 */
using System;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.ViewModels;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Calsania.WinRT.Views
{
    /// <summary>
    /// The signed-in main page: home feed, explore, notifications and own profile side by side.
    /// </summary>
    public sealed partial class StartPage : Page
    {
        /// <summary>
        /// Frame navigation needs a parameterless constructor; this one turns autoplay on.
        /// </summary>
        public StartPage()
            : this(true)
        {
        }

        public StartPage(bool autoPlayOnLoad)
        {
            this.InitializeComponent();
            this.AutoPlayOnLoad = autoPlayOnLoad;
            VineModel model = App.mainViewModel;
            model.VinesLoaded += vM_VinesLoaded;
            model.ErrorLoading += vM_ErrorLoading;
            this.DataContext = model;
            // Shows the list's loading state before reloading; vM_VinesLoaded clears it when the
            // model reports the load.
            this.vineTimelineList.Refresh += (sender, e) =>
            {
                this.vineTimelineList.SetIsLoading(true);
                model.LoadVineFeed();
            };

            ProfileModel profile = new ProfileModel();
            profile.LoadViewModel(App.vineClient.CurrentVineUser.userId);
            this.personFrame.DataContext = profile;
        }

        /// <summary>
        /// Whether the first post of the home feed plays once it is loaded.
        /// </summary>
        public bool AutoPlayOnLoad { get; set; }

        /// <summary>
        /// True once the page has been loaded.
        /// </summary>
        public bool AlreadyLoaded { get; private set; }

        private void StartPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.AlreadyLoaded = true;
            var model = this.DataContext as VineModel;
            model.LoadVineFeed();
            model.UpdatePendingNotifications();
        }

        private void vM_VinesLoaded(object sender, EventArgs e)
        {
            this.vineTimelineList.SetIsLoading(false);
            // Plays only when both this page and the user's setting allow it; the loaded record
            // arrives as the event sender.
            if (this.AutoPlayOnLoad && App.mainViewModel.IsAutoPlay)
            {
                this.vineTimelineList.Play(sender as VineRecord);
            }
        }

        private void vM_ErrorLoading(object sender, EventArgs e)
        {
            this.vineTimelineList.ShowError("Couldn't load posts");
        }

        /// <summary>
        /// The model outlives the page, so its handlers are removed here; otherwise later loads
        /// would still drive this page's list.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            var model = this.DataContext as VineModel;
            model.VinesLoaded -= vM_VinesLoaded;
            model.ErrorLoading -= vM_ErrorLoading;
        }

        private void newPostButton_Click(object sender, RoutedEventArgs e)
        {
            ProtocolNavigationHelper.OpenNewPost();
        }
    }
}
