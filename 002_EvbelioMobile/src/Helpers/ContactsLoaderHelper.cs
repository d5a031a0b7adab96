using Xamarin.Forms;
using Evbelio.Mobile.SQLite;
using Evbelio.Mobile.ServiceClient;
using System.Security.Cryptography;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.SecureData;
using static Evbelio.Mobile.ServiceClient.UserProfileDownload;
using Evbelio.Mobile.ServiceMethods;

namespace Evbelio.Mobile.Helpers
{
    class ContactsLoaderHelper
    {
        public ContactsLoaderHelper()
        {
           
        }
    }

}
