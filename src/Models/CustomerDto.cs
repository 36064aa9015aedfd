using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Models;

/// <summary>A customer as the customer list shows it: the client with its display members.</summary>
public class CustomerDto : ClientDto
{
}
