using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;
using TraceCargasX.Models;

namespace TraceCargasX.Services
{
    public class SQLiteHelper
    {
        SQLiteAsyncConnection db;

        /// <summary>
        /// The table is created synchronously so it exists before any query runs on the connection.
        /// </summary>
        public SQLiteHelper(string dbPath)
        {
            db = new SQLiteAsyncConnection(dbPath);
            db.CreateTableAsync<MotoristaLocation>().Wait();
        }
        public async Task<List<MotoristaLocation>> GetMotoristaLocationAsync()
        {
            var motoristaLocationList = await db.Table<MotoristaLocation>().ToListAsync();
            return motoristaLocationList;

        }
        public async Task<int> SaveMotoristaLocationAsync(MotoristaLocation motoristaLocation)
        {
            System.Console.WriteLine("loc inserida");
            var valor = await db.InsertAsync(motoristaLocation);
            return valor;
        }

        /// <summary>
        /// With the auto-increment key, the highest id is the newest row; null when the table is
        /// empty.
        /// </summary>
        public async Task<MotoristaLocation> GetLastMotoristaLocationInsertedAsync()
        {
            var valor = await db.Table<MotoristaLocation>().OrderByDescending(u => u.id).FirstOrDefaultAsync();
            return valor;
        }
        public async Task DeleteMotoristaLocationAsync(MotoristaLocation motoristaLocation)
        {
            var valor = await db.DeleteAsync(motoristaLocation);
        }
    }
}
