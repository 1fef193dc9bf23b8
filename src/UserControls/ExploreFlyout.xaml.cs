/*
 * Builds a flyout that lists posts loaded by an ExploreModel. Three constructors choose the
 * source: a channel, a tag, or the rising or popular-now feed. Each constructor creates its own
 * model, makes it the DataContext, hooks the model's loaded and error events, and wires the list's
 * Refresh to repeat the same load with the captured arguments. When a load finishes,
 * vM_VinesLoaded clears the loading state and shows a message for an empty feed. If auto play is
 * on, it then starts the video of the item passed as the event's sender after a short delay.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Data.Html;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Calsania.WinRT.ViewModels;
using Windows.UI;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;

namespace Calsania.WinRT.UserControls
{
    public partial class ExploreFlyout : FlyoutWindow
    {
        /// <summary>
        /// The channel id, name and both brushes are captured by the Refresh lambda, so every
        /// refresh repeats exactly the same LoadChannel call.
        /// </summary>
        public ExploreFlyout(int channel, string name, SolidColorBrush background, SolidColorBrush foreground)
        {
            this.InitializeComponent();
            ExploreModel model = new ExploreModel();
            model.LoadChannel(channel, name, background, foreground);
            model.VinesLoaded += vM_VinesLoaded;
            model.ErrorLoading += (s,args) =>
                {
                    this.vineTimelineList.ShowError("Couldn't load posts");
                };
            this.DataContext = model;
            // The list is put into its loading state before reloading; vM_VinesLoaded switches it
            // off again when the model next raises VinesLoaded.
            this.vineTimelineList.Refresh += (sender, e) =>
                {
                    this.vineTimelineList.SetIsLoading(true);
                    model.LoadChannel(channel, name, background, foreground);
                };
        }

        public ExploreFlyout(string tag)
        {
            this.InitializeComponent();
            ExploreModel model = new ExploreModel();
            model.VinesLoaded += vM_VinesLoaded;
            model.LoadTag(tag);
            this.DataContext = model;
            model.ErrorLoading += (s, args) =>
            {
                this.vineTimelineList.ShowError("Couldn't load posts");
            };
            this.vineTimelineList.Refresh += (sender, e) =>
            {
                this.vineTimelineList.SetIsLoading(true);
                model.LoadTag(tag);
            };
        }

        /// <summary>
        /// With the default false the flyout shows the popular-now feed, and true selects the
        /// rising feed; the captured flag keeps every refresh on the same feed.
        /// </summary>
        public ExploreFlyout(bool isRising=false)
        {
            this.InitializeComponent();
            ExploreModel model = new ExploreModel();
            model.VinesLoaded += vM_VinesLoaded;
            if (isRising)
            {
                model.LoadRising();
            }
            else
            {
                model.LoadPopularNow();
            }
           
            this.DataContext = model;
            model.ErrorLoading += (s, args) =>
            {
                this.vineTimelineList.ShowError("Couldn't load posts");
            };
            this.vineTimelineList.Refresh += (sender, e) =>
            {
                this.vineTimelineList.SetIsLoading(true);
                if (isRising)
                {
                    model.LoadRising();
                }
                else
                {
                    model.LoadPopularNow();
                }
                
            };
        }
        /// <summary>
        /// Runs after every completed load, refreshes included. It reads the model back from
        /// DataContext, so DataContext must still hold the ExploreModel set by a constructor.
        /// </summary>
        private async void vM_VinesLoaded(object sender, EventArgs e)
        {
            this.vineTimelineList.SetIsLoading(false);
            var vM = this.DataContext as ExploreModel;
            // An empty feed shows a message but does not return, so the auto-play step below still
            // runs.
            if (vM.VineFeed.Count == 0)
            {
                this.vineTimelineList.ShowError("There isn't anything here right now.");
            }
            if (App.mainViewModel.IsAutoPlay)
            {
                // Because the method is async void, the code raising VinesLoaded is not held up by
                // this 1500 ms wait before the container lookup.
                await Task.Delay(1500);
                // The item to play is taken from the event's sender; if the sender is not a
                // VineRecord, nothing plays.
                VineRecord item = sender as VineRecord;
                if (item != null)
                {
                    // ContainerFromItem returns null when the list has no container for the item,
                    // and then playback is skipped.
                    FrameworkElement listViewItem = (FrameworkElement)this.vineTimelineList.ContainerFromItem(item);
                    if (listViewItem != null)
                    {
                        // The video is located by the element name vineVideoElement inside the
                        // item container's visual tree.
                        MediaElement video = listViewItem.FindVisualChild("vineVideoElement") as MediaElement;
                        video.Play();
                    }
                }
            }
        }
    }
}
