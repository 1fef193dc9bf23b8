// Stand-in for WinRT XAML Toolkit's InputDialog (no package serves it for this framework):
// asks for one line of text in a ContentDialog and returns it, or null when cancelled.
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;

namespace WinRTXamlToolkit.Controls
{
    public class InputDialog : Control
    {
        public async Task<string> ShowAsync(string title, string text, params string[] buttonTexts)
        {
            var input = new TextBox();
            var content = new StackPanel();
            content.Children.Add(new TextBlock { Text = text });
            content.Children.Add(input);
            var dialog = new ContentDialog
            {
                Title = title,
                Content = content,
                Background = Background,
                PrimaryButtonText = buttonTexts.Length > 0 ? buttonTexts[0] : "OK",
                SecondaryButtonText = "Cancel"
            };
            ContentDialogResult result = await dialog.ShowAsync();
            return result == ContentDialogResult.Primary ? input.Text : null;
        }
    }
}
