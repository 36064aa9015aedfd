/*
 * Holds the SQLite open flags and a database path built from the app data folder and the
 * configured file name.
 */
using QUAVERIX;
using SQLite;

namespace QUAVERIX.Repositories;

public static class Constants
{
    public const SQLiteOpenFlags Flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create |  SQLiteOpenFlags.SharedCache;
    /// <summary>
    /// Read again on each access, so the path follows the configuration in effect at that moment.
    /// </summary>
    public static string DatabasePath => Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory,RuntimeStorage.Instance().CurrentConfiguration.Settings.LocalDatabase.FileName);
}
