/*
 * Empty class with only an empty constructor; it holds no state or behavior.
 */
using Xamarin.Forms;
using Evbelio.Mobile.SQLite;
using System.Security.Cryptography;
using Evbelio.Mobile.Profile;

namespace Evbelio.Mobile.Helpers
{
    class ContactsLoaderHelper
    {
        public ContactsLoaderHelper()
        {
           
        }
    }

}
