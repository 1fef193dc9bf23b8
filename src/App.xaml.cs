/*
 * Starts the app and routes protocol links to the right page or flyout. A single client and main
 * view model are held in static fields and are created lazily the first time they are read, so
 * every page shares the same instances. On launch, the code empties the temporary folder, adds a
 * privacy command to the settings pane, sets up the root frame, and opens StartPage for signed-in
 * users or MainPage for everyone else. On protocol activation, a signed-out user is sent to
 * MainPage; otherwise the URI host selects a flyout, and hosts that carry an id need a positive
 * numeric path segment.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Globalization;
using Windows.Storage;
using Windows.UI.ApplicationSettings;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Calsania.WinRT.API;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.ViewModels;
using Calsania.WinRT.Views;
using GoogleAnalytics;
using Application = Windows.UI.Xaml.Application;

namespace Calsania.WinRT
{
    public sealed partial class App : Application
    {
        /// <summary>
        /// Backing field for vineClient; it stays null until the first read.
        /// </summary>
        static VineClient _vineClient;
        static VineModel _mainViewModel;

        public App()
        {
            InitializeComponent();

            Suspending += OnSuspending;
            // Every unhandled exception is marked handled so the app keeps running. Handled is set
            // before the first await because the handler returns to its caller at that point. A
            // message containing the session-key text logs the user out instead of showing a
            // dialog.
            UnhandledException += async (sender, e) =>
            {
                e.Handled = true;

                if (e.Message.Contains("session key is invalid"))
                {
                    await vineClient.Logout();
                }
                else
                {
                    var dialog = new MessageDialog(e.Message, "Error");
                    await dialog.ShowAsync();
                }
            };
        }

        /// <summary>
        /// The first read creates the client, and the setter can replace it. After the field is set
        /// to null, the next read creates a fresh client.
        /// </summary>
        public static VineClient vineClient
        {
            get
            {
                if (_vineClient == null)
                {
                    _vineClient = new VineClient();
                }

                return _vineClient;
            }
            set
            {
                _vineClient = value;
            }
        }

        /// <summary>
        /// Uses the same lazy pattern as vineClient, so the view model is shared by anything that
        /// reads it.
        /// </summary>
        public static VineModel mainViewModel
        {
            get
            {
                if (_mainViewModel == null)
                {
                    _mainViewModel = new VineModel();
                }

                return _mainViewModel;
            }
            set
            {
                _mainViewModel = value;
            }
        }

        protected override async void OnLaunched(LaunchActivatedEventArgs e)
        {
            // Empties the temporary folder on every launch. A failed delete is ignored so that one
            // locked file cannot stop the rest or abort the launch.
            foreach (var item in await ApplicationData.Current.TemporaryFolder.GetFilesAsync())
            {
                try
                {
                    await item.DeleteAsync();
                }
                catch
                {
                }
            }


            var settingsPane = SettingsPane.GetForCurrentView();
            // The command is added each time the pane requests its commands, and it opens the
            // privacy page in the default browser.
            settingsPane.CommandsRequested += (_, ee) => ee.Request.ApplicationCommands.Add(new SettingsCommand("P", "Privacy Policy",
                async __ => await Windows.System.Launcher.LaunchUriAsync(new Uri("http://app-site.example/home/privacy"))));

            var rootFrame = Window.Current.Content as Frame;

            // A frame is built only when the window has none, so a relaunch keeps the existing
            // frame and its history. The new frame takes its language from the first app language.
            if (rootFrame == null)
            {
                rootFrame = new Frame { Language = ApplicationLanguages.Languages[0] };
                rootFrame.NavigationFailed += OnNavigationFailed;

                Window.Current.Content = rootFrame;
            }

            // Navigation happens only on an empty frame, and the launch arguments are passed to
            // the page that is chosen.
            if (rootFrame.Content == null)
            {
                if (vineClient.IsAuthenticated)
                {
                    rootFrame.Navigate(typeof(StartPage), e.Arguments);
                }
                else
                {
                    rootFrame.Navigate(typeof(MainPage), e.Arguments);
                }
            }

            Window.Current.Activate();
        }

        protected override void OnActivated(IActivatedEventArgs args)
        {
            // Only protocol activations are handled. Other kinds return without activating the
            // window.
            if (args.Kind == ActivationKind.Protocol)
            {
                OnProtocolActivated((ProtocolActivatedEventArgs) args);
            }
        }

        void OnProtocolActivated(ProtocolActivatedEventArgs args)
        {
            // Without a login, the URI is ignored; the code makes sure a MainPage frame exists and
            // then shows the window.
            if (!vineClient.IsAuthenticated)
            {
                if (Window.Current.Content == null)
                {
                    var rootFrame = new Frame();
                    Window.Current.Content = rootFrame;
                    rootFrame.Navigate(typeof(MainPage));
                }
                Window.Current.Activate();
                return;
            }

            // The host selects the action, and LocalPath without its leading slash is the
            // argument. For example, a link with host "user-id" and path "/12345" gives secondArg
            // "12345".
            string hostName = args.Uri.Host;
            string secondArg = args.Uri.LocalPath.Substring(1);

            try
            {
                // When the window has no content, StartPage becomes the content directly rather
                // than sitting inside a frame, so the next line handles both shapes.
                if(Window.Current.Content == null)
                {
                    var startPage = new StartPage(false);
                    Window.Current.Content = startPage;
                  
                }

                var activePage = ((Window.Current.Content as Frame) != null) ? ((Frame)Window.Current.Content).Content as StartPage : Window.Current.Content as StartPage;
                activePage.AutoPlayOnLoad = activePage.AlreadyLoaded;

                bool runNav = false;
                long id = -1;

                // Hosts that need no numeric id are handled here, and any other host falls through
                // to the id parsing below.
                switch (hostName)
                {
                    case "new-post":
                        new UserControls.PostRecordFlyout().Show();
                        break;
                    case "authorize":
                        if (vineClient.IsWaiting)
                        {
                            // The token is read from the part after '#', parsed as form-encoded
                            // pairs. If there is no '#', IndexOf returns -1 and Substring(0) uses
                            // the whole URI.
                            var valueDecoder = new Windows.Foundation.WwwFormUrlDecoder(args.Uri.AbsoluteUri.Substring(args.Uri.AbsoluteUri.IndexOf("#") + 1));
                            var fbAccToken = valueDecoder.GetFirstValueByName("access_token");

                            vineClient.VineFinishFbookAuth(fbAccToken);
                        }
                        break;
                    case "tag":
                        if (string.IsNullOrEmpty(secondArg))
                        {
                            Exit();
                        }
                        new UserControls.ExploreFlyout(secondArg).Show();
                        break;
                    case "popular-now":
                        new UserControls.ExploreFlyout(false).Show();
                        break;
                    case "trending-people":
                        new UserControls.ExploreFlyout(true).Show();
                        break;
                    default:
                        runNav = true;
                        break;
                }

                if (runNav)
                {
                    // The id must parse and be greater than zero. For example, "abc" fails to
                    // parse and "0" parses but fails the check, so both lead to Exit.
                    bool isId = long.TryParse(secondArg, out id);

                    if (id > 0 && isId)
                    {
                        switch (hostName)
                        {
                            case "channels":
                                {
                                    // A channel link's query string carries the name, two colour
                                    // strings and an icon path, and the icon path is appended to a
                                    // fixed host.
                                    var valueDecoder = new Windows.Foundation.WwwFormUrlDecoder(args.Uri.Query);
                                    var name = valueDecoder.GetFirstValueByName("name");

                                    var navigationColor = new SolidColorBrush(GeneralHelper.ConvertStringToColor(valueDecoder.GetFirstValueByName("navRGB")));
                                    var titleColor = new SolidColorBrush(GeneralHelper.ConvertStringToColor(valueDecoder.GetFirstValueByName("titleRGB")));
                                    var icon = "http://vine.co" + valueDecoder.GetFirstValueByName("icon");

                                    if (string.IsNullOrWhiteSpace(name))
                                    {
                                        Exit();
                                    }

                                    // The long id is cast to int to match this ExploreFlyout
                                    // overload.
                                    new UserControls.ExploreFlyout((int)id, name, navigationColor, titleColor).Show();
                                }
                                break;
                            case "user-id":
                                new UserControls.PersonViewFlyout(id).Show();
                                break;
                            case "post":
                                new UserControls.SinglePostFlyout(id).Show();
                                break;
                            case "following":
                                new UserControls.PeopleViewFlyout(new ViewModels.PeopleModel(id, ViewModels.UsersViewerType.Following)).Show();
                                break;
                            case "followers":
                                new UserControls.PeopleViewFlyout(new ViewModels.PeopleModel(id, ViewModels.UsersViewerType.Followers)).Show();
                                break;
                            case "likes":
                                new UserControls.PeopleViewFlyout(new ViewModels.PeopleModel(id, ViewModels.UsersViewerType.Likes)).Show();
                                break;
                            case "revines":
                                new UserControls.PeopleViewFlyout(new ViewModels.PeopleModel(id, ViewModels.UsersViewerType.Revines)).Show();
                                break;
                            case "comments":
                                {
                                    // Reply mode is a plain substring test against the whole
                                    // query.
                                    var hasReply = args.Uri.Query.Contains("reply=true");

                                    new UserControls.CommentFlyout(new CommentModel(id), hasReply).Show();
                                }
                                break;
                            default:
                                Exit();
                                return;
                        }
                    }
                    else
                    {
                        Exit();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any routing exception is shown to the user, and the tracking call and window
                // activation below still run afterwards.
                MessageBox.Show(ex.Message, "Protocol Navigation Error");
            }

            // Reports the URI host as the view name for analytics.
            EasyTracker.GetTracker().SendView(args.Uri.Host);
            Window.Current.Activate();
        }

        private void OnNavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Turns a navigation failure into an exception that names the page type, so it
            // surfaces as an unhandled exception.
            throw new Exception("Failed to load Page " + e.SourcePageType.FullName);
        }

        private void OnSuspending(object sender, SuspendingEventArgs e)
        {
            // The deferral is completed right away, because nothing is saved while the app
            // suspends.
            var deferral = e.SuspendingOperation.GetDeferral();

            deferral.Complete();
        }
    }
}
