/*
 * Stores and restores the sign-in metadata in the local database. Saving deletes every
 * DirectoryItem and Role row and writes the new ones; loading turns those rows back into a
 * MetaDataDto.
 */
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.Entities;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services;

public class SqlLiteSyncMetaDataService : ISqlLiteSyncMetaDataService
{
    private readonly SqlLiteRepository _repository;

    public SqlLiteSyncMetaDataService(SqlLiteRepository repository)
    {
        _repository = repository;
    }

    /// <summary>Replaces the stored metadata with the given one.</summary>
    public async Task SaveMetaDataAsync(MetaDataDto meta)
    {
        // Deleting comes before inserting, so the tables end up holding only the given set. Rows
        // are deleted and saved one at a time, so a failure partway leaves only part of the set
        // stored.
        foreach (var row in await _repository.GetAllAsync<DirectoryItem>()) await _repository.DeleteAsync(row);
        foreach (var row in await _repository.GetAllAsync<Role>()) await _repository.DeleteAsync(row);
        foreach (var dto in meta.DirectoryItems)
            await _repository.SaveAsync(new DirectoryItem { ServerId = dto.Id, Kind = dto.Kind, Dto = dto });
        foreach (var dto in meta.Roles)
            await _repository.SaveAsync(new Role { ServerId = dto.Id, Description = dto.Description });
    }

    /// <summary>
    /// Directory items come back as the Dto kept on each row, while roles are rebuilt from only the
    /// stored server id and description.
    /// </summary>
    public async Task<MetaDataDto> LoadMetaDataAsync() => new()
    {
        DirectoryItems = [.. (await _repository.GetAllAsync<DirectoryItem>()).Select(x => x.Dto)],
        Roles = [.. (await _repository.GetAllAsync<Role>()).Select(x => new LookupDetailsDto { Id = x.ServerId, Description = x.Description })],
    };
}
