/*
 * JSON bodies sent to create or edit a client and its accounts, contacts, identity cards and
 * documents. Each Create model with an Edit counterpart extends it, adding what only creation
 * needs, such as the entity flag or the subject the record belongs to. Every key is set by
 * JsonPropertyName. The enum properties carry no converter attribute here, so they are written as
 * numbers unless the serializer options in use add a string converter.
 */
using System.Text.Json.Serialization;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Models.DataModels;

public class EditClientModel
{
    [JsonPropertyName("first_name")]
    public string? FirstName { get; set; }

    [JsonPropertyName("last_name")]
    public string? LastName { get; set; }

    [JsonPropertyName("gender")]
    public Gender Gender { get; set; }

    /// <summary>
    /// Nullable, so a client with no known birth date is sent as null.
    /// </summary>
    [JsonPropertyName("dob")]
    public DateTime? Dob { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

    [JsonPropertyName("address")]
    public string? Address { get; set; }

    /// <summary>
    /// Guid properties are not nullable: a form that never picks a value sends the default Guid
    /// rather than leaving the key out.
    /// </summary>
    [JsonPropertyName("country_id")]
    public Guid CountryId { get; set; }

    [JsonPropertyName("entity_name")]
    public string? EntityName { get; set; }

    [JsonPropertyName("registration_number")]
    public string? RegistrationNumber { get; set; }

    [JsonPropertyName("business_type_id")]
    public Guid BusinessTypeId { get; set; }

    [JsonPropertyName("business_activity_description")]
    public string? BusinessActivityDescription { get; set; }

    /// <summary>
    /// Decimal, so amounts keep their fractional digits through JSON.
    /// </summary>
    [JsonPropertyName("daily_savings_amount")]
    public decimal DailySavingsAmount { get; set; }
}

/// <summary>
/// The sync batch wraps this model in SyncClientModel for customers created offline.
/// </summary>
public class CreateClientModel : EditClientModel
{
    /// <summary>A business (entity) rather than a person.</summary>
    [JsonPropertyName("is_entity")]
    public bool IsEntity { get; set; }
}

/// <summary>
/// Opens a new account in the given currency for the client ClientId names.
/// </summary>
public class CreateClientAccountModel
{
    [JsonPropertyName("client_id")]
    public Guid ClientId { get; set; }

    [JsonPropertyName("display_name")]
    public string? DisplayName { get; set; }

    [JsonPropertyName("currency_id")]
    public Guid CurrencyId { get; set; }
}

public class EditContactModel
{
    [JsonPropertyName("display_name")]
    public string? DisplayName { get; set; }

    [JsonPropertyName("country_id")]
    public Guid CountryId { get; set; }

    [JsonPropertyName("kind")]
    public ContactKinds Kind { get; set; }

    [JsonPropertyName("gender")]
    public Gender Gender { get; set; }

    [JsonPropertyName("own_account")]
    public bool OwnAccount { get; set; }

    /// <summary>
    /// Starts as an empty list, so a contact with no details is sent as [] rather than null.
    /// </summary>
    [JsonPropertyName("contact_details")]
    public List<ContactDetailsDto> ContactDetails { get; set; } = new();
}

/// <summary>
/// Adds the owner of the contact: SubjectId together with SubjectType names which record it hangs
/// on.
/// </summary>
public class CreateContactModel : EditContactModel
{
    [JsonPropertyName("subject_id")]
    public Guid SubjectId { get; set; }

    [JsonPropertyName("subject_type")]
    public SubjectNames SubjectType { get; set; }
}

public class CreateIdentificationCardModel
{
    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

    [JsonPropertyName("first_name")]
    public string? FirstName { get; set; }

    [JsonPropertyName("last_name")]
    public string? LastName { get; set; }

    [JsonPropertyName("dob")]
    public DateTime? Dob { get; set; }

    [JsonPropertyName("gender")]
    public Gender Gender { get; set; }

    [JsonPropertyName("card_no")]
    public string? CardNo { get; set; }

    /// <summary>
    /// Not nullable, unlike Dob: unset, these dates are sent as DateTime.MinValue.
    /// </summary>
    [JsonPropertyName("issued_on")]
    public DateTime IssuedOn { get; set; }

    [JsonPropertyName("expire_on")]
    public DateTime ExpireOn { get; set; }

    [JsonPropertyName("subject_id")]
    public Guid SubjectId { get; set; }

    /// <summary>"Client" or "Employee".</summary>
    [JsonPropertyName("subject_type")]
    public string? SubjectType { get; set; }

    [JsonPropertyName("country_id")]
    public Guid CountryId { get; set; }
}

/// <summary>Links an existing card to another subject.</summary>
public class SetIdentificationCardModel
{
    /// <summary>
    /// Takes the subject type as a string, as CreateIdentificationCardModel does, not as
    /// SubjectNames.
    /// </summary>
    [JsonPropertyName("subject_id")]
    public Guid SubjectId { get; set; }

    [JsonPropertyName("subject_type")]
    public string? SubjectType { get; set; }
}

public class EditDocumentModel
{
    [JsonPropertyName("display_name")]
    public string? DisplayName { get; set; }

    [JsonPropertyName("document_type")]
    public DocumentType DocumentType { get; set; }

    [JsonPropertyName("purpose")]
    public string? Purpose { get; set; }
}

/// <summary>
/// Like CreateContactModel, it adds the subject the document belongs to.
/// </summary>
public class CreateDocumentModel : EditDocumentModel
{
    [JsonPropertyName("subject_id")]
    public Guid SubjectId { get; set; }

    [JsonPropertyName("subject_type")]
    public SubjectNames SubjectType { get; set; }
}
