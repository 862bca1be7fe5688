/*
 * Holds the SQLite connection that App.SetDatabaseConnection opens.
 */
using SQLite;

namespace DrataTo
{
    public class Database
    {
		SQLiteConnection database;

		static object locker = new object();

		public Database(SQLiteConnection conn, bool bUpdate)
        {
			database = conn;
		}
    }
}
