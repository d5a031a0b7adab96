/*
 * Each public property wraps one private field, and its setter writes the field before raising
 * PropertyChanged with the property's name, so a bound view reading the property in its handler
 * already sees the new value. Setters never compare old and new values, so assigning an unchanged
 * value still notifies.
 */
using Xamarin.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Evbelio;
using Evbelio.ServiceClient;

namespace Evbelio.Mobile
{
    internal class ChangeAdminPasswordViewModel : INotifyPropertyChanged
    { 
        /// <summary>
        /// Shown as the existing-password error text until PasswordErrorExistingText is set.
        /// </summary>
        public const string DefaultPasswordErrorText = "Must be 8-32 chars long; must have a number, upper/lower and special char";
        public const string WrongPasswordErrorText = "Unable to authenticate. Re-enter your password";
        private bool ProcRequest;
        private bool PasswordErrorNew;
        private bool PasswordErrorExisting;
        /// <summary>
        /// Starts as the default rule text, so the existing-password error has a message before any
        /// assignment.
        /// </summary>
        private string passwordErrorExistingText = DefaultPasswordErrorText;
        private bool isPageDisplayModeModal;
        private string title = string.Empty;

        public bool IsProcessingRequest
        {
            get { return ProcRequest; }
            // The name passed must match the property exactly, or bindings to it won't refresh.
            set { ProcRequest = value; OnPropertyChanged("IsProcessingRequest"); }
        }

        public bool IsPasswordErrorNew
        {
            get { return PasswordErrorNew; }
            set { PasswordErrorNew = value; OnPropertyChanged("IsPasswordErrorNew"); }
        }

        public bool IsPasswordErrorExisting
        {
            get { return PasswordErrorExisting; }
            set { PasswordErrorExisting = value; OnPropertyChanged("IsPasswordErrorExisting"); }
        }

        public string PasswordErrorExistingText
        {
            get { return passwordErrorExistingText; }
            set { passwordErrorExistingText = value; OnPropertyChanged("PasswordErrorExistingText"); }
        }

        public bool PageDisplayModeModal
        {
            get { return isPageDisplayModeModal; }
            set { isPageDisplayModeModal = value; OnPropertyChanged("PageDisplayModeModal"); }
        }

        public string PageTitle
        {
            get { return title; }
            set { title = value; OnPropertyChanged("PageTitle"); }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When called from a setter without an argument, CallerMemberName supplies that property's
        /// name.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers the null check makes this a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
