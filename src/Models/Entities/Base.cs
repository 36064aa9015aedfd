using SQLite;

namespace QUAVERIX.Models.Entities;

/// <summary>Local row: Id is the local key (0 until inserted), ServerId the server's key once synced.</summary>
public class Base
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public Guid ServerId { get; set; }
}
