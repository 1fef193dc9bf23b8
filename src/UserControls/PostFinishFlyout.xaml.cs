/*
 * Previews a recorded video and publishes it to the current user's account. The upload starts as
 * soon as the preview first reaches the Playing state, so it can run while the user writes a
 * description. The Post button either publishes at once with the stored upload result, or sets a
 * flag so that the upload's completion triggers publishing. A shared busy indicator is opened when
 * the controls are disabled and closed when they are re-enabled.
 */
using Calsania.WinRT.API;
using Calsania.WinRT.Common;
using Calsania.WinRT.Helpers;
using GoogleAnalytics;
using System;
using System.Collections.Generic;
using System.IO;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;

namespace Calsania.WinRT.UserControls
{
    public sealed partial class PostFinishFlyout : FlyoutWindow
    {
        /// <summary>
        /// .NET stream views of the recorded video and thumbnail, which are handed to the upload
        /// call.
        /// </summary>
        private Stream video;
        private Stream thumbnail;
        
        /// <summary>
        /// isUploading stops a second upload from starting while one is running; autoPost records
        /// that the user pressed Post before the upload finished.
        /// </summary>
        private bool isUploading;
        private bool autoPost;

        /// <summary>
        /// Created when the controls are disabled and closed when they are re-enabled.
        /// </summary>
        private BusyIndicator busy;

        /// <summary>
        /// Upload result whose Key and Value are passed to publish; a null Key (the pair's default)
        /// means no upload has completed yet.
        /// </summary>
        private KeyValuePair<string, string> urls;

        public PostFinishFlyout(IRandomAccessStream video, IRandomAccessStream thumbnail)
        {
            InitializeComponent();

            // Save and prep video stream
            this.video = video.AsStream();
            this.thumbnail = thumbnail.AsStream();
            // Rewind both streams so the upload reads them from the start.
            this.video.Position = 0;
            this.thumbnail.Position = 0;

            // Setup preview and user info
            previewVideo.SetSource(video, "video/mp4");
            previewVideo.Play();
            vineUsername.Content = App.vineClient.CurrentVineUser.username;
            userAvatar.Source = new BitmapImage(new Uri(App.vineClient.CurrentVineUser.avatarUrl));
            // A sharing switch is usable only when the account has that network connected.
            facebookSwitch.IsEnabled = App.vineClient.CurrentVineUser.facebookConnected;
            twitterSwitch.IsEnabled = App.vineClient.CurrentVineUser.twitterConnected;
        }

        private async void previewVideo_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            // Runs on every state change, but the upload starts at most once: on first reaching
            // Playing, or when the button calls this with autoPost set, and only if no upload is
            // running or done.
            if (((sender as MediaElement).CurrentState == MediaElementState.Playing || autoPost) && !isUploading && urls.Key == null)
            {
                isUploading = true;
                try
                {
                    urls = await App.vineClient.UploadAsync(video, thumbnail);
                }
                catch
                {
                    // With autoPost set, the button opened a busy indicator that must be closed
                    // before leaving.
                    if (autoPost)
                        busy.Close();
                    Close();
                    MessageBox.Show("There was a problem uploading this vine.  Try again.");
                    return;
                }

                isUploading = false;
                uploadDone();
            }
        }

        private void IsUIEnable(bool isEnabled)
        {
            uploadButton.IsEnabled = isEnabled;
            facebookSwitch.IsEnabled = isEnabled && App.vineClient.CurrentVineUser.facebookConnected;
            twitterSwitch.IsEnabled = isEnabled && App.vineClient.CurrentVineUser.twitterConnected;
            descriptionText.IsEnabled = isEnabled;
            if (!isEnabled)
            {
                previewVideo.Pause();
                busy = BusyIndicator.Start(false, "");
            }
            else
                busy.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            IsUIEnable(false);
            // While an upload is running, the handler's check fails on isUploading, so only the
            // flag takes effect and uploadDone posts later; if no upload has started, the direct
            // call starts one.
            if (isUploading || urls.Key == null)
            {
                autoPost = true;
                busy.UpdateBusyStatus("Waiting for upload...");
                previewVideo_CurrentStateChanged(previewVideo, null);
            }
            else
                Post();
        }

        private void uploadDone()
        {
            isUploading = false;
            if (autoPost)
                Post();
        }

        async void Post()
        {
            busy.UpdateBusyStatus("Posting to Vine...");
            try
            {
                long postId = await App.vineClient.PublishAsync(descriptionText.Text, urls.Key, urls.Value,
                (facebookSwitch.IsOn) ? (bool?)true : null, (twitterSwitch.IsOn) ? (bool?)true : null);
                HelperEvents.CloseAllFlyouts();
                EasyTracker.GetTracker().SendEvent("Post", "New", postId.ToString(), 0);
            }
            catch
            {
                MessageBox.Show("There was a problem posting this vine.  Try again.");
            }
            finally
            {
                // Re-enables the controls and closes the busy indicator whether publishing
                // succeeded or failed.
                IsUIEnable(true);
            }
            
        }
    }
}
