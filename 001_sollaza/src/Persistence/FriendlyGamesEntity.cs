/*
 * Wraps SQLite access to the FriendlyGames table through an async connection from the
 * DependencyService. The constructor blocks until the table exists; add, find and delete then
 * report failure by returning -1 or null instead of throwing. GetAllFriendlyGames and TableExists
 * consult sqlite_master first, so after DeleteTable the list call yields null until a new instance
 * recreates the table.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using sollaza.Models;
using Xamarin.Forms;
using System.Linq;

namespace sollaza.Persistence
{
    public class FriendlyGamesEntity
    {
        SQLiteAsyncConnection _connection;
        private const string tableName = "FriendlyGames";

        public FriendlyGamesEntity()
        {
            // Requires an ISQLiteDb implementation registered with DependencyService; otherwise
            // Get returns null and this call throws.
            _connection = DependencyService.Get<ISQLiteDb>().GetConnection();
            // The table is created before the constructor returns, so the first query finds it.
            _connection.CreateTableAsync<FriendlyGamesTable>().Wait();
        }

        /////////////////INSERT OR UPDATE

        public async Task<int> addScore(FriendlyGamesTable game)
        {
            try
            {
                // Replaces any row with the same primary key, so saving a game twice updates it;
                // the result is the affected row count, or -1 when any exception is caught.
                return await _connection.InsertOrReplaceAsync(game);
            } catch (Exception e)
            { 
            }

            return -1;
        }

        public async Task<FriendlyGamesTable> findFriendlyGame(String friendlyGameID)
        {
            try
            {
                // Returns the first row whose friendlyGame_id matches, or null when none does;
                // errors also give null, so null cannot tell missing from failed.
                var res = await _connection.FindAsync<FriendlyGamesTable>(
                       g => g.friendlyGame_id.Equals(friendlyGameID));
                return res;
    }
            catch (Exception e)
            {
            }
            return null;
        }

        public async Task<int> deleteFriendlyGame(FriendlyGamesTable friendlyGame)
        {
            try
            {
                // Deletes by the object's primary key, returning the count removed, 0 if no row
                // matched, or -1 on any exception.
                return await _connection.DeleteAsync(friendlyGame);
            } catch (Exception e)
            {
            }

            return -1;
        }


        public async Task<List<FriendlyGamesTable>> GetAllFriendlyGames()
        {
            string query = "SELECT name FROM sqlite_master WHERE type='table' AND name='FriendlyGames';";
            // The scalar is null when the table is absent, and comparing null with tableName is
            // nonzero, so null is returned rather than an empty list.
            var res = await _connection.ExecuteScalarAsync<string>(query);
            if (string.Compare(res, tableName) == 0)
            {
                return await _connection.Table<FriendlyGamesTable>().ToListAsync();
            }

            else
                return null;        
        }    

		public async Task<bool> TableExists()
		{
		    string query = "SELECT name FROM sqlite_master WHERE type='table' AND name='FriendlyGames';";
			var res = await _connection.ExecuteScalarAsync<string>(query);
            return (string.Compare(res, tableName) == 0);
		}

        /// <summary>
        /// Returns true once the drop completes; an error propagates from the await rather than
        /// becoming false.
        /// </summary>
        public async Task<bool> DeleteTable()
        {
            await _connection.DropTableAsync<FriendlyGamesTable>();
            return true;
        }
	}
}
