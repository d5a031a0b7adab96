/*
 * Holds the letter-list screen's flags for receiving mode and reply availability, raising a change
 * event on every set, even when the value does not change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evbelio.Mobile
{
    class LetterRollViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged ?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Private store behind IsModeReceiving; views bind only to the public name.
        /// </summary>
        private bool ReceivingMode { get; set; }
        public bool IsModeReceiving
        {
            get => ReceivingMode;
            set
            {
                ReceivingMode = value;
                // The literal must match the property name exactly, or bound views will not
                // refresh.
                OnPropertyChanged("IsModeReceiving");
            }
        }

        private bool isReplyButtonEnabled;
        public bool IsReplyButtonEnabled
        {
            get => isReplyButtonEnabled;
            set
            {
                isReplyButtonEnabled = value;
                OnPropertyChanged("IsReplyButtonEnabled");
            }
        }
    }
}
