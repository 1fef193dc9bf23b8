/*
 * A templated ContentControl that shows itself inside a Popup docked to the right edge of the
 * current window at full window height. Show creates and positions the popup, follows window
 * resizes and the on-screen keyboard to adjust position and height, and then opens it. Close, the
 * template's back button and a HelperEvents.FlyoutCloseRequested broadcast each set IsOpen to
 * false and call HelperEvents.CloseFlyout. The popup field is null until Show runs, so Show must
 * come before any of these close paths. Handlers added in Loaded and Show are removed in Unloaded.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Calsania.WinRT.Helpers;
using Windows.UI;
using Windows.UI.ViewManagement;
using Windows.UI.Core;
using Windows.UI.Xaml.Media.Animation;

namespace Calsania.WinRT.UserControls
{
    public class FlyoutWindow : ContentControl
    {
        /// <summary>
        /// Defaults are the title "Flyout Window", a collapsed option button, no header background
        /// and a white header foreground; no property has a change callback.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FlyoutWindow), new PropertyMetadata("Flyout Window", null));
        public static readonly DependencyProperty OptionButtonVisibilityProperty = DependencyProperty.Register("OptionButtonVisibility", typeof(Visibility), typeof(FlyoutWindow), new PropertyMetadata(Visibility.Collapsed, null));
        public static readonly DependencyProperty HeaderBackgroundBrushProperty = DependencyProperty.Register("HeaderBackgroundBrush", typeof(SolidColorBrush), typeof(FlyoutWindow), new PropertyMetadata(null, null));
        public static readonly DependencyProperty HeaderForegroundBrushProperty = DependencyProperty.Register("HeaderForegroundBrush", typeof(SolidColorBrush), typeof(FlyoutWindow), new PropertyMetadata(new SolidColorBrush(Colors.White), null));
        /// <summary>
        /// Created by Show; it stays null until Show runs.
        /// </summary>
        private Popup popup;
        /// <summary>
        /// The keyboard handlers are kept in fields so that Unloaded can remove the same delegate
        /// instances that Show added.
        /// </summary>
        private TypedEventHandler<InputPane, InputPaneVisibilityEventArgs> inputPaneShowing;
        private TypedEventHandler<InputPane, InputPaneVisibilityEventArgs> inputPaneHiding;

        public FlyoutWindow()
        {
            // Makes the control use the default style that targets FlyoutWindow, which supplies
            // the template parts read in OnApplyTemplate.
            this.DefaultStyleKey = typeof(FlyoutWindow);
            this.Loaded += FlyoutWindow_Loaded;
            this.Unloaded += FlyoutWindow_Unloaded;
        }

        public void Close()
        {
            this.popup.IsOpen = false;
            HelperEvents.CloseFlyout();
        }

        /// <summary>
        /// Subscribed through HelperEvents while the control is loaded, which lets other code close
        /// the open flyout.
        /// </summary>
        private void FlyoutCloseRequested(object sender, EventArgs e)
        {
            this.Close();
            HelperEvents.CloseFlyout();
        }

        public event RoutedEventHandler BackButtonClick;

        public event RoutedEventHandler OptionButtonClick;

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The back and option buttons are optional template parts. Each button receives the
            // event's delegate as it stands at this moment, so handlers subscribed to
            // BackButtonClick or OptionButtonClick later are not attached to the button.
            Button backButton = base.GetTemplateChild("PART_BackButton") as Button;
            if (backButton != null)
            {
                backButton.Click += this.BackButtonClick;
            }
            Button optionButton = base.GetTemplateChild("PART_OptionButton") as Button;
            if (optionButton != null)
            {
                optionButton.Click += this.OptionButtonClick;
            }
            // Unlike the buttons, the ScrollViewer part is used without a null check. Its entrance
            // transition slides the content in from 100 pixels to the right.
            ScrollViewer scrollViewer = base.GetTemplateChild("ScrollViewer") as ScrollViewer;
            scrollViewer.Transitions = new TransitionCollection { 
                new EntranceThemeTransition { FromHorizontalOffset=100 }
            };
        }

        public string Title
        {
            get
            {
                return (string)this.GetValue(TitleProperty);
            }
            set
            {
                this.SetValue(TitleProperty, value);
            }
        }

        public Visibility OptionButtonVisibility
        {
            get
            {
                return (Visibility)this.GetValue(OptionButtonVisibilityProperty);
            }
            set
            {
                this.SetValue(OptionButtonVisibilityProperty, value);
            }
        }

        public SolidColorBrush HeaderBackgroundBrush
        {
            get
            {
                return (SolidColorBrush)this.GetValue(HeaderBackgroundBrushProperty);
            }
            set
            {
                this.SetValue(HeaderBackgroundBrushProperty, value);
            }
        }

        public SolidColorBrush HeaderForegroundBrush
        {
            get
            {
                return (SolidColorBrush)this.GetValue(HeaderForegroundBrushProperty);
            }
            set
            {
                this.SetValue(HeaderForegroundBrushProperty, value);
            }
        }

        public void Show()
        {
            this.popup = new Popup();
            this.popup.ChildTransitions = new TransitionCollection { 
                new PaneThemeTransition()
            };
            Window.Current.SizeChanged += Current_SizeChanged;
            this.popup.IsLightDismissEnabled = false;
            // The control's Width sizes the popup and fixes its left edge, so Width must be set
            // before Show is called.
            this.popup.Width = base.Width;
            this.popup.Height = Window.Current.Bounds.Height;
            this.BackButtonClick += control_BackButtonClick;
            base.Height = Window.Current.Bounds.Height;
            this.popup.Child = this;

            // Setting left to the window width minus the flyout width docks the flyout to the
            // right edge; for example, a 1366-wide window and a 400-wide flyout give a left of
            // 966.
            this.popup.SetValue(Canvas.LeftProperty, Window.Current.Bounds.Width - base.Width);
            this.popup.SetValue(Canvas.TopProperty, 0);

            // Shared by both keyboard handlers, so hiding adds back exactly the height that the
            // last showing removed.
            int flyoutOffset = 0;


            inputPaneShowing = delegate(InputPane s, InputPaneVisibilityEventArgs args)
            {
                // Example: a 768-high popup with a keyboard covering 300 shrinks to 468, and it
                // returns to 768 when the keyboard hides.
                flyoutOffset = (int)args.OccludedRect.Height;
                this.popup.Height = this.popup.Height - flyoutOffset;
            };
            InputPane.GetForCurrentView().Showing += inputPaneShowing;

            inputPaneHiding = delegate(InputPane s, InputPaneVisibilityEventArgs args)
            {
                this.popup.Height = this.popup.Height + flyoutOffset;
            };
            InputPane.GetForCurrentView().Hiding += inputPaneHiding;

            this.popup.IsOpen = true;
            HelperEvents.OpenFlyout();
        }

        private void control_BackButtonClick(object sender, object e)
        {
            this.popup.IsOpen = false;
            HelperEvents.CloseFlyout();
        }

        /// <summary>
        /// Updates the control's Height and the popup's left edge to the new window size, so the
        /// flyout stays full height and docked to the right.
        /// </summary>
        private void Current_SizeChanged(object sender, WindowSizeChangedEventArgs e)
        {
            base.Height = e.Size.Height;
            this.popup.SetValue(Canvas.LeftProperty, e.Size.Width - base.Width);
        }

        private void FlyoutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            HelperEvents.FlyoutCloseRequested += FlyoutCloseRequested;
        }

        /// <summary>
        /// Detaches the handlers added in Loaded and Show. The stored delegate fields let the
        /// InputPane unsubscriptions remove the same instances that were added.
        /// </summary>
        private void FlyoutWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            HelperEvents.FlyoutCloseRequested -= FlyoutCloseRequested;
            Window.Current.SizeChanged -= Current_SizeChanged;
            InputPane.GetForCurrentView().Showing -= inputPaneShowing;
            InputPane.GetForCurrentView().Hiding -= inputPaneHiding;
        }
    }
}
