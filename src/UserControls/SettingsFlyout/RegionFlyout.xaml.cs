/*
 * Lets the user pick an edition from a list and makes it the current one. The edition is marked
 * current locally before the service is asked to switch, and the old marks are restored if that
 * request throws.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Calsania.WinRT.UserControls.SettingsFlyout;
using Calsania.WinRT.API.Models;

namespace Calsania.WinRT.UserControls.SettingsFlyout
{
    public sealed partial class RegionFlyout : FlyoutWindow
    {
        public RegionFlyout()
        {
            this.InitializeComponent();
            this.DataContext = new ViewModels.RegionModel();
        }

        async void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var editions = (this.DataContext as ViewModels.RegionModel).Editions;
            // A selection change that only removes items has nothing to switch to.
            if (e.AddedItems.Count == 0)
                return;
            var newSelection = e.AddedItems[0] as Edition;

            // Picking the edition already marked current changes nothing. Any other pick needs
            // Editions to hold an edition marked current, since First throws when none matches.
            if(newSelection.isCurrent==false) //Because they've just gotten to the region page.
            {
                //Switch the current edition to a new one.
                var oldEdition = editions.First(p => p.isCurrent == true);
                // The flags are swapped before the awaited call, so the list shows the new choice
                // while the request runs.
                oldEdition.isCurrent = false;
                newSelection.isCurrent = true;

                try
                {
                    //inside a try block in case of an exception.
                    await App.vineClient.UpdateEdition(newSelection.editionId);
                }
                catch
                {
                    //if an exception occurs, revert the values.
                    oldEdition.isCurrent = true;
                    newSelection.isCurrent = false;
                    // The exception is rethrown after the flags are restored, so it propagates out
                    // of this async void handler.
                    throw;
                }
            }
        }
    }
}
