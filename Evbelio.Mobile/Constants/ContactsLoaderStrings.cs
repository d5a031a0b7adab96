/*
 * Holds the prompt text shown when asking for permission to read the device contacts.
 */
namespace Evbelio.Mobile.Constants
{
    public class ContactsLoaderStrings
    {
        public const string PermissionNeededForContacts = "We need your permission to access Contacts";
    }
}
