/*
 * Opens one async SQLite connection to a platform-chosen file path when the class is first used,
 * and returns that same instance on every access.
 */
using SQLite;
using System;
using Xamarin.Forms;

namespace Evbelio.Mobile.SQLite
{
    public static class SQLiteConnection
    {
        /// <summary>
        /// This is initialised before the static constructor runs, so the platform ISQLiteIO
        /// service must be registered before the class is first touched.
        /// </summary>
        public static string SQLfilePath { get; private set; } = DependencyService.Get<ISQLiteIO>().GetLocalSQLiteFilePath(DatabaseName);

        public const String DatabaseName = "Evbelio.db";

        static SQLiteConnection()
        {
            // DateTime values are stored as ticks.
            SQLiteCon = new SQLiteAsyncConnection(SQLfilePath, storeDateTimeAsTicks: true);
        }

        private static readonly SQLiteAsyncConnection SQLiteCon;

        public static SQLiteAsyncConnection SQLiteDatabase
        {
            get
            {
                return InstantiateConnecton();
            }
        }
        
        private static SQLiteAsyncConnection InstantiateConnecton()
        {
            return SQLiteCon;
        }
    }
}
