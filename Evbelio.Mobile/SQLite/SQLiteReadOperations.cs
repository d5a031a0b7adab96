/*
 * Reads stored messages and invited contacts through the shared async SQLite connection. The
 * generic partial reads choose a table from T: EvbelioReceivedMsgs reads the received table, and
 * any other type reads the sent table. Both build a SELECT from a column list in SQLiteConstants
 * and append the caller's where clause as raw SQL. The single-item partial reads reuse those
 * queries with a bound MsgId and take the first row, so an unknown id gives null.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using Evbelio.ServiceClient;
using Xamarin.Forms;

namespace Evbelio.Mobile.SQLite
{
    public static class SQLiteReadOperations
    {
        //now call this wherever it may be asynchronously
        public static async Task<List<EvbelioReceivedMsgs>> GetItemsAsync()
        {
            return await SQLiteConnection.SQLiteDatabase.Table<EvbelioReceivedMsgs>().ToListAsync();
        }

        /// <summary>
        /// WhereClause is pasted after the table name as SQL text and no arguments are passed on,
        /// so it cannot rely on ? placeholders.
        /// </summary>
        public static async Task<List<T>> GetItemsByWhereClausePartialAsync<T>(string WhereClause) where T : EvbelioMsgs, new()
        {
            // Only the exact received type takes this branch; a type derived from it, or
            // EvbelioSentMsgs, queries the sent table.
            if (typeof(T) == typeof(EvbelioReceivedMsgs))
            {
                return await GetReceivedItemsByWhereClausePartialAsync<T>(WhereClause);
            }
            else
            {
                return await GetSentItemsByWhereClausePartialAsync<T>(WhereClause);
            }
        }

        private static async Task<List<T>> GetReceivedItemsByWhereClausePartialAsync<T>(string WhereClause, params object[] args) where T : EvbelioMsgs, new()
        {
            // The args bind to ? placeholders inside WhereClause, as GetReceivedItemPartialAsync
            // does with the MsgId.
            return await SQLiteConnection.SQLiteDatabase.QueryAsync<T>("SELECT " + SQLiteConstants.ReceivedMsgsFieldNamesWithPartialOnly + " FROM [EvbelioReceivedMsgs] " + WhereClause, args);
        }
        private static async Task<List<T>> GetSentItemsByWhereClausePartialAsync<T>(string WhereClause, params object[] args) where T : EvbelioMsgs, new()
        {
            return await SQLiteConnection.SQLiteDatabase.QueryAsync<T>("SELECT " + SQLiteConstants.SentMsgsFieldNamesWithPartialOnly + " FROM [EvbelioSentMsgs] " + WhereClause, args);
        }

        public static async Task<List<EvbelioReceivedMsgs>> GetItemsByWhereClauseAsync(string WhereClause)
        {
            // Uses the ReceivedMsgsFieldNames column list instead of the partial one; WhereClause
            // is appended as raw SQL with no parameters.
            return await SQLiteConnection.SQLiteDatabase.QueryAsync<EvbelioReceivedMsgs>("SELECT " + SQLiteConstants.ReceivedMsgsFieldNames + " FROM [EvbelioReceivedMsgs] " + WhereClause);
        }

        public static async Task<EvbelioReceivedMsgs> GetItemAsync(string msgid)
        {
            // Returns null when no row has this MsgId.
            return await SQLiteConnection.SQLiteDatabase.Table<EvbelioReceivedMsgs>().Where(i => i.MsgId == msgid).FirstOrDefaultAsync();
        }

        public static async Task<EvbelioSentMsgs> GetSentItemAsync(string msgid)
        {
            return await SQLiteConnection.SQLiteDatabase.Table<EvbelioSentMsgs>().Where(i => i.MsgId == msgid).FirstOrDefaultAsync();
        }

        public static async Task<T> GetItemPartialAsync<T>(string msgid) where T : EvbelioMsgs, new()
        {
           if (typeof(T) == typeof(EvbelioReceivedMsgs))
           {
               return await GetReceivedItemPartialAsync<T>(msgid);
           }
           else
           {
               return await GetSentItemPartialAsync<T>(msgid);
           }
        }

        private static async Task<T> GetReceivedItemPartialAsync<T>(string msgid) where T : EvbelioMsgs, new()
        {
           // The ? is bound to msgid, and FirstOrDefault gives null when nothing matches.
           return (await GetReceivedItemsByWhereClausePartialAsync<T>("Where MsgId=?", msgid)).FirstOrDefault();
        }

        private static async Task<T> GetSentItemPartialAsync<T>(string msgid) where T : EvbelioMsgs, new()
        {
           return (await GetSentItemsByWhereClausePartialAsync<T>("Where MsgId=?", msgid)).FirstOrDefault();
        }
        
    /// <summary>
    /// Gets the sent messages that the server has not yet accepted, oldest first.
    /// </summary>
     public static async Task<List<EvbelioSentMsgs>> GetFirstMessageWaitingToBeSent()
        {
            // SQLite sorts NULL values first, so any row with no DateTimeSenderSent comes ahead of
            // dated rows.
            return await SQLiteConnection.SQLiteDatabase.Table<EvbelioSentMsgs>().Where(m => m.DateTimeServerAccepted == null).OrderBy(o => o.DateTimeSenderSent).ToListAsync();
        }

        public static async Task<List<EvbelioContacts>> GetInvitedContacts()
        {
            // Returns every row of the EvbelioContacts table without filtering.
            return await SQLiteConnection.SQLiteDatabase.Table<EvbelioContacts>().ToListAsync();
        }
    }
}
