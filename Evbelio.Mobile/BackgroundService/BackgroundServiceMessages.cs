/*
 * Message classes for the background service: the start, stop and cancel classes carry no data,
 * while BackgroundServiceStorage carries a list of message items.
 */
using System.Collections.Generic;
using Evbelio.Mobile;

namespace Evbelio.Mobile.BackgroundService
{
    public class BackgroundServiceCancel
    {
        public BackgroundServiceCancel(){}
    }

    public class BackgroundServiceStorage
    {
        public List<EvbelioMsgItem> Message { get; set; }

        public BackgroundServiceStorage(){}
    }

    public class StartBackgroundService
    {
        public StartBackgroundService(){}
    }

    public class StopBackgroundService
    {
        public StopBackgroundService(){}
    }
}
