/*
 * A cash collection saved locally while offline, holding the ids, the amount and copied display
 * names so it can be listed before it reaches the server.
 */
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.Models.Entities;

/// <summary>A collection made offline; pending until SyncAt is set.</summary>
public class DisplayTransaction : Base
{
    public Guid ClientId { get; set; }
    public Guid ClientAccountId { get; set; }
    public int Amount { get; set; }
    public string State { get; set; } = "Pending";
    public string? ClientDisplayName { get; set; }
    public string? ClientDescription { get; set; }
    public string? AccountDescription { get; set; }
    public string? AuthorDisplayName { get; set; }
    public DateTime PayAt { get; set; } = DateTime.Now;
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    public DateTime? SyncAt { get; set; }

    /// <summary>
    /// Only ClientId, ClientAccountId and Amount travel; dates, State and names stay local.
    /// </summary>
    public CreateCollectTransactionModel ToModel() => new(ClientId, ClientAccountId, Amount);
}
