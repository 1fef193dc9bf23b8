/*
 * A PullToRefreshListView whose item templates contain a MediaElement named "vineVideoElement",
 * with playback driven by clicks, scrolling and link launches. A click toggles the clicked item's
 * video. Scrolling picks one visible item, pauses every other MediaElement and may start the
 * chosen one. The static ProtocolNavigationHelper.OnLinkLaunch event pauses all media. prevOffset
 * carries the vertical offset from one ViewChanged call to the next so that scroll direction can
 * be derived.
 */
using Calsania.WinRT.API.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Calsania.WinRT.API;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Markup;
using Calsania.WinRT.Helpers;
using Windows.UI.Core;

namespace Calsania.WinRT.UserControls
{
    /// <summary>
    /// Contains a listview of vine thumbnails and allows selection
    /// and viewing of that video
    /// </summary>
    public class VineCollectionViewer : PullToRefreshListView
    {

        /// <summary>
        /// The vertical offset seen by the previous ViewChanged call.
        /// </summary>
        double prevOffset = 0.0;

        public VineCollectionViewer()
        {
            Loaded += VineCollectionViewer_Loaded;
            Unloaded += VineCollectionViewer_Unloaded;
            ItemClick += vineTimelineList_ItemClick;
        }

        public async void Play(VineRecord vine)
        {

            // The container is looked up only after this 500 ms wait; if the vine has no container
            // by then, nothing plays.
            await Task.Delay(500);
            if(vine != null)
            {
                var item = ContainerFromItem(vine) as FrameworkElement;
                if(item != null)
                {
                    var video = item.FindVisualChild("vineVideoElement") as MediaElement;
                    video.AutoPlay = true;
                    video.Play();
                }           
            }     
        }

        public void vineTimelineList_ItemClick(object sender, ItemClickEventArgs e)
        {
            VineRecord vine = e.ClickedItem as VineRecord;
            FrameworkElement listViewItem = ContainerFromItem(vine) as FrameworkElement;
            MediaElement mediaPlayer = listViewItem.FindVisualChild("vineVideoElement") as MediaElement;

            // Clicking an explicit item clears its flag, which also stops the explicit check in
            // scrollViewer_ViewChanged from blocking auto-play for it later.
            if(vine.explicitContent)
            {
                vine.explicitContent = false;
            }

            // Any state other than Playing starts the video. Pausing also turns AutoPlay off.
            if (mediaPlayer.CurrentState != MediaElementState.Playing)
            {
                mediaPlayer.Play();
            }
            else
            {
                mediaPlayer.Pause();
                mediaPlayer.AutoPlay = false;
            }
        }

        /// <summary>
        /// Handles the scorllviewer inside the listview scrolling
        /// and changing so can control media playing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void VineCollectionViewer_Loaded(object sender, RoutedEventArgs e)
        {

            var scrollViewer = TheListView.GetVisualDescendents<ScrollViewer>().FirstOrDefault();

            // Removing before adding keeps a repeated Loaded from attaching the handler twice.
            scrollViewer.ViewChanged -= scrollViewer_ViewChanged;
            scrollViewer.ViewChanged += scrollViewer_ViewChanged;
            
           
            /*Pause on link click*/
            ProtocolNavigationHelper.OnLinkLaunch -= ProtocolNavigationHelper_OnLinkLaunch;
            ProtocolNavigationHelper.OnLinkLaunch += ProtocolNavigationHelper_OnLinkLaunch;
        }

        private void ProtocolNavigationHelper_OnLinkLaunch(object sender, EventArgs e)
        {
            MediaHelper.PauseAll(this);
        }

        private void VineCollectionViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // The event is static, so leaving it attached would keep this control alive and
            // pausing media after it is unloaded.
            ProtocolNavigationHelper.OnLinkLaunch -= ProtocolNavigationHelper_OnLinkLaunch;
        }

        public void scrollViewer_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {

            var offset = (sender as ScrollViewer).VerticalOffset;

            // True when the offset decreased; for example, going from 400 to 300 gives true.
            var downDirection = (offset < prevOffset);

            var vineItems = this.GetVisualDescendents<ListViewItem>().GetVisibleItems(
                 this, Orientation.Vertical, downDirection).ToList();

            prevOffset = offset;

            if (vineItems != null && vineItems.Count > 0)
            {
                // Takes the first visible item, or the second when there are at least two and the
                // offset did not decrease. For example, going from 300 to 400 with three items
                // visible picks vineItems[1].
                var newListViewItem = vineItems[0];
                if (vineItems.Count > 1 &&
                    !downDirection)
                {
                    newListViewItem = vineItems[1];
                }

                var newMediaElement = newListViewItem.FindVisualChild("vineVideoElement") as MediaElement;
                // All other players are paused, made non-auto-playing and have their Tag cleared,
                // even when the auto-play setting is off.
                var otherMediaPlayers = this.GetVisualDescendents<MediaElement>(false).Where(p => p != newMediaElement).ToList();
                foreach (var player in otherMediaPlayers)
                {
                    player.Pause();
                    player.AutoPlay = false;
                    player.Tag = null;
                }
                 
                //Check settings before continuing
                if (!App.mainViewModel.IsAutoPlay)
                {
                    return;
                }
              

                // Skips a container that has no bound record, since the explicit check below reads
                // the record.
                if (((ContentControl)newListViewItem).Content == null)
                {
                    return;
                }
                //We are already playing, don't need to do anything
                if (newMediaElement.CurrentState != MediaElementState.Playing &&
                    newMediaElement.Tag == null    &&
                    !(((ContentControl)newListViewItem).Content as VineRecord).explicitContent)
                {
                    // A non-null Tag also blocks playback. This class only ever clears Tag, so any
                    // blocking value must be set outside it.
                    newMediaElement.Play();                             
                }
            }
        }


    }
}
