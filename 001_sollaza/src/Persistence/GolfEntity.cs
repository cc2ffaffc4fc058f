/*
 * Stores and reads golf records in a local SQLite table named Golfs through one async connection
 * taken from a platform service in the constructor. Callers build the object, then insert, look
 * up, count, clear or drop rows. Bulk inserts are serialized by a lock shared by all instances.
 * Reads that check sqlite_master first return null when the table is absent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sollaza.Models;
using sollaza.Util;
using sollaza.Utils;
using SQLite;

using Xamarin.Forms;

namespace sollaza.Persistence
{
    public class GolfEntity
    {
        public GolfEntity()
        {
            _connection = DependencyService.Get<ISQLiteDb>().GetConnection();
            // The table is created before the constructor returns, so a call made right after
            // construction finds it.
            _connection.CreateTableAsync<GolfTable>().Wait();
        }

        /// <summary>
        /// Set once in the constructor; every method reads and writes through this connection.
        /// </summary>
        private SQLiteAsyncConnection _connection;

        private bool TableExist()
        {
            var query = "SELECT name FROM sqlite_master WHERE type='table' AND name='Golfs';";
            _connection.ExecuteScalarAsync<string>(query);

            return false;
        }

        public void addGolf(GolfTable golf)
        {
            _connection.InsertAsync(golf);
        }

        public async Task<int> insertListOfGolfs(List<GolfTable> list)
        {
            try
            {
                // Locker is static, so bulk inserts from different GolfEntity instances run one at
                // a time.
                using (await Locker.LockAsync())
                {
                    return await _connection.InsertAllAsync(list);
                }
            }
            catch (SQLiteException)
            {
                // A SQLiteException gives -1, which callers can tell apart from a row count.
                return -1;
            }
        }

        public async Task<GolfTable> getGolfById(string _id)
        {
            // Matches on club_id, so only the first row returned is used when several match, and
            // no match gives null.
            var golfs = await _connection.QueryAsync<GolfTable>("select * from Golfs where club_id = ?", _id);
            foreach (GolfTable golf in golfs)
                return golf;

            return null;
        }

        public async Task<List<GolfTable>> GetAllGolfs()
        {
            var query = "SELECT name FROM sqlite_master WHERE type='table' AND name='Golfs';";
            var golfTableName = await _connection.ExecuteScalarAsync<string>(query);

            // When no table exists the scalar is null, Compare is non-zero, and the method returns
            // null rather than a list.
            if (String.Compare(golfTableName, "Golfs") == 0)
            {

                return await _connection.Table<GolfTable>().ToListAsync();
            }

            return null;

        }


        public async Task<bool> TableExists()
        {
            String query = "SELECT name FROM sqlite_master WHERE type='table' AND name='Golfs';";
            var result = await _connection.ExecuteScalarAsync<string>(query);
            // True only when sqlite_master lists a table named exactly Golfs.
            return (String.Compare(result, "Golfs") == 0);

        }


        public async Task<int> DeleteAll()
        {
            try
            {
                return await _connection.ExecuteAsync("DELETE FROM Golfs");
            }
            catch (Exception)
            {
            }
            // Any exception from the delete ends here, so 0 stands for both an empty table and a
            // failed delete.
            return 0;
        }


        public async Task<bool> DeleteTable()
        {
            await _connection.DropTableAsync<GolfTable>();
            return true;
        }

        public async Task<int> Count()
        {
            var query = "SELECT COUNT(*) FROM Golfs;";
            var count = await _connection.ExecuteScalarAsync<int>(query);
            return count;

        }

        /// <summary>
        /// One lock for every instance, since it is static.
        /// </summary>
        private static readonly AsyncLock Locker = new AsyncLock();
    }
}
