/*
 * JSON shapes received for clients and their accounts, contacts, identity cards and documents.
 * ClientDto adds JsonIgnore members worked out from the received fields (display name, state
 * colours, default picture), which bind in the UI and are never serialized back. State fields hold
 * BusinessEntityState member names as strings, with a default when the JSON has none: Created for
 * clients and cards, Active for accounts. ContactDto and DocumentDto type their subject as the
 * SubjectNames enum, while the card types keep it as a string.
 */
using System.Text.Json.Serialization;

namespace QUAVERIX.Models.Dtos;

/// <summary>
/// Holds EditClientModel's fields plus id, number, creating agent and state; CustomerDto extends it
/// for the customer list.
/// </summary>
public class ClientDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("client_no")]
    public string? ClientNo { get; set; }

    /// <summary>The user (agent) who created the client.</summary>
    [JsonPropertyName("agent_id")]
    public Guid AgentId { get; set; }

    [JsonPropertyName("first_name")]
    public string? FirstName { get; set; }

    [JsonPropertyName("last_name")]
    public string? LastName { get; set; }

    [JsonPropertyName("gender")]
    public Gender Gender { get; set; }

    [JsonPropertyName("dob")]
    public DateTime? Dob { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("phone")]
    public string? Phone { get; set; }

    [JsonPropertyName("address")]
    public string? Address { get; set; }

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

    [JsonPropertyName("daily_savings_amount")]
    public decimal DailySavingsAmount { get; set; }

    /// <summary>A BusinessEntityState name: "Created" on creation, then "Active" or "Locked".</summary>
    [JsonPropertyName("state")]
    public string State { get; set; } = nameof(BusinessEntityState.Created);

    /// <summary>A business shows its entity name, a person first and last names.</summary>
    [JsonIgnore]
    public string DisplayName => string.IsNullOrWhiteSpace(EntityName) ? $"{FirstName} {LastName}".Trim() : EntityName;

    /// <summary>Green when active, red when locked, orange otherwise.</summary>
    [JsonIgnore]
    public string StateTextColor => State switch
    {
        nameof(BusinessEntityState.Active) => "#2E7D32",
        nameof(BusinessEntityState.Locked) => "#C62828",
        _ => "#EF6C00"
    };

    /// <summary>
    /// Same value as StateTextColor, under a second name for bindings.
    /// </summary>
    [JsonIgnore]
    public string StatusColor => StateTextColor;

    /// <summary>
    /// Every Gender value other than Male picks pic_woman.png.
    /// </summary>
    [JsonIgnore]
    public string PictureDefault => Gender == Gender.Male ? "pic_man.png" : "pic_woman.png";
}

/// <summary>
/// One account of a client, with its balance in the account's own currency.
/// </summary>
public class ClientAccountDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("client_id")]
    public Guid ClientId { get; set; }

    [JsonPropertyName("display_name")]
    public string? DisplayName { get; set; }

    [JsonPropertyName("currency_id")]
    public Guid CurrencyId { get; set; }

    [JsonPropertyName("currency_code")]
    public string? CurrencyCode { get; set; }

    [JsonPropertyName("balance")]
    public decimal Balance { get; set; }

    [JsonPropertyName("state")]
    public string State { get; set; } = nameof(BusinessEntityState.Active);

    /// <summary>
    /// N0 rounds Balance to a whole number with the current culture's group separator: "Savings",
    /// 12500.6 and "EUR" show as "Savings (12,501 EUR)" in English. A null DisplayName leaves only
    /// the part in brackets, after a leading space.
    /// </summary>
    [JsonIgnore]
    public string UiDisplayName => $"{DisplayName} ({Balance:N0} {CurrencyCode})";
}

/// <summary>
/// A client's accounts grouped under the client's id; Accounts starts empty, so a missing key gives
/// an empty list.
/// </summary>
public class ClientAccountsDto
{
    [JsonPropertyName("client_id")]
    public Guid ClientId { get; set; }

    [JsonPropertyName("accounts")]
    public List<ClientAccountDto> Accounts { get; set; } = new();
}

/// <summary>One detail row of a contact: a phone, an e-mail, an address...</summary>
public class ContactDetailsDto
{
    [JsonPropertyName("code")]
    public ContactCode Code { get; set; }

    [JsonPropertyName("value")]
    public string? Value { get; set; }

    /// <summary>
    /// The alert text AlertService.DisplayDetailsAsync shows: the enum member's name, a colon and
    /// the value, which is empty when Value is null.
    /// </summary>
    public override string ToString() => $"{Code}: {Value}";
}

public class ContactDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("subject_id")]
    public Guid SubjectId { get; set; }

    /// <summary>
    /// Typed as the SubjectNames enum here, while the card types keep subject_type as a string.
    /// </summary>
    [JsonPropertyName("subject_type")]
    public SubjectNames SubjectType { get; set; }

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
    /// Starts empty, so a contact received without details still gives a list to bind to.
    /// </summary>
    [JsonPropertyName("contact_details")]
    public List<ContactDetailsDto> ContactDetails { get; set; } = new();
}

public class IdentificationCardDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("card_no")]
    public string? CardNo { get; set; }

    [JsonPropertyName("subject_id")]
    public Guid SubjectId { get; set; }

    /// <summary>"Client" or "Employee".</summary>
    [JsonPropertyName("subject_type")]
    public string? SubjectType { get; set; }

    [JsonPropertyName("country_id")]
    public Guid CountryId { get; set; }

    [JsonPropertyName("issued_on")]
    public DateTime IssuedOn { get; set; }

    [JsonPropertyName("expire_on")]
    public DateTime ExpireOn { get; set; }

    /// <summary>
    /// Defaults to Created when the JSON has no state.
    /// </summary>
    [JsonPropertyName("state")]
    public string State { get; set; } = nameof(BusinessEntityState.Created);

    /// <summary>How many scan files were uploaded for the card.</summary>
    [JsonPropertyName("face_count")]
    public int FaceCount { get; set; }
}

/// <summary>
/// Adds the uploaded scans' file names; FaceCount from the base type gives their number without
/// needing the list.
/// </summary>
public class IdentificationCardWithFacesDto : IdentificationCardDto
{
    /// <summary>File names of the uploaded scans.</summary>
    [JsonPropertyName("faces")]
    public List<string> Faces { get; set; } = new();
}

/// <summary>
/// Pairs one card with one subject, the link SetIdentificationCardModel asks the server for.
/// </summary>
public class IdentificationCardRelationDto
{
    [JsonPropertyName("card_id")]
    public Guid CardId { get; set; }

    [JsonPropertyName("subject_id")]
    public Guid SubjectId { get; set; }

    [JsonPropertyName("subject_type")]
    public string? SubjectType { get; set; }
}

public class DocumentDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("subject_id")]
    public Guid SubjectId { get; set; }

    [JsonPropertyName("subject_type")]
    public SubjectNames SubjectType { get; set; }

    [JsonPropertyName("display_name")]
    public string? DisplayName { get; set; }

    [JsonPropertyName("document_type")]
    public DocumentType DocumentType { get; set; }

    [JsonPropertyName("purpose")]
    public string? Purpose { get; set; }

    /// <summary>
    /// Counts the files attached to the document; the files themselves are not part of this shape.
    /// </summary>
    [JsonPropertyName("file_count")]
    public int FileCount { get; set; }
}
