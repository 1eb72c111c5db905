/*
 * Opens a SQLite connection to seafarer.db in the platform's local storage folder, which is found
 * through PCLStorage, and exposes the full file path and the connection as properties.
 */
using PCLStorage;
using SQLite;
using System.IO;

namespace EvraTo.Mobile.Seafarer.Data
{
    public class DbConnection : IDbConnection
    {
        private const string DbFile = "seafarer.db";

        public DbConnection()
        {
            if (Connection == null)
            {
                IFolder DbFolder = FileSystem.Current.LocalStorage;
                Filename = Path.Combine(DbFolder.Path, DbFile);
                Connection = new SQLiteConnection(Filename);
            }
        }

        public string Filename { get; set; }

        public SQLiteConnection Connection { get; set; }
    }
}
