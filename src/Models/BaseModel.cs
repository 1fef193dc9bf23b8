/*
 * Base for bindable models: raises PropertyChanged for a named property and supplies a shared
 * IsLoading flag that notifies on change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Calsania.WinRT.Models
{
    public class BaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is passed; with no
        /// subscribers the event is null and nothing is raised.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }
    }
}
