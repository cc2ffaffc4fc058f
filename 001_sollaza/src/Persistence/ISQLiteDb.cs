/*
 * Platform hook that supplies async and synchronous SQLite connections to shared persistence code.
 */
using SQLite;

namespace sollaza.Persistence
{
  public  interface ISQLiteDb
    {
        SQLiteAsyncConnection GetConnection();
        SQLiteConnection GetSyncConnection();
    }
}
