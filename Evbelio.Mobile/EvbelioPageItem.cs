/*
 * Describes one menu entry for data binding: title, icon source, target page type and a
 * TargetArguments flag. Each is kept in a private field and announced through OnPropertyChanged on
 * every assignment, with the property name supplied by CallerMemberName.
 */
using System;

namespace Evbelio.Mobile
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    internal class EvbelioPageItem : INotifyPropertyChanged
    {
        string title = string.Empty;

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                OnPropertyChanged();
            }
        }

        string iconSource = string.Empty;

        public string IconSource
        {
            get
            {
                return iconSource;
            }
            set
            {
                iconSource = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stays null until assigned, while title and iconSource start as empty strings rather than
        /// null.
        /// </summary>
        Type targetType;

        public Type TargetType
        {
            get
            {
                return targetType;
            }
            set
            {
                targetType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts false. Like the other properties, setting it raises PropertyChanged even when the
        /// value does not change.
        /// </summary>
        bool targetArguments;

        public bool TargetArguments
        {
            get
            {
                return targetArguments;
            }
            set
            {
                targetArguments = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
