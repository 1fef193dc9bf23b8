/*
 * Shows a dimmed, window-sized overlay holding a spinning progress ring and a status line, placed
 * in a popup. Start builds and opens it and returns the instance; UpdateBusyStatus changes the
 * text and Close hides the popup, so both need the instance that Start returned.
 */
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;

namespace Calsania.WinRT.Common
{
    /// <summary>
    /// A full-window overlay with a progress ring and a status line.
    /// </summary>
    public class BusyIndicator
    {
        private Popup popup;
        private TextBlock statusText;

        public static BusyIndicator Start(bool isLightDismissEnabled, string status)
        {
            var indicator = new BusyIndicator();
            indicator.statusText = new TextBlock
            {
                Text = status,
                Foreground = new SolidColorBrush(Colors.White),
                HorizontalAlignment = HorizontalAlignment.Center
            };

            var panel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            panel.Children.Add(new ProgressRing { IsActive = true, Width = 60, Height = 60, Foreground = new SolidColorBrush(Colors.White) });
            panel.Children.Add(indicator.statusText);

            // Sized from the window bounds at the moment Start runs, so the overlay does not
            // follow a later resize.
            var overlay = new Grid
            {
                Width = Window.Current.Bounds.Width,
                Height = Window.Current.Bounds.Height,
                Background = new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0))
            };
            overlay.Children.Add(panel);
            // With light dismiss, tapping anywhere on the overlay closes it, the ring and text
            // included, since taps on them bubble up to the grid.
            if (isLightDismissEnabled)
            {
                overlay.Tapped += (sender, e) => indicator.Close();
            }

            indicator.popup = new Popup { Child = overlay };
            indicator.popup.IsOpen = true;
            return indicator;
        }

        public void UpdateBusyStatus(string status)
        {
            statusText.Text = status;
        }

        public void Close()
        {
            popup.IsOpen = false;
        }
    }
}
