/*
 * Kinds of directory item, Country, Currency and BusinessType, numbered 0 to 2.
 */
namespace QUAVERIX.Models;

public enum DirectoryItemKinds
{
    Country, Currency, BusinessType
}
