/*
 * Wraps one async SQLite connection for entities derived from Base. The constructor creates the
 * tables, and the generic methods then read, count, save and delete rows by local Id, server Guid
 * or predicate.
 */
using QUAVERIX.Models;
using QUAVERIX.Models.Entities;
using Sentry.Extensibility;
using SQLite;
using System.Linq.Expressions;
namespace QUAVERIX.Repositories
{
    public class SqlLiteRepository : ISqlLiteRepository
    {
        private SQLiteAsyncConnection Database;


        public SqlLiteRepository()
        {
            Database = new SQLiteAsyncConnection(Constants.DatabasePath, Constants.Flags);
            // Wait blocks until the five tables exist, so no later call runs against a missing
            // table. Only these entity types get tables here.
            Database.CreateTablesAsync<Models.Entities.Customer, DisplayTransaction,DirectoryItem,Role,User>().Wait();
        }

        public async Task<int> SaveAsync<T>(T entity) where T : Models.Entities.Base, new()
        {
            // An Id of 0 marks an entity not yet stored. An entity with Id 5 goes to UpdateAsync
            // and returns the number of rows changed, which is 0 if no row has that key.
            if (entity.Id != 0)
            {
                return await Database.UpdateAsync(entity);

            }
            else
            {
                return await Database.InsertAsync(entity);
            }
        }

        public async Task<List<T>> GetAllAsync<T>() where T : Base, new()
        {
            return await Database.Table<T>().ToListAsync();
        }
        public async Task<List<Models.Entities.User>> GetAll()
        {
            return await Database.Table<Models.Entities.User>().ToListAsync();
        }

        public async Task<T> GetItemByIdAsync<T>(int id) where T : Base, new()
        {
            // Returns null when no row has this local Id.
            return await Database.Table<T>().Where(x => x.Id == id).FirstOrDefaultAsync();
        }
        public async Task<T> GetItemByServerIdAsync<T>(Guid id) where T : Base, new()
        {
            // Matches on the server-side Guid instead of the local Id, and returns null when there
            // is no match.
            return await Database.Table<T>().Where(x => x.ServerId == id).FirstOrDefaultAsync();
        }

        public async Task<int> DeleteAsync<T>(T entity) where T : Base, new()
        {

            return await Database.DeleteAsync(entity);

        }

        public async Task<T> GetDataAsync<T>(Expression<Func<T, bool>> predicate) where T : Base, new()
        {
            // Unlike the GetItemBy methods, GetAsync throws when no row matches the predicate.
            return (await Database.GetAsync(predicate));
        }


        public async Task<List<T>> GetAllDataQueryAsync<T>(Expression<Func<T, bool>> predicate = null) where T : Base, new()
        {
            // A null predicate returns the whole table.
            return (await (predicate == null ? Database.Table<T>() : Database.Table<T>().Where(predicate)).ToListAsync());
        }
        public async Task<int> CountDataQueryAsync<T>(Expression<Func<T, bool>> predicate = null) where T : Base, new()
        {
            return (await (predicate == null ? Database.Table<T>() : Database.Table<T>().Where(predicate)).CountAsync());
        }
        public async Task<bool> AnyDataQueryAsync<T>(Expression<Func<T, bool>> predicate = null) where T : Base, new()
        {
            // Counts every match and then compares with zero.
            return (await (predicate == null ? Database.Table<T>() : Database.Table<T>().Where(predicate)).CountAsync() > 0);
        }

    }
}
