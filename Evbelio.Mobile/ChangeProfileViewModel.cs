/*
 * Holds five flags for a profile-change screen, each exposed as a property whose setter stores the
 * value in a private field and then raises PropertyChanged with the property's name so bound views
 * refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evbelio.Mobile
{
    internal class ChangeProfileViewModel : INotifyPropertyChanged
    {
        public bool IsProcessingRequest
        {
            get
            {
                return ProcRequest;
            }
            // Raises the event on every assignment, even when the new value equals the old one;
            // the other four setters work the same way.
            set
            {
                ProcRequest = value;
                OnPropertyChanged("IsProcessingRequest");
            }
        }

        public bool IsPhoneError
        {
            get
            {
                return PhoneError;
            }
            set
            {
                PhoneError = value;
                OnPropertyChanged("IsPhoneError");
            }
        }

        public bool IsNameError
        {
            get
            {
                return NameError;
            }
            set
            {
                NameError = value;
                OnPropertyChanged("IsNameError");
            }
        }

        public bool IsPasswordError
        {
            get
            {
                return PasswordError;
            }
            set
            {
                PasswordError = value;
                OnPropertyChanged("IsPasswordError");
            }
        }

        public bool IsSignUpSuccess
        {
            get
            {
                return SignUpSuccess;
            }
            set
            {
                SignUpSuccess = value;
                OnPropertyChanged("IsSignUpSuccess");
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing fields, all false until set, read and written only through the matching
        /// properties.
        /// </summary>
        bool ProcRequest, NameError, PhoneError, PasswordError, SignUpSuccess;

        /// <summary>
        /// Callers pass the name explicitly; if it is omitted, CallerMemberName fills in the
        /// calling member's name.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Skips raising when no handler is subscribed, since invoking a null delegate would
            // throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
