using QUAVERIX.Models.Dtos;

namespace QUAVERIX;

/// <summary>Keeps the sign-in metadata (directory items, roles) in the local database for offline use.</summary>
public interface ISqlLiteSyncMetaDataService
{
    Task SaveMetaDataAsync(MetaDataDto meta);
    Task<MetaDataDto> LoadMetaDataAsync();
}
