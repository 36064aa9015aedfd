/*
 * Types of document or image, numbered implicitly in declaration order, so Other, the last, is 21.
 */
namespace QUAVERIX.Models;

public enum DocumentType
{
    Photo, Avatar,
    IDCard, IDCard1, IDCard2, 
    Passport, Passport1, Passport2,
    Agreement, BankLetter, Notification,
    AccountOpeningContract, LoansAgreement, Receipt, SponsorshipLetter, Signature,
    OrganizationBlank, Stamp, InvoiceTemplate, Logo, PrintLogo,
    Other
}
