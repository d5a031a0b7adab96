/*
 * Fetches server messages by calling the static DataPuller.PullServerMessages, passing its
 * cancellation token through and returning that list unchanged; the class is marked obsolete for
 * testing use only.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Evbelio.Mobile;
using Evbelio.Mobile.DataPuller;

namespace Evbelio.Mobile.BackgroundService
{
    [Obsolete("Used for testing purposes only")]
    public class BackgroundService
    {
        public async Task<List<EvbelioMsgItem>> MessagesToGetFromServer(CancellationToken CancelToken)
        {
            return await DataPuller.DataPuller.PullServerMessages("", "", CancelToken);
        }
    }
}
