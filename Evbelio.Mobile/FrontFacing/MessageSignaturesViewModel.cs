/*
 * Holds the text values a signature-details screen binds to, and tells bound views when one of
 * them changes. Each property pairs a private string field with a setter that stores the new value
 * and then calls OnPropertyChanged with the property's own name, which raises PropertyChanged. No
 * state is shared beyond these fields, and no call order is required: views subscribe to the event
 * and read the properties back.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evbelio.Mobile.FrontFacing
{
    public class MessageSignaturesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every backing field starts as string.Empty, so a view bound before any value is set
        /// reads empty text rather than null. Assigning null later stores null.
        /// </summary>
        private string senderName = string.Empty;
        public string SenderName
        {
            get => senderName;
            set
            {
                // As in every setter, the field is stored before the notification, so a handler
                // that reads SenderName sees the new value. The event fires on every assignment,
                // even when the value is unchanged.
                senderName = value;
                OnPropertyChanged(nameof(SenderName));
            }
        }

        private string recipientName = string.Empty;
        public string RecipientName
        {
            get => recipientName;
            set
            {
                recipientName = value;
                OnPropertyChanged(nameof(RecipientName));
            }
        }

        private string pKSignBase64 = string.Empty;
        public string PKSignBase64
        {
            get => pKSignBase64;
            set
            {
                pKSignBase64 = value;
                OnPropertyChanged(nameof(PKSignBase64));
            }
        }

        private string letterSignatureBase64 = string.Empty;
        public string LetterSignatureBase64
        {
            get => letterSignatureBase64;
            set
            {
                letterSignatureBase64 = value;
                OnPropertyChanged(nameof(LetterSignatureBase64));
            }
        }

        private string letterRollSignatureBase64 = string.Empty;
        public string LetterRollSignatureBase64
        {
            get => letterRollSignatureBase64;
            set
            {
                letterRollSignatureBase64 = value;
                OnPropertyChanged(nameof(LetterRollSignatureBase64));
            }
        }

        private string iconSourceVerfiedLetterSignature = string.Empty;
        public string IconSourceVerfiedLetterSignature
        {
            get => iconSourceVerfiedLetterSignature;
            set
            {
                iconSourceVerfiedLetterSignature = value;
                OnPropertyChanged(nameof(IconSourceVerfiedLetterSignature));
            }
        }

        private string iconSourceVerifiedLetterRollSignature = string.Empty;
        public string IconSourceVerifiedLetterRollSignature
        {
            get => iconSourceVerifiedLetterRollSignature;
            set
            {
                iconSourceVerifiedLetterRollSignature = value;
                OnPropertyChanged(nameof(IconSourceVerifiedLetterRollSignature));
            }
        }

        private string dateTimeOfLetter = string.Empty;
        public string DateTimeOfLetter
        {
            get => dateTimeOfLetter;
            set
            {
                dateTimeOfLetter = value;
                OnPropertyChanged(nameof(DateTimeOfLetter));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so the CallerMemberName default only applies when a
        /// member calls this with no argument. When nothing has subscribed, the null-conditional
        /// call raises nothing.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
