/*
 * Exposes a SQLite connection alongside a file name string.
 */
using SQLite;

namespace EvraTo.Mobile.Seafarer.Data
{
    public interface IDbConnection
    {
        string Filename { get; }
        SQLiteConnection Connection { get; }
    }
}
