using Calsania.WinRT.Helpers;
using System;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;


namespace Calsania.WinRT.UserControls
{
    public sealed partial class NotificationFrame : UserControl
    {
        public static readonly DependencyProperty ListPaddingProperty =
            DependencyProperty.Register("ListPadding", typeof(Thickness), typeof(NotificationFrame),
                new PropertyMetadata(new Thickness(0), listPaddingCallback));

        public NotificationFrame()
        {
            this.InitializeComponent();
            this.DataContext = new ViewModels.NotificationModel();
        }

        public Thickness ListPadding {
            get
            {
                return (Thickness)GetValue(ListPaddingProperty);
            }
            set {
                SetValue(ListPaddingProperty, value);
            }
        }

        private static void listPaddingCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frame = d as NotificationFrame;
            frame.notificationList.Padding = (Thickness)e.NewValue;
            // Declared as null first so the lambda can refer to itself and unsubscribe, which
            // makes it run once.
            RoutedEventHandler setScrollBarMargin = null;
            setScrollBarMargin = (sender1, e1) =>
            {
                frame.notificationList.Loaded -= setScrollBarMargin;
                var scroller = frame.notificationList.GetVisualDescendents<ScrollViewer>(true).First();
                var verticalScrollBar = scroller.GetVisualDescendents<ScrollBar>(true).First(p => p.Orientation == Orientation.Vertical);
                verticalScrollBar.Margin = (Thickness)e.NewValue;
            };
            // A list that is already loaded will not raise Loaded again, so the margin is applied
            // at once.
            if (frame.notificationList.IsLoaded)
                setScrollBarMargin(null, null);
            else
                frame.notificationList.Loaded += setScrollBarMargin;
            
        }

        private void postButton_Click(object sender, RoutedEventArgs e)
        {
            var clickedItem = (sender as Button).Tag as API.Models.Notification;
            String uri = "vine://post/" + clickedItem.postId;
            Helpers.ProtocolNavigationHelper.OpenUri(new Uri(uri));
        }
    }
}
