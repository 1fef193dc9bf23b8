/*
 * Shows search results for either tags or users, passes each query to the SearchModel set as its
 * data context, and opens the result that is clicked.
 */
using Calsania.WinRT.ViewModels;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Calsania.WinRT.UserControls
{
    public sealed partial class VineSearchList : UserControl
    {
        public VineSearchList(bool isTags = false)
        {
            this.InitializeComponent();
            this.DataContext = new SearchModel(isTags);
        }

        public void Search(string query)
        {
            (this.DataContext as SearchModel).Search(query);
        }

        private void listView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e.ClickedItem is API.Models.TagRecord)
                Helpers.ProtocolNavigationHelper.OpenTag((e.ClickedItem as API.Models.TagRecord).tag.Remove(0, 1));
            else
                Helpers.ProtocolNavigationHelper.OpenProfile((e.ClickedItem as API.Models.UserRecord).userId.Value);
        }
    }
}
