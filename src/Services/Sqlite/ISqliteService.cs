/*
 * Generic asynchronous store for T: create the database, list all items, insert, remove, or fetch
 * an item matching a given one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrameVia.Services.Sqlite
{
    public interface ISqliteService<T>
    {
        Task<IList<T>> GetAll();
        Task Insert(T item);
        Task Remove(T item);
        Task CreateDatabaseAsync();
        Task<T> Get(T item);
    }
}
