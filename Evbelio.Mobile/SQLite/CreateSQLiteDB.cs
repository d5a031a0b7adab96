/*
 * Creates the local database tables through SQLite-net's async connection.
 */
using SQLite;
using System.Threading.Tasks;

namespace Evbelio.Mobile.SQLite
{
    public static class CreateSQLiteDB
    {
        /// <summary>
        /// Creates the table for T if it is missing, or adds missing columns; T needs a
        /// parameterless constructor for SQLite-net's mapping.
        /// </summary>
        public static async Task<CreateTableResult> CreateTable<T>(SQLiteAsyncConnection SQLiteCon) where T : new()
        {
            return await SQLiteCon.CreateTableAsync<T>();
        }

        public static async Task<CreateTableResult[]> CreateEvbelioSQLiteEnvironment(SQLiteAsyncConnection SQLiteCon)
        {
            // The contacts table is dropped first, so every call erases stored contacts before
            // recreating the table empty. The other tables are only created if missing.
            await SQLiteCon.DropTableAsync<EvbelioContacts>();

            var task1 = SQLiteCon.CreateTableAsync<EvbelioReceivedMsgs>();
            var task2 = SQLiteCon.CreateTableAsync<EvbelioSentMsgs>();
            var task3 = SQLiteCon.CreateTableAsync<SQLiteVersion>();

            var task4 = SQLiteCon.CreateTableAsync<EvbelioContacts>();

            //await tasks
            return await Task.WhenAll(task1, task2, task3, task4);

        }
    }
}
