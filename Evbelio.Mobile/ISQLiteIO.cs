/*
 * Contract that maps a SQLite file name to a local file path.
 */
namespace Evbelio.Mobile
{
    public interface ISQLiteIO
    {
        string GetLocalSQLiteFilePath(string filename);
    }
}
