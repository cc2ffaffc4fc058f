using System;
using System.Linq;
using System.Threading.Tasks;
using sollaza.Models;
using SQLite;
using Xamarin.Forms;

namespace sollaza.Persistence
{
    public class LicenceEntity
    {
        SQLiteAsyncConnection _connection;

        public LicenceEntity()
        {
            _connection = DependencyService.Get<ISQLiteDb>().GetConnection();
            // Waited for, so a lookup made at once finds the table.
            _connection.CreateTableAsync<LicenceTable>().Wait();
        }

        public void addLicence(LicenceTable licence)
        {
            _connection.InsertAsync(licence);
        }

        /// <summary>
        /// Use this to find the Licence with this id
        /// </summary> 
        public async Task<LicenceTable> getLicenceById(string id)
        {
            // FirstAsync throws when no licence has this id rather than returning null.
            return await _connection.Table<LicenceTable>().Where(v => v.license_id.Equals(id)).FirstAsync();
        }
    }
}
