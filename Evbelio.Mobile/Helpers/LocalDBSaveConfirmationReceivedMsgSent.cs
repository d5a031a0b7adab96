/*
 * Stamps received messages in SQLite with the UTC time at which their confirmation was sent to the
 * server, using one parameterized UPDATE with an IN list sized to the ids.
 */
using Evbelio.Mobile.SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evbelio.Mobile.Helpers
{
    public class LocalDBSaveConfirmationReceivedMsgSent
    {
        private string DelimitedIds { get; set; }
        private List<string> Ids { get; set; }
        public LocalDBSaveConfirmationReceivedMsgSent(List<string> MessageIds)
        {
            // Copies the ids so later changes to the caller's list cannot desync them from the
            // placeholder count built next.
            Ids = MessageIds.ToList();
            // One "?" per id, e.g. three ids give "?,?,?".
            DelimitedIds = string.Join(",", Ids.Select(i => "?"));
        }
        public async Task SaveAsync()
        {
            // With no ids the statement would contain "IN ()", so nothing is executed.
            if (Ids.Count == 0)
                return;
            // Parameter order mirrors the SQL: the timestamp binds the first placeholder, then the
            // ids fill the IN list, e.g. [now, id1, id2, id3].
            var parameters = new List<object> { DateTime.UtcNow };
            parameters.AddRange(Ids);
            await SQLiteConnection.SQLiteDatabase.ExecuteAsync("UPDATE EvbelioReceivedMsgs SET DateTimeConfirmationReceivedSentToServer=? WHERE MsgId IN (" + DelimitedIds + ")", parameters.ToArray());
        }
    }
}
