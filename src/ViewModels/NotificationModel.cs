/*
 * Pages a user's notifications into a list that the UI can grow on demand. The constructor seeds a
 * paging cursor and builds the collection with a has-more check and a loader. Each load fetches
 * one page, appends its records and replaces the cursor with the response, so the next load
 * resumes where the last one stopped.
 */
using System;
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Models;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.CompilerServices;
using Windows.UI.Xaml.Data;
using Windows.Foundation;

namespace Calsania.WinRT.ViewModels
{
    public class NotificationModel : BaseModel
    {
        #region public vars/properties

        /// <summary>
        /// Stores info about wether there are more items to be loaded
        /// </summary>
        public Notifications currentNotifications { get; set; }

        /// <summary>
        /// Stores the actual observable list of notifications (added to be scrolled down)
        /// </summary>
        public IncrementalObservableCollection<Notification> NotificationRecords { get; set; }

        #endregion

        #region constructor

        /// <summary>
        /// Constructor - creates instance
        /// </summary>
        public NotificationModel()
            : base()
        {
            // The -1 values are sent as page and anchor on the first request, and a non-null
            // nextPage lets the has-more check allow that first load.
            currentNotifications = new Notifications() { nextPage = -1, anchor = -1 };
            NotificationRecords = new IncrementalObservableCollection<Notification>(() => currentNotifications.nextPage != null, async count =>
                {
                    IsLoading = true;
                    // Always asks for 20 records regardless of count; the response becomes the new
                    // cursor, so a null nextPage in it makes the has-more check return false.
                    currentNotifications = await App.vineClient.GetNotifications((int)currentNotifications.nextPage, currentNotifications.anchor, 20);
                    for (var i = 0; i < currentNotifications.records.Count; i++)
                    {
                        NotificationRecords.Add(currentNotifications.records[i]);
                    }
                    IsLoading = false;
                    return new LoadMoreItemsResult
                        {
                            Count = (uint)currentNotifications.records.Count
                        };
                });

        }

        #endregion
    }
}
