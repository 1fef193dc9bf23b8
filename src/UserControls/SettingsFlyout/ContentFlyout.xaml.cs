/*
 * Shows a settings flyout bound to a user profile and keeps two of its flags, post privacy and
 * sensitive content, in step with the service through App.vineClient. Each toggle handler compares
 * the switch with the profile value and asks for confirmation where needed. It then calls the
 * service and writes the new value into the profile only after the call returns. When the user
 * cancels or the call throws, the switch is flipped back, which raises Toggled again. Because the
 * profile still holds the old value, that second call finds no difference and does nothing.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Calsania.WinRT.API.Models;

namespace Calsania.WinRT.UserControls.SettingsFlyout
{
    public sealed partial class ContentFlyout : FlyoutWindow
    {
        public ContentFlyout(UserProfile user)
        {
            this.InitializeComponent();
            // The given profile becomes the DataContext, which both handlers cast back to
            // UserProfile to read and write the flags.
            this.DataContext = user;
        }

        async void privacyToggle_Toggled(object sender, RoutedEventArgs e)
        {
            var sending = sender as Windows.UI.Xaml.Controls.ToggleSwitch;
            // The handler acts only when the switch differs from the stored flag, so the flips
            // that revert the switch below do not open a second dialog.
            if ((this.DataContext as UserProfile).@private != sending.IsOn)
            {
                if (sending.IsOn)
                {
                    MessageDialog info = new MessageDialog("You're about to protect your posts.  Only your followers will be able to view your posts.", "Protect my posts");
                    info.Commands.Add(new UICommand("Protect", async (ui) =>
                    {
                        try
                        {
                            // The profile flag is set only after the update call succeeds, so a
                            // call that throws leaves the profile at its old value.
                            await App.vineClient.UpdateUserProfile(@private: true);
                            (this.DataContext as UserProfile).@private = sending.IsOn;
                        }
                        catch (Exception ex)
                        {
                            // The user's flip is undone so that the switch again matches the
                            // unchanged profile.
                            sending.IsOn = !sending.IsOn;
                        }
                    }));
                    info.Commands.Add(new UICommand("Cancel", ui => sending.IsOn = !sending.IsOn));
                    // Index 0 is the confirming command, and cancel index 1 sends a dismissed
                    // dialog to Cancel, which flips the switch back just as pressing it would.
                    info.DefaultCommandIndex=0;
                    info.CancelCommandIndex = 1;
                    await info.ShowAsync();
                }
                else
                {
                    MessageDialog info = new MessageDialog("You're about to unprotect your posts.  All of your posts will be publicly visible and shareable.", "Unprotect my posts");
                    info.Commands.Add(new UICommand("Unprotect", async (ui) => 
                    { try
                        {
                            // This mirrors the protect branch: the profile changes only after the
                            // service accepts the change.
                            await App.vineClient.UpdateUserProfile(@private: false); 
                            (this.DataContext as UserProfile).@private = sending.IsOn; 
                        }
                        catch(Exception ex)
                        {
                            sending.IsOn = !sending.IsOn;
                        } }));
                    info.Commands.Add(new UICommand("Cancel", ui => sending.IsOn = !sending.IsOn));
                    info.DefaultCommandIndex = 0;
                    info.CancelCommandIndex = 1;
                    await info.ShowAsync();
                }
            }
        }

        async void explicitToggle_Toggled(object sender, RoutedEventArgs e)
        {
            var sending = sender as Windows.UI.Xaml.Controls.ToggleSwitch;
            // The same guard as in the privacy handler stops the reverting flips from re-entering
            // this logic.
            if ((this.DataContext as UserProfile).explicitContent != sending.IsOn)
            {
                if (sending.IsOn)
                {
                    MessageDialog info = new MessageDialog("Please confirm that you want to mark your posts as sensitive.", "Sensitive posts");
                    info.Commands.Add(new UICommand("Mark", async (ui) => {
                        try
                        {
                            await App.vineClient.ExplicitToggle(true);
                            (this.DataContext as UserProfile).explicitContent = sending.IsOn;
                        }
                        catch (Exception ex)
                        {
                            sending.IsOn = !sending.IsOn;
                        } 
                    }));
                    info.Commands.Add(new UICommand("Cancel", ui => sending.IsOn = !sending.IsOn));
                    info.DefaultCommandIndex = 0;
                    info.CancelCommandIndex = 1;
                    await info.ShowAsync();
                }
                else
                {
                    // Turning sensitive marking off asks for no confirmation, so the service is
                    // called at once.
                    try
                    {
                        await App.vineClient.ExplicitToggle(false);
                        (this.DataContext as UserProfile).explicitContent = sending.IsOn;
                    }
                    catch (Exception ex)
                    {
                        // If the call throws, the switch returns to on, matching the profile flag
                        // that was never changed.
                        sending.IsOn = !sending.IsOn;
                    }
                }
                
            }
        }
    }
}
