/*
 * A sqlite-net row type holding a schema version string, which defaults to 1.0.0.
 */
using SQLite;

namespace Evbelio.Mobile.SQLite
{
    public class SQLiteVersion
    {
        [NotNull]
        [MaxLength(255)]
        public string VersionNumber { get; set; } = "1.0.0";
    }
}
