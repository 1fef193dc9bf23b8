/*
 * Defines two attached properties, VideoUrl and ImageUrl, that load a remote video into a
 * MediaElement or a remote image into an Image when set. Each change callback builds a cache file
 * name from the element's Tag (or a new Guid when Tag is null) and tries to open that file in the
 * app's temporary folder. If that fails, it downloads the URL through the client from
 * App.vineClient, writes it to a temp file and shows that file. Both callbacks swallow every
 * exception, so a failed load can leave the element without a source.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Storage;

namespace Calsania.WinRT.Helpers
{
    public class CalsaniaSource
    {
        /// <summary>
        /// Defaults to an empty string; VideoUrlCallback runs on each value change, and re-setting
        /// the same string does not raise it.
        /// </summary>
        public static readonly DependencyProperty VideoUrlProperty =
            DependencyProperty.RegisterAttached("VideoUrl", typeof(string), typeof(CalsaniaSource), new PropertyMetadata(string.Empty, VideoUrlCallback));

        public static void SetVideoUrl(DependencyObject element, string value)
        {
            element.SetValue(VideoUrlProperty, value);
        }
        public static string GetVideoUrl(DependencyObject element)
        {
            return (string)element.GetValue(VideoUrlProperty);
        }

        /// <summary>
        /// Being async void, the property system never awaits this, and the outer catch keeps any
        /// exception from escaping.
        /// </summary>
        private static async void VideoUrlCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // On any element other than a MediaElement the value is stored but nothing is
                // loaded.
                var mediaElement = d as MediaElement;

                if (mediaElement != null)
                {
                    var url = e.NewValue as string;
                    // Null, empty or whitespace URLs do nothing and leave the current source in
                    // place.
                    if (!String.IsNullOrWhiteSpace(url))
                    {
                        // Clears the old video before the async work, so it does not keep playing
                        // while the new one loads.
                        mediaElement.Source = null;

                        // The Tag is the cache key: Tag 42 gives "42.mp4". A null Tag gives a
                        // fresh Guid name, so the lookup always misses and every set downloads.
                        string fileName = (mediaElement.Tag == null ? Guid.NewGuid().ToString() : mediaElement.Tag.ToString()) + ".mp4";
                        bool needsDownload = false;

                        // GetFileAsync throws when the file is missing; the catch turns that, or
                        // any failure opening it, into needsDownload.
                        try
                        {
                            //Try to read from the cache

                            var file = await ApplicationData.Current.TemporaryFolder.GetFileAsync(fileName);

                            //if it exists, use it
                            //open the file
                            mediaElement.SetSource(await file.OpenAsync(FileAccessMode.Read), @"video/mp4");


                            //File existed, so we don't need to download it
                        }
                        catch
                        {
                            //File did not exist, so will download it
                            needsDownload = true;
                        }

                        //only run this if download is needed
                        if (needsDownload)
                        {
                            // GetStreamAsync throws on a non-success status, which the outer catch
                            // swallows.
                            using (var client = App.vineClient.CreateHttpClient())
                            using (Stream stream = await client.GetStreamAsync(url))
                            {
                                // The temp file is created with GenerateUniqueName, so an existing
                                // file of the same name is kept and the new one is given a
                                // different name.
                                mediaElement.Source = null;
                                //if file doesnt exist, create cache
                                StorageFile tempFile = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(fileName, CreationCollisionOption.GenerateUniqueName);

                                using (var fileStream = await tempFile.OpenStreamForWriteAsync())
                                {
                                    // The whole response is copied to disk before SetSource, so
                                    // playback starts only after the full download.
                                    await stream.CopyToAsync(fileStream);
                                }

                                //open the file
                                mediaElement.SetSource(await tempFile.OpenAsync(FileAccessMode.Read), @"video/mp4");
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Mirrors VideoUrl for Image controls, caching as .jpg.
        /// </summary>
        public static readonly DependencyProperty ImageUrlProperty =
            DependencyProperty.RegisterAttached("ImageUrl", typeof(string), typeof(CalsaniaSource), new PropertyMetadata(string.Empty, ImageUrlCallback));

        public static void SetImageUrl(DependencyObject element, string value)
        {
            element.SetValue(ImageUrlProperty, value);
        }
        public static string GetImageUrl(DependencyObject element)
        {
            return (string)element.GetValue(ImageUrlProperty);
        }

        /// <summary>
        /// Same cache-then-download flow as VideoUrlCallback, but decodes into a BitmapImage
        /// instead of handing the stream to the control.
        /// </summary>
        private static async void ImageUrlCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var image = d as Image;

                if (image != null)
                {
                    var url = e.NewValue as string;
                    if (!String.IsNullOrWhiteSpace(url))
                    {
                        image.Source = null;

                        // Tag 42 gives "42.jpg"; a null Tag gives a new Guid each time, so nothing
                        // is reused.
                        string fileName = (image.Tag == null ? Guid.NewGuid().ToString() : image.Tag.ToString()) + ".jpg";
                        bool needsDownload = false;
                        try
                        {
                            //Try to read from the cache

                            var file = await ApplicationData.Current.TemporaryFolder.GetFileAsync(fileName);

                            //if it exists, use it
                            //open the file
                            BitmapImage bmi = new BitmapImage();
                            // SetSourceAsync is awaited inside the using so the bitmap has read
                            // the stream before it is disposed.
                            using (var fileStream = await file.OpenAsync(FileAccessMode.Read))
                            {
                                await bmi.SetSourceAsync(fileStream);
                            }
                            image.Source = bmi;


                            //File existed, so we don't need to download it
                        }
                        catch
                        {
                            // A missing file, or a cached file that fails to open or decode,
                            // routes to the download.
                            needsDownload = true;
                        }

                        //only run this if download is needed
                        if (needsDownload)
                        {
                            // Unlike the video path, ReplaceExisting overwrites a cached file
                            // under the same name, so the next lookup finds the fresh copy.
                            using (var client = App.vineClient.CreateHttpClient())
                            using (Stream stream = await client.GetStreamAsync(url))
                            {
                                //if file doesnt exist, create cache
                                StorageFile tempFile = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                                using (var writeStream = await tempFile.OpenStreamForWriteAsync())
                                {
                                    await stream.CopyToAsync(writeStream);
                                }

                                //open the file
                                BitmapImage bmi = new BitmapImage();
                                using (var fileStream = await tempFile.OpenAsync(FileAccessMode.Read))
                                {
                                    await bmi.SetSourceAsync(fileStream);
                                }
                                // Assigned only after decoding finishes, so the Image never shows
                                // a half-loaded bitmap.
                                image.Source = bmi;
                            }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
