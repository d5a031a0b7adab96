/*
 * Two private flags back bindable properties, and each setter stores the value and then raises
 * PropertyChanged with that property's name, even when the value is unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evbelio.Mobile
{
	class BasicVerifyViewModel : INotifyPropertyChanged
	{
		private bool VerifyCodeError = false;
		private bool ProcRequest = false;

		public bool IsProcessingRequest
		{
			get { return ProcRequest; }
			set
			{
				ProcRequest = value;
				OnPropertyChanged("IsProcessingRequest");
			}
		}

		public bool IsVerifyCodeError
		{
			get { return VerifyCodeError;}
			set
			{
				VerifyCodeError = value;
				OnPropertyChanged("IsVerifyCodeError");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// If nothing has subscribed, the event is null and no notification is raised.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
