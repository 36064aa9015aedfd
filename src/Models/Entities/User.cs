/*
 * A local user row with only the inherited local and server keys.
 */
namespace QUAVERIX.Models.Entities;

public class User : Base { }
