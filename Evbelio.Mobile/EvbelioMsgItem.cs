/*
 * Holds one mail message for data binding. Each notifying setter stores into a private backing
 * property and then calls OnPropertyChanged, so bound views refresh on every assignment, even when
 * the value is unchanged. Time is stored as given and passed through
 * FrontFacing.TimeConverter.GetLocalTime on every read. The profile, id and size properties are
 * plain auto-properties that raise no change event, so a view bound to them keeps whatever it read
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Xamarin.Forms;

namespace Evbelio.Mobile
{
    public class EvbelioMsgItem : INotifyPropertyChanged
    {
        public string Sender
        {
            get
            {
                return _Sender;
            }
            set
            {
                _Sender = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// This is separate from Sender: assigning it raises no notification and leaves Sender
        /// unchanged.
        /// </summary>
        public Mail.BasicIndividualProfile SenderFull { get; set; }

        public string Recipients
        {
            get
            {
                return _Recipients;
            }
            set
            {
                _Recipients = value;
                OnPropertyChanged();
            }
        }
        public List<Mail.BasicIndividualProfile> RecipientsFull { get; set; }

        public DateTime? Time
        { 
            // The conversion runs on each read, so _Time keeps the value as set. Writing a value
            // read from Time back into Time would pass it through GetLocalTime a second time.
            get { return FrontFacing.TimeConverter.GetLocalTime(_Time); } 
            set { _Time = value;
                OnPropertyChanged();
            }
        }

        public string Subject
        {
            get
            {
                return _Subject;
            }
            set
            {
                _Subject = value;
                OnPropertyChanged();
            }
        }

        public string Body
        {
            get
            {
                return _Body;
            }
            set
            {
                _Body = value;
                OnPropertyChanged();
            }
        }

        public string TruncatedBody
        {
            get
            {
                return _TruncatedBody;
            }
            set
            {
                _TruncatedBody = value;
                OnPropertyChanged();
            }
        }
        public string LetterId { get; set; }
        public string MsgId { get; set; }

        /// <summary>
        /// Starts as Red, unlike WithAttachments and IsSingleMessage, which start as Color.Default.
        /// </summary>
        Color _RollValidationPass = Color.Red;
        public Color RollValidationPass
        {
            get
            {
                return _RollValidationPass;
            }
            set
            {
                _RollValidationPass = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// CallerMemberName raises the change under the name IsFlag, not IsFlaggedMessage, so
        /// bindings must target IsFlag.
        /// </summary>
        public Color IsFlag
        {
            get
            {
                return IsFlaggedMessage;
            }
            set
            {
                IsFlaggedMessage = value;
                OnPropertyChanged();
            }
        }

        public Color IsNew
        {
            get
            {
                return IsNewMessage;
            }
            set
            {
                IsNewMessage = value;
                OnPropertyChanged();
            }
        }

        Color _IsSingleMessage = Color.Default;
        public Color IsSingleMessage
        {
            get
            {
                return _IsSingleMessage;
            }
            set
            {
                _IsSingleMessage = value;
                OnPropertyChanged();
            }
        }

        public long LetterRollSize { get; set; }
        Color _WithAttachments = Color.Default;
        public Color WithAttachments
        {
            get
            {
                return _WithAttachments;
            }
            set
            {
                _WithAttachments = value;
                OnPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each setter calls this with no argument, so the compiler supplies that setter's property
        /// name. The null-conditional invoke skips raising when nothing has subscribed.
        /// </summary>
        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        string _Sender { get; set; }
        string _Recipients { get; set; }
        string _Subject { get; set; }
        string _Body { get; set; }
        string _TruncatedBody { get; set; }
        DateTime? _Time { get; set; }
        /// <summary>
        /// These two have no initializer, so IsNew and IsFlag read the default Color value until
        /// they are first set.
        /// </summary>
        Color IsNewMessage { get; set; }
        Color IsFlaggedMessage { get; set; }
    }
}
