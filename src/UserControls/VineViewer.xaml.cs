using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Common;
using Calsania.WinRT.Helpers;
using System;
using System.Collections.Generic;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Input;
using System.IO;
using System.Net.Http;

// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkId=234236

namespace Calsania.WinRT.UserControls
{
    public sealed partial class VineViewer : UserControl
    {
        /// <summary>
        /// EVENTS
        /// </summary>
        public event EventHandler VineDeleted;

        /// <summary>
        /// CONSTRUCTOR
        /// </summary>
        public VineViewer()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Allows for pausing and playing of the mediaElement on click/tap
        /// </summary>
        private void vineVideoElement_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var video = sender as MediaElement;
            // Any state other than Playing, such as Paused or Stopped, leads to Play.
            if (video.CurrentState == MediaElementState.Playing)
            {
                video.Pause();
                // The tag marks a pause made by the user. It is cleared before playing again.
                video.Tag = "paused";
            }
            else
            {
                video.Tag = null;
                video.Play();
            }
        }

        //add button (like)
        /// <summary>
        /// Adds a like to this post (when the user is logged in)
        /// </summary>
        private async void likeButton_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Button).Tag as VineRecord;
            data.liked = !data.liked; //assume success and go from that

            try
            {
                // After the toggle, !liked is the state before the tap, and that is what PostLike
                // receives.
                await App.vineClient.PostLike(data.postId, !data.liked);
            }
            catch
            {
                data.liked = !data.liked; //remove like if the call failed
            }
        }

        //add button (comment)
        /// <summary>
        /// Moves to the comments page to let the user add a comment to this post.
        /// </summary>
        private void commentButton_Click(object sender, RoutedEventArgs e)
        {
            VineRecord data = null;
            // A Button opens comments for a reply, a HyperlinkButton opens them for reading. Any
            // other sender is treated as a HyperlinkButton.
            if (sender is Button)
            {
                var button = sender as Button;
                data = button.Tag as VineRecord;
                ProtocolNavigationHelper.OpenCommentsForReply(data.postId);
            }
            else
            {
                var hyperButton = sender as HyperlinkButton;
                data = hyperButton.Tag as VineRecord;
                ProtocolNavigationHelper.OpenComments(data.postId);
            }
        }

        //add button (revine)
        /// <summary>
        /// Revines this post, or undoes the revine (when the user is logged in)
        /// </summary>
        private async void revineButton_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Button).Tag as VineRecord;
            // Captured before the change so it can be sent to the server and restored on failure.
            var originalRepostId = data.myRepostId;

            try
            {
                // 0 means not revined. A placeholder shows the new state until the server answers:
                // 0 becomes 1, any id becomes 0.
                if (data.myRepostId == 0)
                    { data.myRepostId = data.myRepostId + 1; }
                else
                    { data.myRepostId = 0; } //assume success and go from that

                // PostRepost gets the id from before the tap, and its result replaces the
                // placeholder.
                data.myRepostId = await App.vineClient.PostRepost(data.postId, originalRepostId);
            }
            catch
            {
                data.myRepostId = originalRepostId; //restore the revine state if the call failed
            }
        }
       
        //add button (likeCountHyperlink)
        /// <summary>
        /// Moves to the likes page to show who has liked this post
        /// </summary>
        private void likeCountHyperlink_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as HyperlinkButton).Tag as VineRecord;
            ProtocolNavigationHelper.OpenLikes(data.postId);
        }
        
        //add button (revinesCountHyperlink)
        /// <summary>
        /// Moves to the revines page to show who has revined this post
        /// </summary>
        private void revinesCountHyperlink_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as HyperlinkButton).Tag as VineRecord;
            ProtocolNavigationHelper.OpenRevines(data.postId);
        }
        
        /// <summary>
        /// Moves to the profile page to show the user's posts
        /// </summary>
        private void vineUsername_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as HyperlinkButton).Tag as VineRecord;
            ProtocolNavigationHelper.OpenProfile(data.userId);
        }

        /// <summary>
        /// Moves to the profile page to show the user's posts
        /// </summary>
        private void viewProfile_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Button).Tag as VineRecord;
            ProtocolNavigationHelper.OpenProfile(data.userId);
        }


        /// <summary>
        /// The video failed to load (the <c>Url</c> would be refreshed after 3 days). Hand the failed post video <c>Url</c>
        /// to the source helper so it can be replaced.
        /// </summary>
        /// <param name="sender">The MediaElement reporting the MediaFailed event.</param>
        /// <param name="e"></param>
        private void vineVideoElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Only addresses containing "/serve/post/" are handed on for replacement. Any other
            // failed source stays as it is.
            if ((sender as MediaElement).Source.AbsoluteUri.Contains("/serve/post/"))
            {
                CalsaniaSource.SetVideoUrl(sender as MediaElement, (sender as MediaElement).Source.AbsoluteUri);
            }
        }

        /// <summary>
        /// The image failed to load (the <c>Url</c> would be refreshed after 3 days). Hand the failed post image <c>Url</c>
        /// to the source helper so it can be replaced.
        /// </summary>
        /// <param name="sender">The Image reporting the ImageFailed event.</param>
        /// <param name="e"></param>
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // The image source is expected to be a BitmapImage with a UriSource.
            if (((sender as Image).Source as BitmapImage).UriSource.AbsoluteUri.Contains("/serve/post/"))
            {
                CalsaniaSource.SetImageUrl(sender as Image, ((sender as Image).Source as BitmapImage).UriSource.AbsoluteUri);
            }
        }


        /// <summary>
        /// Present the user with options
        /// </summary>
        private void optionButton_Click(object sender, RoutedEventArgs e)
        {
            var flyoutItems = new MenuFlyout();
            // Unlike the buttons, the menu takes its record from DataContext rather than Tag.
            var data = this.DataContext as VineRecord;

            // Decides below whether the menu offers delete or report.
            var thisUserPost = (data.userId == App.vineClient.CurrentVineUser.userId);

            var shareEmail = new MenuFlyoutItem();
            shareEmail.Text = "Share this post by email";
            shareEmail.Foreground = (SolidColorBrush)Application.Current.Resources["CalsaniaGreenBrush"];
            shareEmail.Click += ((s1, e1) =>
                {
                    var subject = "Check out this cool Vine video!";
                    // Line breaks are inserted as UrlEncode("\n"), which gives %0A, because the
                    // body travels inside a mailto URI.
                    var body = "Web Url:" + System.Net.WebUtility.UrlEncode("\n") + data.shareUrl
                             + System.Net.WebUtility.UrlEncode("\n") + "Vine App Url:" + System.Net.WebUtility.UrlEncode("\n")
                             + "vine://post/" + data.postId
                             + System.Net.WebUtility.UrlEncode("\n") + "_____"
                             + System.Net.WebUtility.UrlEncode("\n") + "Don't have Vine?"
                             + System.Net.WebUtility.UrlEncode("\n") + "Get the app for iOS and Android here:"
                             + System.Net.WebUtility.UrlEncode("\n") + "http://get.vine.co"
                             + System.Net.WebUtility.UrlEncode("\n") + System.Net.WebUtility.UrlEncode("\n")
                             + "Or for Window and Windows Phone here:" + System.Net.WebUtility.UrlEncode("\n") + "http://clipviewer.example";
                    var uri = new Uri(String.Format("mailto:?subject={0}&body={1}", subject, body));
                    ProtocolNavigationHelper.OpenUri(uri);
                });
            flyoutItems.Items.Add(shareEmail);
            
            //STANDARD con: if you aren't logged in and you try, it connects - so should work without login issue.
            var shareFacebook = new MenuFlyoutItem();
            shareFacebook.Text = "Share post on Facebook";
            shareFacebook.Foreground = new SolidColorBrush(GeneralHelper.ConvertStringToColor("#3B5998"));
            shareFacebook.Click += (async (s1, e1) =>
            {
                //Post the post to facebook
                if (App.vineClient.CurrentVineUser.facebookConnected)
                {
                    // The last argument selects the network: true here, false in the next share
                    // item.
                    await App.vineClient.SharePost(data.postId, data.description, true);
                    MessageBox.Show("The post was shared on Facebook!");
                }
                else
                {
                    // The handler detaches itself on first completion, so one finished login
                    // shares the post once. Until a login finishes it stays attached.
                    EventHandler fbCloseFunction = null;
                    fbCloseFunction = (async (s, a) =>
                    {
                        App.vineClient.FinishedFbookAuth -= fbCloseFunction;
                        //Now share the post
                        App.vineClient.UpdateCurrentLocalUser();   //update the facebook/twitter connected flags
                        await App.vineClient.SharePost(data.postId, data.description, true);
                        MessageBox.Show("The post was shared on Facebook!");
                    });
                    // Subscribed before the login starts so an early completion is not missed.
                    App.vineClient.FinishedFbookAuth += fbCloseFunction;

                    //Login to facebook
                    App.vineClient.VineStartFbookAuth();                     
                }
            });
            flyoutItems.Items.Add(shareFacebook);

            var shareTwitter = new MenuFlyoutItem();
            shareTwitter.Text = "Share post on Twitter";
            shareTwitter.Foreground = new SolidColorBrush(GeneralHelper.ConvertStringToColor("#33ccff"));
            shareTwitter.Click += (async (s1, e1) =>
            {
                //Post the post to Twitter
                if (App.vineClient.CurrentVineUser.twitterConnected)
                {
                    await App.vineClient.SharePost(data.postId, data.description, false);
                    MessageBox.Show("The post was shared on Twitter!");
                }
                else
                {
                    // When connecting returns false, nothing is shared and no message appears.
                    if (await App.vineClient.ConnectTwitter())
                    {
                        App.vineClient.UpdateCurrentLocalUser();  //update the facebook/twitter connected flags
                        await App.vineClient.SharePost(data.postId, data.description, false);
                        MessageBox.Show("The post was shared on Twitter!");
                    }
                }
            });
            flyoutItems.Items.Add(shareTwitter);

            var downloadVideo = new MenuFlyoutItem();
            downloadVideo.Text = "Download this video";
            downloadVideo.Click += (async (s1, e1) =>
                {
                    // The indicator is closed at the end on every outcome, a cancelled picker
                    // included, since the catch takes all exceptions.
                    BusyIndicator busy = BusyIndicator.Start(false, "");
                    
                    FileSavePicker vidPicker = new FileSavePicker();
                    vidPicker.FileTypeChoices.Add(".mp4 Video", new List<string>() { ".mp4" });
                    // For postId 123 the suggested name ends in "- 123.mp4".
                    vidPicker.SuggestedFileName = "Vine - " + data.postId + ".mp4";
                    vidPicker.SuggestedStartLocation = PickerLocationId.VideosLibrary;
                    // A separate settings identifier lets this picker remember its own last
                    // folder.
                    vidPicker.SettingsIdentifier = "vidPicker";

                    try
                    {
                        StorageFile file = await vidPicker.PickSaveFileAsync();
                        // A null file means the picker was cancelled, so nothing is downloaded.
                        if (file != null)
                        {
                            busy.UpdateBusyStatus("Downloading...");
                            using (HttpClient client = App.vineClient.CreateHttpClient())
                            {
                                using (Stream webStream = await client.GetStreamAsync(data.videoUrl))
                                {
                                    busy.UpdateBusyStatus("Saving...");
                                    // A null stream is turned into an exception so the catch shows
                                    // the failure message.
                                    if (webStream == null)
                                        { throw new Exception(); }
                                    using (Stream fileStream = await file.OpenStreamForWriteAsync())
                                    {
                                        await webStream.CopyToAsync(fileStream);
                                    }
                                    MessageBox.Show("Finish downloading and saving video!", "Downloaded Video");
                                }
                            }
                        }
                    }
                    catch
                    {
                        MessageBox.Show("Something happened downloading and saving the file.  Try again.", "Download Failed");
                    }                    
 
                    busy.Close();
                });
            flyoutItems.Items.Add(downloadVideo);

            if (thisUserPost)
            {
                var deleteVine = new MenuFlyoutItem();
                deleteVine.Text = "Delete this post";
                deleteVine.Foreground = new SolidColorBrush(Colors.Red);
                // VineDeleted is raised only after DeletePost completes, with the record as
                // sender, so parents can remove it. A failed delete raises nothing.
                deleteVine.Click += (async (s1, e1) =>
                    {
                        //Delete the post
                        await App.vineClient.DeletePost(data.postId);

                        //Raise event to parent to do something (like remove the post from a list)
                        this.VineDeleted(DataContext as VineRecord, EventArgs.Empty);               
                    });
                flyoutItems.Items.Add(deleteVine);
            }
            else
            {
                var reportVine = new MenuFlyoutItem();
                reportVine.Text = "Report this post";
                reportVine.Foreground = new SolidColorBrush(Colors.Red);
                reportVine.Click += (async (s1, e1) =>
                    {
                        //check if they don't really mean it
                        MessageBoxResult answer = await MessageBox.ShowAsync("Are you sure you want to report this post?", "Report", MessageBoxButton.OKCancel);
                        // Cancel leaves the post unreported.
                        if (answer == MessageBoxResult.OK)
                        {
                            //Report the post
                            await App.vineClient.ReportPost(data.postId);
                        }
                    });
                flyoutItems.Items.Add(reportVine);
            }

            flyoutItems.ShowAt(sender as FrameworkElement);
        }
    }
}
