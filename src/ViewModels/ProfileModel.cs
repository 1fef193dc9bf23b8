/*
 * Holds a user's profile and a pageable list of that user's posts for a profile view.
 * LoadViewModel fetches the profile and resets the timeline cursor. On the first call it builds
 * the incremental collection, whose loader pages records in and trims old ones; on later calls it
 * refills the existing collection with the first page directly. Loading flags and two events tell
 * the view about progress, the first page arriving and failures.
 */
using System;
using System.Linq;
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Models;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.CompilerServices;
using Windows.UI.Xaml.Data;
using Windows.Foundation;

namespace Calsania.WinRT.ViewModels
{
    public class ProfileModel : BaseModel
    {
        #region public events
        /// <summary>
        /// Raised with a null sender and null arguments when a timeline page fails to load.
        /// </summary>
        public event EventHandler ErrorLoading;

        /// <summary>
        /// Raised once the first page is in; the sender is the first record, or null when the page
        /// was empty.
        /// </summary>
        public event EventHandler VinesLoaded;
        #endregion

        #region private vars
        private UserProfile _user;
        private IncrementalObservableCollection<VineRecord> _vineUserTimeline;
        private IncrementalObservableCollection<VineRecord> _vineLikedTimeline;
        private bool _isProfileLoading = false;
        private bool _isAvatarUploading = false;
        #endregion

        #region public vars/properties
        public UserProfile User
        {
            get { return _user; }
            set { _user = value; this.NotifyPropertyChanged(); }
        }

        public IncrementalObservableCollection<VineRecord> VineUserTimeline
        {
            get { return _vineUserTimeline; }
            set { _vineUserTimeline = value; this.NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Last timeline response, used as the paging cursor: its nextPage and anchor feed the next
        /// request. Setting it raises no change notification.
        /// </summary>
        private VineTimeline _currentUserTimeline;
        public VineTimeline currentUserTimeline
        {
            get { return _currentUserTimeline; }
            set { _currentUserTimeline = value; }
        }

        public IncrementalObservableCollection<VineRecord> VineLikedTimeline
        {
            get { return _vineLikedTimeline; }
            set { _vineLikedTimeline = value; this.NotifyPropertyChanged(); }
        }

        private VineTimeline _currentLikedTimeline;
        public VineTimeline currentLikedTimeline
        {
            get { return _currentLikedTimeline; }
            set { _currentLikedTimeline = value; }
        }

        public bool IsProfileLoading
        {
            get { return _isProfileLoading; }
            set { _isProfileLoading = value; this.NotifyPropertyChanged(); }
        }

        public bool IsAvatarUploading
        {
            get { return _isAvatarUploading; }
            set { _isAvatarUploading = value; this.NotifyPropertyChanged(); }
        }
        #endregion

        #region constructor
        public ProfileModel()
        {

        }
        #endregion

        public async void LoadViewModel(long userId)
        {
            // The loading flag is raised only when no profile is shown yet, so a reload keeps the
            // current profile on screen without the indicator.
            if (User == null)
            {
                IsProfileLoading = true;
            }
            User = await App.vineClient.GetUserProfile(userId.ToString());
            IsProfileLoading = false;


            // Resets the cursor so the next fetch starts again from the first page.
            currentUserTimeline = new VineTimeline() { nextPage = -1 };
            if (VineUserTimeline == null)
            {
                // The loader captures the userId of the call that created the collection; later
                // calls take the else branch, which uses User.userId instead.
                VineUserTimeline = new IncrementalObservableCollection<VineRecord>(() => currentUserTimeline.nextPage != null, async count =>
                {
                    try
                    {
                        IsLoading = true;
                        // Saved before the cursor is replaced so the first-page test below still
                        // sees the -1 of a fresh cursor.
                        var nextPage = currentUserTimeline.nextPage;
                        currentUserTimeline = await App.vineClient.GetTimeline(userId, -1, "", false, false, false, false, true, (int)currentUserTimeline.nextPage, currentUserTimeline.anchor, size: 20, showRevines: true);

                        // Simple memory management
                        if (VineUserTimeline.Count >= 200)
                        {
                            // Once the list holds 200 or more items, the oldest 100 are dropped
                            // before appending: with 200 items and a 20-record page the list ends
                            // at 120.
                            for (var i = 0; i < 100; i++)
                            {
                                VineUserTimeline.RemoveAt(0);
                            }
                        }

                        for (var i = 0; i < currentUserTimeline.records.Count; i++)
                        {
                            VineUserTimeline.Add(currentUserTimeline.records[i]);
                        }

                        IsLoading = false;

                        // first page
                        if (nextPage == -1)
                        {
                            if (this.VinesLoaded != null)
                            {
                                this.VinesLoaded(VineUserTimeline.FirstOrDefault(), new EventArgs());
                            }
                        }

                        return new LoadMoreItemsResult
                            {
                                Count = (uint)currentUserTimeline.records.Count
                            };
                    }
                    catch
                    {
                        // On failure, a null nextPage makes the has-more check return false, the
                        // list is emptied and zero records are reported.
                        IsLoading = false;
                        if (this.ErrorLoading != null)
                        {
                            this.ErrorLoading(null, null);
                        }
                        currentUserTimeline.nextPage = null;
                        VineUserTimeline.Clear();
                        return new LoadMoreItemsResult
                            {
                                Count = 0
                            };
                    }

                });
            }
            else
            {
                // The collection already exists, so the first page is fetched here and replaces
                // its contents instead of waiting for the collection to request it.
                currentUserTimeline = await App.vineClient.GetTimeline(User.userId, -1, "", false, false, false, false, true, (int)currentUserTimeline.nextPage, currentUserTimeline.anchor, size: 20, showRevines: true);

                VineUserTimeline.Clear();
                for (var i = 0; i < currentUserTimeline.records.Count; i++)
                {
                    VineUserTimeline.Add(currentUserTimeline.records[i]);
                }

                if (this.VinesLoaded != null)
                {
                    this.VinesLoaded(VineUserTimeline.FirstOrDefault(), EventArgs.Empty);
                }
            }

        }
    }
}
