/*
 * Hands a page its saved state: leaving the page builds a fresh dictionary for SaveState handlers
 * to fill, and the next arrival passes that same dictionary to LoadState handlers along with the
 * navigation parameter.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Calsania.WinRT.Common
{
    /// <summary>
    /// Raises LoadState and SaveState for a page as it is navigated to and from.
    /// </summary>
    public class NavigationHelper
    {
        private Dictionary<string, object> pageState;

        public event EventHandler<LoadStateEventArgs> LoadState;

        public event EventHandler<SaveStateEventArgs> SaveState;

        public NavigationHelper(Page page)
        {
        }

        /// <summary>
        /// Before any OnNavigatedFrom has run, pageState is still null, so handlers get a null
        /// PageState.
        /// </summary>
        public void OnNavigatedTo(NavigationEventArgs e)
        {
            if (LoadState != null)
            {
                LoadState(this, new LoadStateEventArgs(e.Parameter, pageState));
            }
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            pageState = new Dictionary<string, object>();
            if (SaveState != null)
            {
                SaveState(this, new SaveStateEventArgs(pageState));
            }
        }
    }
}
