/*
 * Shows a system message dialog with OK, OK/Cancel or Yes/No buttons and maps the pressed button
 * back to a MessageBoxResult. Each command's Id is the result's integer value, which ShowAsync
 * casts back; Show is the fire-and-forget form with a single OK button.
 */
using System;
using System.Threading.Tasks;
using Windows.UI.Popups;

namespace Calsania.WinRT.Helpers
{
    public enum MessageBoxButton
    {
        OK,
        OKCancel,
        YesNo
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }

    public static class MessageBox
    {
        public static void Show(string message, string title = "")
        {
            _ = ShowAsync(message, title, MessageBoxButton.OK);
        }

        public static async Task<MessageBoxResult> ShowAsync(string message, string title, MessageBoxButton button)
        {
            var dialog = new MessageDialog(message, title);
            switch (button)
            {
                case MessageBoxButton.OK:
                    dialog.Commands.Add(new UICommand("OK", null, (int)MessageBoxResult.OK));
                    break;
                case MessageBoxButton.OKCancel:
                    dialog.Commands.Add(new UICommand("OK", null, (int)MessageBoxResult.OK));
                    dialog.Commands.Add(new UICommand("Cancel", null, (int)MessageBoxResult.Cancel));
                    break;
                case MessageBoxButton.YesNo:
                    dialog.Commands.Add(new UICommand("Yes", null, (int)MessageBoxResult.Yes));
                    dialog.Commands.Add(new UICommand("No", null, (int)MessageBoxResult.No));
                    break;
            }
            // The last button added is the one chosen by Escape: Cancel for OKCancel, No for
            // YesNo, and OK when it is the only button.
            dialog.CancelCommandIndex = (uint)dialog.Commands.Count - 1;

            IUICommand command = await dialog.ShowAsync();
            // A null command gives None instead of a cast.
            return command == null ? MessageBoxResult.None : (MessageBoxResult)(int)command.Id;
        }
    }
}
