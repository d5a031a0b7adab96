using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Evbelio.Mobile.DataPuller
{
    public interface IDataPuller
    {
        /// <summary>
        /// Pulls all shareable data from the server for the current user
        /// </summary>
        Task<List<EvbelioMsgItem>> PullServerData(CancellationTokenSource CancelTokenSource);
    }
}
