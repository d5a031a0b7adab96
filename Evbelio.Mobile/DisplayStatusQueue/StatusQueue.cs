/*
 * Keeps a thread-safe FIFO queue of status messages. Each add enqueues the item and then
 * synchronously passes it to GotNewItem subscribers. Consumers such as StatusQueueTimer take items
 * one at a time through GetMessage, and ClearQueue drains everything left.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Evbelio.Mobile.DisplayStatusQueue
{
    public static class StatusQueue
    {
        private readonly static ConcurrentQueue<StatusQueueStorage> queue = new ConcurrentQueue<StatusQueueStorage>();
        /// <summary>
        /// A public delegate field invoked with each newly added item; any exception a handler
        /// throws is swallowed in BroadcastNewItem.
        /// </summary>
        public static Action<StatusQueueStorage> GotNewItem;

        public static StatusQueueStorage GetMessage()
        {
            // Returns null when the queue is empty or another thread dequeued the last item first.
            if(!queue.IsEmpty && queue.TryDequeue(out StatusQueueStorage Message))
            {
                return Message;
            }
            return null;
        }

        public static void AddMessage(StatusQueueStorage message)
        {
            queue.Enqueue(message);
            BroadcastNewItem(message);
        }

        public static void AddMessage(string StringMessage)
        {
            // The string overload stamps each message with the current UTC time.
            StatusQueueStorage message = new StatusQueueStorage()  {Message = StringMessage, MessageDateTime= DateTime.UtcNow};
            queue.Enqueue(message);
            BroadcastNewItem(message);
        }


        /// <summary>
        /// Fire-and-forget drain that returns at once if the queue is empty; items added while it
        /// runs may be removed too, and its errors are swallowed.
        /// </summary>
        public static async void ClearQueue()
        {
            if (queue.IsEmpty)
            {
                return;
            }

            try
            {
                await Task.Run(() =>
                {
                    do
                    {
                        queue.TryDequeue(out StatusQueueStorage _);
                    } while (!queue.IsEmpty);
                    return;
                });
            }
            catch {   }
        }

        private static void BroadcastNewItem(StatusQueueStorage message)
        {
            try {
                GotNewItem?.Invoke(message);


            }catch {}
        
        }
    }

    public class StatusQueueStorage
    {
        public string Message {get;set;}
        public DateTime MessageDateTime {get;set;}

    }
}
