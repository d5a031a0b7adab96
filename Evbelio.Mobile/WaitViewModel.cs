/*
 * Holds the state a waiting screen binds to: whether the task is running, a waiting message, and
 * an end icon and closing message. Each setter stores its value and then raises PropertyChanged so
 * bound views refresh.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
namespace Evbelio.Mobile
{
	internal class WaitViewModel : INotifyPropertyChanged

	{
		/// <summary>
		/// Starts true, so the end indicator reads false until IsProcessActive is set to false.
		/// </summary>
		private bool _IsProcessActive = true;
		private string _ActivityIndicatorTextMessage = "Please wait...";
		private string _EndOfProcessIcon = "checked.png";
		private string _EndOfProcessTextMessage = "";

		public bool IsProcessActive
		{
			get { return _IsProcessActive; }
			set
			{
				_IsProcessActive = value;
				OnPropertyChanged("IsProcessActive");
				// Also notifies the derived end indicator; for example, setting false makes
				// IsEndOfProcessIndicator read true.
				IsEndOfProcessIndicator = !_IsProcessActive;
			}
		}
		public bool IsEndOfProcessIndicator
		{
			// Has no field of its own and is always the inverse of _IsProcessActive; assigning it
			// only raises its notification.
			get { return !_IsProcessActive; }
			set
			{ OnPropertyChanged("IsEndOfProcessIndicator"); }
		}

		public string ActivityIndicatorTextMessage
		{
			get { return _ActivityIndicatorTextMessage; }
			set
			{
				_ActivityIndicatorTextMessage = value;
				OnPropertyChanged("ActivityIndicatorTextMessage");
			}
		}

		public string EndOfProcessTextMessage
		{
			get { return _EndOfProcessTextMessage; }
			set
			{
				_EndOfProcessTextMessage = value;
				OnPropertyChanged("EndOfProcessTextMessage");
			}
		}
		public string EndOfProcessIcon
		{
			get { return _EndOfProcessIcon; }
			set
			{
				_EndOfProcessIcon = value;
				OnPropertyChanged("EndOfProcessIcon");
			}
		}


		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// With no subscribers, nothing is raised.
			if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
		}
	}
}
