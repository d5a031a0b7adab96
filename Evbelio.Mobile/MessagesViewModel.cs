/*
 * Holds the messages screen's mode, received or sent, raising a change event on every set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evbelio.Mobile
{
    class MessagesViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool isModeReceiving;
        public bool IsModeReceiving
        {
            get => isModeReceiving;
            set
            {
                isModeReceiving = value;
                OnPropertyChanged(nameof(IsModeReceiving));
            }
        }
    }
}
