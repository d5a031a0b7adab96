/*
 * Registered through the Xamarin.Forms dependency service, it fetches server messages for the
 * currently open profile using that profile's private signing and encryption keys. It hands the
 * list back to callers such as the background job.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Evbelio.Mobile.DataPuller;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(Evbelio.Mobile.Droid.AndroidDataPuller))]
namespace Evbelio.Mobile.Droid
{
    public class AndroidDataPuller : IDataPuller
    {
        public async Task<List<EvbelioMsgItem>> PullServerData(CancellationTokenSource CancelTokenSource)
        {
            List<EvbelioMsgItem> BackgroundStorage = null;
            try
            {
                if (OpenProfile.MultiUseProfile != null)
                {
                    // A null token source falls back to the default token, which can never be
                    // cancelled. A busy-puller exception is swallowed below and leaves the result
                    // null.
                    BackgroundStorage = await DataPuller.DataPuller.PullServerMessages(OpenProfile.MultiUseProfile.PrivateSigningKeyBase64, OpenProfile.MultiUseProfile.PrivateEncryptKeyBase64, CancelTokenSource?.Token ?? default);
                }
            }
            catch (PullServerMessagesIsBusy)
            {
                // ignore
            }
            catch (Exception)
            {
                throw;
            }

            // Null when no profile is open or a pull was already running; any other exception was
            // rethrown before reaching here.
            return BackgroundStorage;
        }
    }
}
