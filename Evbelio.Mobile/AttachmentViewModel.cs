/*
 * Holds three screen flags; each property setter stores its value, then raises PropertyChanged
 * with the property's name so bound views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evbelio.Mobile
{
	internal class AttachmentViewModel: INotifyPropertyChanged
	{
		#region [ Prpoerties ]

		/// <summary>
		/// Starts in receive mode with saving and request processing off.
		/// </summary>
		bool IsReceiveMode = true;
		bool SaveAttachments = false;
		bool ProcRequest = false;

		public bool CanSaveAttachments
		{
			get
			{
				return SaveAttachments;
			}
			set
			{
				SaveAttachments = value;
				// Raised on every assignment, even when the value is unchanged.
				OnPropertyChanged("CanSaveAttachments");
			}
		}

		public bool IsProcessingRequest
		{
			get
			{
				return ProcRequest;
			}
			set
			{
				ProcRequest = value;
				OnPropertyChanged("IsProcessingRequest");
			}
		}

		public bool IsReceivingMode
		{
			get
			{
				return IsReceiveMode;
			}
			set
			{
				IsReceiveMode = value;
				OnPropertyChanged("IsReceivingMode");
			}
		}
		#endregion
		#region [ INotifyPropetryChanged ]
		public event PropertyChangedEventHandler PropertyChanged;

		void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
            // With no handler attached, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
		#endregion
	}
}
