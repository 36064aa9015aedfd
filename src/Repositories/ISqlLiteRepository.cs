/*
 * Declares generic asynchronous storage for entity types that derive from Base and have a
 * parameterless constructor: lookup by int id or Guid server id, filtered queries, listing, saving
 * and deleting.
 */
using QUAVERIX.Models.Entities;
using System.Linq.Expressions;

namespace QUAVERIX.Repositories;

public interface ISqlLiteRepository
{
    Task<int> DeleteAsync<T>(T entity) where T : QUAVERIX.Models.Entities.Base, new();
    Task<T> GetItemByServerIdAsync<T>(Guid id) where T : QUAVERIX.Models.Entities.Base, new();
    Task<T> GetItemByIdAsync<T>(int id) where T : QUAVERIX.Models.Entities.Base, new();
    Task<List<T>> GetAllAsync<T>() where T : QUAVERIX.Models.Entities.Base, new();
    /// <summary>
    /// Returns a single matching item, whereas GetAllDataQueryAsync returns every match as a list.
    /// </summary>
    Task<T> GetDataAsync<T>(Expression<Func<T, bool>> predicate) where T : QUAVERIX.Models.Entities.Base, new();
    Task<int> SaveAsync<T>(T entity) where T : QUAVERIX.Models.Entities.Base, new();
    /// <summary>
    /// The predicate defaults to null, so callers may omit it.
    /// </summary>
    Task<List<T>> GetAllDataQueryAsync<T>(Expression<Func<T, bool>> predicate = null) where T : QUAVERIX.Models.Entities.Base, new();
}
