/*
 * Loads an explore web page into a WebView and manages a two-tab search panel for people and tags.
 * On load the page is fetched, parsed with HtmlAgilityPack and given an injected script that sends
 * every link click back through ScriptNotify. The document is then saved back to a string, its
 * protocol-relative script and CDN addresses are made https, and the result goes to
 * NavigateToString. The two VineSearchList panels are created lazily on the first search-box
 * focus. The placeholder text records which tab is current, and every query change reaches both
 * lists.
 */
using Calsania.WinRT.Helpers;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using System.Linq;
using Windows.Storage;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.API;
using HtmlAgilityPack;
using System.IO;
using Windows.UI.Core;

namespace Calsania.WinRT.UserControls
{
    /// <summary>
    /// Displays the explore songs/channels/featured users.
    /// </summary>
    public sealed partial class ExploreFrame : Grid, IComponentConnector
    {
        
        /// <summary>
        /// Both lists stay null until searchBox_GotFocus first builds them; the tag list is built
        /// with true and the people list with false.
        /// </summary>
        VineSearchList peopleTab;
        VineSearchList tagTab;

        public ExploreFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The value is the href that the injected script passed to window.external.notify, so the
        /// WebView never follows the link itself.
        /// </summary>
        private void exploreWebBrowser_ScriptNotify(object sender, NotifyEventArgs e)
        {
            string toSend = e.Value;
            if(toSend != null)
            {
                var uri = new Uri(toSend);
                ProtocolNavigationHelper.OpenUri(uri);
            }
        }

        private async void ExploreFrame_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
               
                exploreWebBrowser.Focus(FocusState.Programmatic);
                // The spinner is cleared in the finally block, so it stops whether loading
                // succeeds or fails.
                webBrowserProgress.IsActive = true;
                using (HttpClient httpClient = new HttpClient())
                {
                    string exploreHtml = await httpClient.GetStringAsync(
                                "https://vine.co/explore/v2"
                    );

                    HtmlDocument doc = new HtmlDocument();
                    // These three options are switched off so the parser keeps the served markup
                    // as it is rather than checking, closing or re-nesting tags.
                    doc.OptionCheckSyntax = false;
                    doc.OptionAutoCloseOnEnd = false;
                    doc.OptionFixNestedTags = false;
                    doc.LoadHtml(exploreHtml);

                    // First throws if the document has no html or body element; the catch below
                    // reports that like any other load failure.
                    HtmlNode body = doc.DocumentNode.ChildNodes
                        .First(p => p.Name == "html").ChildNodes
                            .First(p => p.Name == "body");

                    /*Change all url links to use an external handler*/
                    body.AddScriptNode(doc, "$(document).ready(function(){$('a').click(function(){var e=$(this).attr('href');window.external.notify(e);return false})})");

                    // Holds the saved document so it can be read back as one string for
                    // NavigateToString.
                    MemoryStream memorystream = new MemoryStream();

                    /*Save the new html and load it into the webview*/
                    doc.Save(memorystream);
                    // Rewinds after Save, which leaves the position at the end; without this
                    // ReadToEndAsync would return an empty string.
                    memorystream.Position = 0;
                    StreamReader reader = new System.IO.StreamReader(memorystream);
                    string containerhtml = await reader.ReadToEndAsync();
                    // A page loaded from a string has no scheme for "//host" references to
                    // inherit, so these two prefixes are given an explicit https scheme.
                    containerhtml =
                        containerhtml.Replace("src=\"//ajax.googleapis.com/ajax/libs", "src=\"https://ajax.googleapis.com/ajax/libs").
                        Replace("//d3422saexnbpnl.cloudfront.net", "https://d3422saexnbpnl.cloudfront.net");
                    exploreWebBrowser.NavigateToString(containerhtml);
                }

            }
            catch (Exception ex)
            {
                // Any failure in fetching, parsing, saving or navigating ends up here and is shown
                // to the user.
                MessageBox.Show(ex.Message, "Couldn't load explore");
            }
            finally
            {
                webBrowserProgress.IsActive = false;
            }
        }

        private void peopleSearchTab_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // If the placeholder already reads "Search people", the people tab is current and the
            // images and content are left alone.
            if(searchBox.PlaceholderText != "Search people")
            {
                searchBox.PlaceholderText = "Search people";
                peopleSearchTab.Source = new BitmapImage(new Uri("ms-appx:///Assets/Buttons/PeopleTabOn.png"));
                tagSearchTab.Source = new BitmapImage(new Uri("ms-appx:///Assets/Buttons/TagsTabOff.png"));
                currentSearchTab.Content = peopleTab;
            }         
        }

        private void tagSearchTab_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Works the same way as the people tab, keyed on the "Search tags" placeholder.
            if (searchBox.PlaceholderText != "Search tags")
            {
                searchBox.PlaceholderText = "Search tags";
                peopleSearchTab.Source = new BitmapImage(new Uri("ms-appx:///Assets/Buttons/PeopleTabOff.png"));
                tagSearchTab.Source = new BitmapImage(new Uri("ms-appx:///Assets/Buttons/TagsTabOn.png"));
                currentSearchTab.Content = tagTab;
            }
            
        }

        private void searchBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Setup runs only while the panel is collapsed, so refocusing an open search box does
            // not reset the current tab.
            if (searchGrid.Visibility == Windows.UI.Xaml.Visibility.Collapsed)
            {
             
                if (tagTab == null)
                {
                    tagTab = new VineSearchList(true);
                }

                if (peopleTab == null)
                {
                    peopleTab = new VineSearchList(false);
                }

                cancelButton.Visibility = Visibility.Visible;
                searchGrid.Visibility = Visibility.Visible;

                // Selects the people tab by default. After a cancel the placeholder is "Search
                // people or tags", so the check in that handler passes.
                peopleSearchTab_Tapped(null, null);
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Resetting the placeholder makes the next focus select the people tab again. The
            // lists and their results are kept, only hidden.
            searchBox.PlaceholderText = "Search people or tags";
            cancelButton.Visibility = Visibility.Collapsed;
            searchGrid.Visibility = Visibility.Collapsed;
        }

        private void searchBox_QueryChanged(SearchBox sender, SearchBoxQueryChangedEventArgs args)
        {
            // Both lists are searched on every change, so switching tabs shows results for the
            // current text without a new query.
            tagTab.Search(args.QueryText);
            peopleTab.Search(args.QueryText);
        }
    }


}
