/*
 * Records a square video as one or more press-and-hold clips totalling at most six seconds, or
 * lets the user pick an existing .mp4, then hands the video to PostFinishFlyout. Loading starts
 * the camera preview. A press starts a clip into a new temporary file and starts a 0.1-second
 * timer, and a release or the timer stops the clip and adds it to videoClips. The press and done
 * handlers poll the shared stopped flag to wait for a recording to end. Done posts several clips,
 * base64-encoded, to a remote merge service, or uses a single clip directly.
 */
using Calsania.WinRT.Helpers;
using GoogleAnalytics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Graphics.Display;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System.Display;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace Calsania.WinRT.UserControls
{
    public sealed partial class PostRecordFlyout : FlyoutWindow
    {
        /// <summary>
        /// Maximum total recording length in seconds across all clips; the timer stops recording at
        /// this value and scales the progress bar against it.
        /// </summary>
        const double limit = 6;
        public PostRecordFlyout()
        {
            this.InitializeComponent();
            EasyTracker.GetTracker().SendView("record-page");
            lastPressed = DateTime.Now;
        }

        private MediaCapture vidCapture;
        private StorageFile videoFile;
        private IRandomAccessStream thumbnailStream;
        private Windows.UI.Xaml.DispatcherTimer timer;
        /// <summary>
        /// True while no clip is recording; a press sets it false before recording starts, and only
        /// the release path sets it back to true.
        /// </summary>
        private bool stopped = true;
        /// <summary>
        /// Finished clip files in recording order, which is the order in which done sends them to
        /// be merged.
        /// </summary>
        private List<StorageFile> videoClips = new List<StorageFile>();
        /// <summary>
        /// Cleared when no camera is found or it fails to start, which makes the press and release
        /// handlers do nothing, so only upload remains.
        /// </summary>
        private bool hasCam = true;
        async private void FlyoutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var cameras = await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync(Windows.Devices.Enumeration.DeviceClass.VideoCapture);
            if (cameras.Count >= 1)
            {
                Windows.Graphics.Display.DisplayInformation.AutoRotationPreferences =
DisplayOrientations.Portrait;
                vidCapture = new MediaCapture();
                try
                {
                    await vidCapture.InitializeAsync();
                    previewCapture.Source = vidCapture;
                    await vidCapture.StartPreviewAsync();
                }
                catch
                {
                    hasCam = false;
                    recordPanel.Visibility = Visibility.Collapsed;
                    MessageBox.Show("The camera could not be started.  Please use the upload button to select a video.");
                    return;
                }
                // The stop handler is attached only after the camera has started, so StopCapture
                // never runs on a capture object that was not initialized.
                this.Unloaded += StopCapture;
            }
            else
            {
                hasCam = false;
                recordPanel.Visibility = Visibility.Collapsed;
                MessageBox.Show("No camera detected.  Please use the upload button to select a video.");
            }
        }

        async private void StopCapture(object sender1, RoutedEventArgs e1)
        {
            // If a clip is still recording when the control unloads, its timer and recording are
            // stopped before the preview is shut down and the capture is disposed.
            if (!stopped)
            {
                timer.Stop();
                await vidCapture.StopRecordAsync();
            }
            await vidCapture.StopPreviewAsync();
            vidCapture.Dispose();
        }
        
        async private void Grid_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if (seconds < limit && hasCam)
            {
                // Waits for the previous clip to finish stopping, because the release handler sets
                // stopped only after StopRecordAsync completes.
                while (!stopped)
                {
                    await Task.Delay(100);
                }
                TimeSpan span = DateTime.Now - lastPressed;
                // Ignores presses within 0.3 seconds of the last accepted press; lastPressed is
                // updated only when a press is accepted.
                if (span.TotalSeconds > 0.3)
                {
                    lastPressed = DateTime.Now;
                    stopped = false;
                    timer = new Windows.UI.Xaml.DispatcherTimer();
                    timer.Tick += timer_Tick;
                    timer.Interval = TimeSpan.FromSeconds(0.1);
                    // Each clip gets its own GUID-named temporary file, which the release handler
                    // later adds to videoClips.
                    videoFile = await Windows.Storage.ApplicationData.Current.TemporaryFolder.CreateFileAsync(Guid.NewGuid().ToString()+".mp4");

                    // Only the first clip captures a 480x480 JPEG still, which later becomes the
                    // thumbnail for the finished video.
                    if (thumbnailStream == null)
                    {
                        thumbnailStream = new InMemoryRandomAccessStream();
                        ImageEncodingProperties imageProperties = ImageEncodingProperties.CreateJpeg();
                        imageProperties.Height = 480;
                        imageProperties.Width = 480;
                        await vidCapture.CapturePhotoToStreamAsync(imageProperties, thumbnailStream);
                    }

                    // The VGA profile is overridden to a 480x480 frame at 800 kbit/s, the same
                    // square size as the thumbnail.
                    MediaEncodingProfile profile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.Vga);
                    profile.Video.Width = 480;
                    profile.Video.Height = 480;
                    profile.Video.Bitrate = 800000;
                    await vidCapture.StartRecordToStorageFileAsync(profile, videoFile);
                    timer.Start();
                    // Set after recording has started, so the timer counts only recorded time.
                    lastStarted = DateTime.Now;
                }
            }
            
        }
        DateTime lastPressed = DateTime.Now;
        DateTime lastStarted = DateTime.Now;
        double seconds = 0;
        double previousSeconds = 0;
        private void timer_Tick(object sender, object e)
        {
            // Total time is this clip's time plus previousSeconds, the total saved at the last
            // release. For example, an earlier 1.5-second clip plus 2.0 seconds now gives 3.5, and
            // the progress bar shows 3.5/6 ≈ 0.58.
            seconds = (DateTime.Now - lastStarted).TotalSeconds + previousSeconds;
            currentClipSeconds = (DateTime.Now - lastStarted).TotalSeconds;
            // The done button appears once two seconds in total have been recorded.
            if (seconds >= 2)
            {
                doneButton.Visibility = Visibility.Visible;
            }
            progressBar.Value = (seconds / limit);
            // Stops the clip at the six-second limit. It also completes a release that came before
            // the clip reached 0.1 seconds, which was held back through stopOn.
            if (seconds >= limit || (stopOn && currentClipSeconds >= 0.1))
            {
                Grid_PointerReleased(null, null);
            }
        }

        
        double currentClipSeconds = 0;
        bool stopOn = false;
        async private void Grid_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            if (hasCam)
            {
                if (!this.stopped)
                {
                    // Saves the total so far, so the next clip's timer continues counting from it.
                    previousSeconds = seconds;
                    // A release less than 0.1 seconds into a clip does not stop it at once; stopOn
                    // makes the timer call this handler again once the clip reaches 0.1 seconds.
                    if (currentClipSeconds < 0.1)
                    {
                        stopOn = true;
                    }

                    else
                    {
                        stopOn = false;
                        currentClipSeconds = 0;
                        timer.Stop();
                        await vidCapture.StopRecordAsync();
                        stopped = true;
                        // The clip is added only after recording has stopped, so waiters in the
                        // press and done handlers never use a file that is still being written.
                        this.videoClips.Add(videoFile);
                    }
                }
            }
        }


        async private void uploadButton_Click(object sender, RoutedEventArgs e)
        {
            // This picker path skips recording; the chosen file and its system thumbnail go
            // straight to PostFinishFlyout.
            FileOpenPicker picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(".mp4");
            picker.ViewMode = PickerViewMode.List;
            picker.SuggestedStartLocation = PickerLocationId.VideosLibrary;
            picker.SettingsIdentifier = "vidPick";
            picker.CommitButtonText = "Choose";
            StorageFile file = await picker.PickSingleFileAsync();
            // Ensure a file was selected
            if (file != null)
            {
                EasyTracker.GetTracker().SendEvent("Post", "Record", "File", 0);
                var stream = await file.OpenReadAsync();
                var videoThumbnail = await file.GetThumbnailAsync(ThumbnailMode.PicturesView);
                PostFinishFlyout finisher = new PostFinishFlyout(stream, videoThumbnail);
                finisher.Show();
            }
        }

        /// <summary>
        /// Copies the whole stream into memory and returns its bytes.
        /// </summary>
        async private Task<byte[]> ReadFully(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                await input.CopyToAsync(ms);
                return ms.ToArray();
            }
        }

        async private void doneButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops any running clip and then waits for stopped. A clip shorter than 0.1 seconds
            // is stopped later by the timer, so the wait can last past this call.
            Grid_PointerReleased(null, null);
            while (!stopped)
            {
                await Task.Delay(100);
            }
            try
            {
                if (this.videoClips.Count > 1)
                { 
                    EasyTracker.GetTracker().SendEvent("Post", "Render", "Quicktell", 0);
                    var busy = Common.BusyIndicator.Start(false, "Rendering clips... (Powered by Quicktell)");
                    // Each clip is base64-encoded and followed by '|', which forms the request
                    // body; two clips A and B give "A|B|" and then "A|B" after the trim below.
                    string clips = "";
                    foreach (var clip in this.videoClips)
                    {
                        using (var readStream = await clip.OpenStreamForReadAsync())
                        {
                            var clipBytes = await this.ReadFully(readStream);
                            var base64str = Convert.ToBase64String(clipBytes);
                            clips = clips + base64str + "|";
                        }
                    }
                    // Removes the separator added after the last clip.
                    clips = clips.Remove(clips.LastIndexOf("|"));
                    using (var client = new HttpClient())
                    {
                        var response = await client.PostAsync("https://dev.quicktellapp.com/upload/mergemp4",
                            new StringContent(clips));
                        using (var renderedStream = await response.Content.ReadAsStreamAsync())
                        {
                            // The response body, the merged video, is written to a new temporary
                            // file, which is then opened for the finish flyout.
                            var saveFile = await Windows.Storage.ApplicationData.Current.TemporaryFolder.CreateFileAsync(Guid.NewGuid().ToString() + "-render.mp4");
                            using (var outstream = await saveFile.OpenStreamForWriteAsync())
                            {
                                await renderedStream.CopyToAsync(outstream);
                            }
                            busy.Close();
                            var video = await saveFile.OpenReadAsync();
                            var finishFlyout = new PostFinishFlyout(video, this.thumbnailStream);
                            finishFlyout.Show();
                        }
                    }
                }
                else
                {
                    EasyTracker.GetTracker().SendEvent("Post", "Render", "OneClip", 0);
                    var video = await this.videoClips.First().OpenReadAsync();
                    var finishFlyout = new PostFinishFlyout(video, this.thumbnailStream);
                    finishFlyout.Show();
                }
            }
            catch
            {
                // A failure while reading, uploading, saving or opening the video shows this
                // message and closes all flyouts.
                MessageBox.Show("There was a problem rendering the video.  Please try again later.");
                Calsania.WinRT.Helpers.HelperEvents.CloseAllFlyouts();
            }
        }
    }
}
