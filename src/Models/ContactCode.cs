/*
 * Enumerates contact fields with explicit numbers 0 to 14, plus a second enum of contact kinds
 * numbered 0 to 5.
 */
namespace QUAVERIX.Models;
public enum ContactCode
{
    PrimaryPhone = 0,
    SecondaryPhone = 1,
    OfficePhone = 2, 
    Email = 3, 
    ProfessionalEmail = 4,
    WhatsApp = 5, 
    Facebook = 6,
    Instagram = 7, 
    LinkedIn = 8, 
    WebSite = 9,
    FirstNames = 10, 
    LastNames = 11, 
    Location = 12,
    Address = 13, 
    Dob = 14
}
/// <summary>
/// Explicit numbers keep each kind's value fixed if members are reordered.
/// </summary>
public enum ContactKinds 
{
    Primary = 0,
    Secondary = 1, 
    Favorite = 2, 
    ContactPerson = 3, 
    Guarantor = 4, 
    Family = 5
}
