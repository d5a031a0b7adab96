using Evbelio.Mobile.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(SQLiteIO))]
namespace Evbelio.Mobile.Droid
{
    /// <summary>
    /// The database file lies in the app's personal folder, beside FileIO's files.
    /// </summary>
    public class SQLiteIO : ISQLiteIO
    {
        public string GetLocalSQLiteFilePath(string filename)
        {
            return new FileIO().GetLocalStoragePathToFile(filename);
        }
    }
}
