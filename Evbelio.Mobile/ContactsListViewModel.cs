/*
 * Holds the contacts screen's mode: picking a number, or marking contacts to invite.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evbelio.Mobile
{
    /// <summary>
    /// Bindings on the contacts screen follow IsModeInvitation through PropertyChanged.
    /// </summary>
    class ContactsListViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool isModeInvitation;
        public bool IsModeInvitation
        {
            get => isModeInvitation;
            set
            {
                isModeInvitation = value;
                // The name is passed explicitly, so the CallerMemberName default is not used. The
                // event is raised on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsModeInvitation));
            }
        }
    }
}
