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
            // Not awaited, so a lookup made at once may run before the table exists.
            _connection.CreateTableAsync<LicenceTable>();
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
