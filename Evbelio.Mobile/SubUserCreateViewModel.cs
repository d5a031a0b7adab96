/*
 * Holds the sub-account creation screen's state and tells bound views of changes. Switching the
 * mode on or off also makes views re-read the new-account opacity, which is worked out from the
 * mode rather than stored.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evbelio.Mobile
{
    class SubUserCreateViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged ?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        private bool isSubUserModeEnabled;
        public bool IsSubUserModeEnabled
        {
            set{
                isSubUserModeEnabled = value;
                OnPropertyChanged(nameof(IsSubUserModeEnabled));
                // Assigning here only raises a change for NewUserOpacity. The 0 is discarded, and
                // the getter then reports 1 or 0.5 from the field set above.
                NewUserOpacity = 0;
            }
            get
            {
                return isSubUserModeEnabled;
            }
        }

        private string subUserName = string.Empty;
        public string SubUserName
        {
            get { return subUserName; }
            set
            {
                subUserName = value;
                OnPropertyChanged(nameof(SubUserName));
            }
        }
        /// <summary>
        /// No backing field: with the mode on it reads 1 (full), with it off 0.5 (half faded).
        /// </summary>
        public double NewUserOpacity
        {
            set
            {
                OnPropertyChanged(nameof(NewUserOpacity));
            }
            get {

                if (isSubUserModeEnabled)
                {
                    return 1;
                }
                else
                {
                    return 0.5;
                }
            }
        }
    }
}
