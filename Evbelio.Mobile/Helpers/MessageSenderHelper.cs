/*
 * Wraps the database query that returns the messages waiting to be sent; the list comes straight
 * from SQLiteReadOperations.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Evbelio.Mail.Message;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.FrontFacing;
using Evbelio.Mobile.SQLite;
using Evbelio.Mobile;

namespace Evbelio.Mobile.Helpers
{
    static class MessageSenderHelper
    {
        internal static async Task<List<EvbelioSentMsgs>> GetWaitingMessagesFromDB()
        {
            return await SQLiteReadOperations.GetFirstMessageWaitingToBeSent();
        }
    }
}
