/*
 * Hosts a vine timeline list for a profile whose ProfileModel comes from DataContext. On Loaded it
 * subscribes to the model's VinesLoaded event and to the list's Refresh event. A refresh shows the
 * loading state and reloads the model for the current user's id. When the vines load, the handler
 * clears that state and, if autoplay is on, plays the sender. ListPadding is only forwarded to the
 * timeline list.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.ViewModels;

namespace Calsania.WinRT.UserControls
{
    public sealed partial class PersonFrame
    {
        public static readonly DependencyProperty ListPaddingProperty =
            DependencyProperty.Register("ListPadding", typeof(Thickness), typeof(PersonFrame),
            new PropertyMetadata(new Thickness(0), listPaddingCallback));

        public PersonFrame()
        {
            InitializeComponent();
        }

        private void vM_VinesLoaded(object sender, EventArgs e)
        {
            vineTimelineList.SetIsLoading(false);
            if (App.mainViewModel.IsAutoPlay)
            {
                // The sender is taken as the record to play, since the event args carry nothing.
                var clickedItem = sender as VineRecord;
                vineTimelineList.Play(clickedItem);
            }
        }

        public Thickness ListPadding {
            get {
                return (Thickness)GetValue(ListPaddingProperty);
            }
            set {
                SetValue(ListPaddingProperty, value);
            }
        }

        private static void listPaddingCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frame = d as PersonFrame;
            frame.vineTimelineList.ListPadding = (Thickness)e.NewValue;
        }

        private void PersonFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already be a ProfileModel by the time Loaded fires, because both
            // handlers use it.
            var vM = DataContext as ProfileModel;
            vM.VinesLoaded += vM_VinesLoaded;
            vineTimelineList.Refresh += (s, args) =>
            {
                vineTimelineList.SetIsLoading(true);
                vM.LoadViewModel(vM.User.userId);
            };
        }
    }
}
