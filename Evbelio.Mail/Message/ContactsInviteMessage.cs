namespace Evbelio.Mail.Message
{
    /// <summary>
    ///  A simple DTO object. used to Send Message to a server that a user wants to communicate with someone via email.
    ///  The message has a set structure so that target mail server can parse it in a simple way.
    ///  It can then make a Message
    /// </summary>
    public class ContactsInviteMessage
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompoundName { get; set; }

        /// <summary>
        /// As Received on the phone already, even if it was edited by the user.
        /// </summary>
        public string NormalizedPhoneNumber { get; set; }
    
        /// <summary>
        /// User Defined.
        /// </summary>
        public string Message { get; set; }
    }
}
