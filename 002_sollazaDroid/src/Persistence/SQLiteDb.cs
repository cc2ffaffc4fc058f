/*
 * Opens SQLite connections, async or synchronous, to one database file in the app's personal
 * folder. Each call builds a new connection object.
 */
using System;
using System.IO;
using sollaza.Persistence;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(sollaza.Droid.Persistence.SQLiteDb))]

namespace sollaza.Droid.Persistence
{
    public class SQLiteDb : ISQLiteDb
	{
		public SQLiteAsyncConnection GetConnection()
		{
			var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			var path = Path.Combine(documentsPath, "SollaZaDb.db3");

			// The second argument tells sqlite-net to store DateTime values as ticks; both methods
			// pass the same value.
			return new SQLiteAsyncConnection(path, true);
		}

		public SQLiteConnection GetSyncConnection()
		{
			var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			var path = Path.Combine(documentsPath, "SollaZaDb.db3");

			return new SQLiteConnection(path, true);
		}
	}
}
