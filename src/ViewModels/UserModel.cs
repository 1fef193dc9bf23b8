/*
 * Holds one user profile for binding, together with a flag for an avatar upload in progress. Each
 * setter stores the value and raises a change notification under the property's name.
 */
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Models;

namespace Calsania.WinRT.ViewModels
{
    public class UserModel : BaseModel
    {
        private UserProfile _user;
        /// <summary>
        /// Gets or sets the User.
        /// </summary>
        public UserProfile User
        {
            get { return _user; }
            set
            {
                _user = value;
                NotifyPropertyChanged("User");
            }
        }

        private bool _isAvatarUploading;
        /// <summary>
        /// Gets or sets the IsAvatarUploading.
        /// </summary>
        public bool IsAvatarUploading
        {
            get { return _isAvatarUploading; }
            set
            {
                _isAvatarUploading = value;
                NotifyPropertyChanged("IsAvatarUploading");
            }
        }

        public UserModel(UserProfile user)
        {
            // Assigning through the property, not the field, raises the User change notification
            // at construction.
            User = user;
        }
    }
}
