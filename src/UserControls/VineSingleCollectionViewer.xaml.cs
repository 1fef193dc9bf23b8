/*
 * A list-based viewer built on VineCollectionViewer that shows an in-template error panel, applies
 * a padding setting to both its list and the list's vertical scrollbar, and removes deleted
 * records from its bound collection. A ListPadding change sets ListViewPadding at once but finds
 * the scrollbar only after the list view has loaded.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace Calsania.WinRT.UserControls
{
    public partial class VineSingleCollectionViewer : VineCollectionViewer
    {
        public VineSingleCollectionViewer()
        {
            this.InitializeComponent();
        }

        public void ShowError(string msg)
        {
            // The template must contain elements named errorView and errorMsg for this lookup to
            // succeed.
            var errorView = this.GetVisualDescendents().FirstOrDefault(p => p.Name == "errorView");
            var txt = errorView.FindVisualChild("errorMsg") as TextBlock;
            errorView.Visibility = Visibility.Visible;
            txt.Text = msg;
        }

        #region ListPadding dependency property

        public static readonly DependencyProperty ListPaddingProperty =
            DependencyProperty.Register("ListPadding", typeof(Thickness),
                typeof(VineSingleCollectionViewer), new PropertyMetadata(new Thickness(0), listPaddingCallback));

        public Thickness ListPadding
        {
            get { return (Thickness)GetValue(ListPaddingProperty); }
            set { SetValue(ListPaddingProperty, value); }
        }

        static void listPaddingCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as VineSingleCollectionViewer;
            var vineTimelineList = viewer.TheListView;
            viewer.ListViewPadding = (Thickness)e.NewValue;

            RoutedEventHandler setScrollBarMargin = null;
            // The handler is declared before it is assigned so the lambda can unsubscribe itself
            // and run once per padding change.
            setScrollBarMargin = (sender1, e1) =>
            {
                vineTimelineList.Loaded -= setScrollBarMargin;
                // find scrollbar and ajust for padding
                var scrollViewer = vineTimelineList.GetVisualDescendents<ScrollViewer>(true).First();

                var scrollbar = scrollViewer.GetVisualDescendents<ScrollBar>(true)
                    .First(p => p.Orientation == Orientation.Vertical);

                // Matching margin insets the scrollbar like the content; a top padding of 50 moves
                // the scrollbar down 50.
                scrollbar.Margin = (Thickness)e.NewValue;
            };
            if (vineTimelineList.IsLoaded)
                setScrollBarMargin(null, null);
            else
                vineTimelineList.Loaded += setScrollBarMargin;
        }

        #endregion

        private void VineViewer_VineDeleted(object sender, EventArgs e)
        {
            // Removal works only when ItemsSource is an ObservableCollection<VineRecord>, whose
            // change notification updates the list.
            var col = ItemsSource as ObservableCollection<VineRecord>;
            col.Remove(sender as VineRecord);
        }
    }
}
