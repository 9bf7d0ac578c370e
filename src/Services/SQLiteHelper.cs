/*
 * Wraps an async SQLite connection that stores MotoristaLocation rows. The constructor opens the
 * database at the given path and blocks until the table exists. The methods list, insert, fetch
 * the newest and delete rows.
 */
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

        public SQLiteHelper(string dbPath)
        {
            db = new SQLiteAsyncConnection(dbPath);
            // Wait blocks the calling thread until the table is ready, so later calls find it. An
            // existing table keeps its rows.
            db.CreateTableAsync<MotoristaLocation>().Wait();
        }
        public async Task<List<MotoristaLocation>> GetMotoristaLocationAsync()
        {
            return await db.Table<MotoristaLocation>().ToListAsync();

        }
        public async Task<int> SaveMotoristaLocationAsync(MotoristaLocation motoristaLocation)
        {
            System.Console.WriteLine("loc inserida");
            // The call returns the number of rows inserted, and the auto-increment id is filled in
            // on the object.
            return await db.InsertAsync(motoristaLocation);
        }

        public async Task<MotoristaLocation> GetLastMotoristaLocationInsertedAsync()
        {
            // The newest row is the one with the highest auto-increment id; an empty table gives
            // null.
            return await db.Table<MotoristaLocation>().OrderByDescending(u => u.id).FirstOrDefaultAsync();
        }
        public async Task DeleteMotoristaLocationAsync(MotoristaLocation motoristaLocation)
        {
            // Rows are deleted by primary key, so the object's id must match a stored row.
            await db.DeleteAsync(motoristaLocation);
        }
    }
}
