/*
 * Stores the title and body of received notifications in a local SQLite table and keeps only a
 * bounded number of rows. Each instance gets a connection from the platform's ISQLiteDb service
 * and starts creating the table in its constructor. Every instance method awaits that creation
 * before touching the table. HandleNotificationActionAsync builds a row from a payload dictionary
 * and inserts it. Each insert then trims the rows with the lowest ids, and reads return the newest
 * rows by created_at.
 */
using sollaza.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace sollaza.Persistence
{
    public class NotificationEntity
    {
        private SQLiteAsyncConnection _connection;
        // The table is created once per instance; every query waits for it first.
        private Task _tableCreated;

        /// <summary>
        /// Cap on stored rows: inserts trim the table down to it, and GetAllNotifications returns
        /// at most this many.
        /// </summary>
        private int maxNotifications = 10;
        public NotificationEntity()
        {
            _connection = DependencyService.Get<ISQLiteDb>().GetConnection();
            _tableCreated = _connection.CreateTableAsync<NotificationTable>();
        }

        public async Task insertNotificationAsync(NotificationTable notification)
        {
            await _tableCreated;

            var result = await _connection.InsertAsync(notification);
            //Count the number of notifications
            var numberOfRecords = await _connection.Table<NotificationTable>().CountAsync();
            // Example: with 12 rows after the insert, 12 - 10 = 2 rows with the lowest ids are
            // treated as oldest and deleted.
            if (numberOfRecords > maxNotifications)
            {
                //Get the oldest notifications and delete them
                var notifications = await _connection.Table<NotificationTable>().OrderBy(notif => notif.id).Take(numberOfRecords - maxNotifications).ToListAsync();
                // A single row is deleted with a bound parameter. Several rows are deleted at once
                // through an IN list built from their integer ids, such as "id in (3, 4)".
                if (notifications.Count == 1)
                {
                    await _connection.ExecuteAsync("Delete from Notifications where id = ?", notifications.FirstOrDefault().id);

                }
                else if (notifications.Count > 1)
                {
                    string query = string.Format("Delete from Notifications where id in ({0})", string.Join(", ", notifications.Select(notif => notif.id)));
                    await _connection.ExecuteAsync(query);
                }
            }
        }

        public async Task<List<NotificationTable>> GetAllNotifications()
        {
            await _tableCreated;
            var notifications = await _connection.Table<NotificationTable>().OrderByDescending(notif => notif.created_at).Take(maxNotifications).ToListAsync();

            return notifications;
        }

        public async Task<bool> TableExists()
        {
            await _tableCreated;

            var query = "SELECT name FROM sqlite_master WHERE type='table' AND name='Notifications';";
            var name = await _connection.ExecuteScalarAsync<string>(query);
            // When the table is absent the scalar is null, and string.Compare ranks null below any
            // string, so the result is false.
            var result = string.Compare(name, "Notifications") == 0;
            return result;
        }

        public async Task<bool> DeleteTable()

        {
            await _tableCreated;

            var result = await _connection.DropTableAsync<NotificationTable>();
            // Returns true whatever DropTableAsync reports.
            return true;
        }

        public async Task<int> Count()

        {
            await _tableCreated;

            var result = await _connection.Table<NotificationTable>().CountAsync();
            return result;
        }

        /// <summary>
        /// Does nothing for null data, and any exception is swallowed. Keys other than body and
        /// title are ignored. A null value throws in ToString, which the inner catch absorbs, so
        /// that field stays unset.
        /// </summary>
        public static async Task HandleNotificationActionAsync(IDictionary<string, object> data)
        {
            try
            {
                if (data != null)
                {
                    // A new instance is made for each payload, so each call starts its own
                    // table-creation task.
                    NotificationEntity entity = new NotificationEntity();
                    var notification = new NotificationTable();
                    foreach (var d in data)
                    {
                        try
                        {
                            if (d.Key.Equals("body"))
                            {
                                notification.body = d.Value.ToString();
                            }
                            else if (d.Key.Equals("title"))
                            {
                                notification.title = d.Value.ToString();
                            }
                        }
                        catch { }
                    }
                    // Stored in UTC; GetAllNotifications orders by this field to pick the newest
                    // rows.
                    notification.created_at = DateTime.UtcNow;
                    await entity.insertNotificationAsync(notification);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
