using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using sollaza.Models;
using SQLite;
using Xamarin.Forms;

namespace sollaza.Persistence
{
    /// <summary>
    /// Stores player records in the Users table, one row per licence number; every instance shares
    /// the connection from the registered ISQLiteDb.
    /// </summary>
    public class UserEntity
    {
        SQLiteAsyncConnection _connection;

        public UserEntity()
        {
            _connection = DependencyService.Get<ISQLiteDb>().GetConnection();
            // Waited for, so a query made right after construction finds the table.
            _connection.CreateTableAsync<UserTable>().Wait();
        }

        public void addUser(UserTable user)
        {
            // Not awaited: the caller gets no completion, row count or error from the save. A
            // saved account is replaced, so signing in again updates its password.
            _connection.InsertOrReplaceAsync(user);
        }

        public void insertListOfUsers(IEnumerable list)
        {
            _connection.InsertAllAsync(list);
        }

        /// <summary>
        /// Delete the User with this licence number
        /// </summary> 
        public async Task<int> deleteUser(string licenceNumber)
        {
            int numDelete = 0;
            try
            {
                // Only the first matching row is removed, so a repeated licence number leaves the
                // others.
                var user = await _connection.FindAsync<UserTable>(x => x.num_licence.Equals(licenceNumber));
                if (user != null)
                    numDelete = await _connection.DeleteAsync(user);
            }
            catch (Exception e)
            {

            }
            // Stays 0 when no user matches or the lookup or delete throws.
            return numDelete;
        }

        /// <summary>
        /// Return the user table's contents
        /// </summary>
        public async Task<List<UserTable>> GetAllUsers()
        {
            List<UserTable> userList = new List<UserTable>();

            try
            {
                string query = "SELECT name FROM sqlite_master WHERE type='table' AND name='Users';";
                // The scalar is null when Users is missing, so the compare fails and an empty list
                // comes back instead of a query error.
                if (string.Compare(await _connection.ExecuteScalarAsync<string>(query), "Users") == 0)
                    userList = await _connection.Table<UserTable>().ToListAsync();
            }
            catch (Exception e)
            {
            }

            return userList;
        }

        /// <summary>
        /// Check to see if the store contains a 'Users' table
        /// </summary> 
        public async Task<bool> TableExists()
        {
            var query = "SELECT name FROM sqlite_master WHERE type='table' AND name='Users';";
            return string.Compare(await _connection.ExecuteScalarAsync<string>(query), "Users") == 0;
        }

        /// <summary>
        /// Drop the Users table from the DB
        /// </summary> 
        public async Task<bool> DeleteTable()
        {
            await _connection.DropTableAsync<UserTable>();
            return true;
        }

        /// <summary>
        /// Get a count of the number of records
        /// </summary>
        public async Task<int> Count()
        {
            // Throws if the Users table has been dropped, unlike GetAllUsers and TableExists.
            var query = "SELECT COUNT(*) FROM Users;";
            var count = await _connection.ExecuteScalarAsync<int>(query);

            return count;
        }
    }
}
