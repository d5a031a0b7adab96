/*
 * A SQLite-net table row for one phone contact, keyed by phone number, with name fields and
 * optional added and invited times. It raises PropertyChanged when its notify mark changes, so
 * bound views refresh.
 */
using SQLite;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evbelio.Mobile.SQLite
{
    public class EvbelioContacts : INotifyPropertyChanged
    {
        private bool _IsMarkedForNotify { get; set; }

        [PrimaryKey, Indexed, MaxLength(50)]
        public string PhoneNumber { get; set; }

        [MaxLength(255)]
        public string FirstName { get; set; }

        [MaxLength(255)]
        public string LastName { get; set; }

        [NotNull, MaxLength(512)]
        public string CompoundName { get; set; }

        public DateTime? DateTimeAdded { get; set; }
        public DateTime? DateTimeInvited { get; set; }

        /// <summary>
        /// Marked Ignore, so SQLite-net neither stores nor loads this flag. It lives only in memory
        /// and starts false on every row read from the table.
        /// </summary>
        [Ignore]
        public bool IsMarkedForNotify
        {
            get { return _IsMarkedForNotify; }
            set
            {
                _IsMarkedForNotify = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
