namespace QUAVERIX.Models.Entities;

/// <summary>A system role kept from the metadata (ServerId is its id, Description its code).</summary>
public class Role : Base
{
    public string Description { get; set; } = "";
}
