// Stand-in server: the customer area's data (customers, their accounts, contacts, identity cards
// and documents), kept in memory like the rest of the store.
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Api;

public partial class Store
{
    public List<ClientDto> Clients { get; } = new();
    /// <summary>Customer accounts; the cash area changes Balance.</summary>
    public List<ClientAccountDto> Accounts { get; } = new();
    public List<ContactDto> Contacts { get; } = new();
    public List<IdentificationCardWithFacesDto> Cards { get; } = new();
    public List<IdentificationCardRelationDto> CardRelations { get; } = new();
    public List<DocumentDto> Documents { get; } = new();
    int _lastClientNo;

    /// <summary>A new customer of the agent: numbered CLT00001, CLT00002..., state Created, no account.</summary>
    public ClientDto CreateClient(StoredUser agent, CreateClientModel model)
    {
        lock (Gate)
        {
            var client = new ClientDto { Id = Guid.NewGuid(), ClientNo = $"CLT{++_lastClientNo:D5}", AgentId = agent.Dto.Id };
            Apply(client, model);
            Clients.Add(client);
            return client;
        }
    }

    public ClientAccountDto? FindAccount(Guid accountId)
    {
        lock (Gate) return Accounts.FirstOrDefault(a => a.Id == accountId);
    }

    public ClientDto? FindClient(Guid clientId)
    {
        lock (Gate) return Clients.FirstOrDefault(c => c.Id == clientId);
    }

    /// <summary>The customers the user created; an administrator or manager sees them all.</summary>
    public List<ClientDto> ClientsOf(StoredUser user)
    {
        var seesAll = user.Dto.Roles.Any(r => r.Role.Code is "bca_admin" or "organization_admin" or "organization_manager");
        lock (Gate) return Clients.Where(c => seesAll || c.AgentId == user.Dto.Id).OrderBy(c => c.ClientNo).ToList();
    }

    public static void Apply(ClientDto client, EditClientModel model)
    {
        (client.FirstName, client.LastName, client.Gender, client.Dob, client.Email, client.Phone, client.Address) =
            (model.FirstName, model.LastName, model.Gender, model.Dob, model.Email, model.Phone, model.Address);
        (client.CountryId, client.EntityName, client.RegistrationNumber, client.BusinessTypeId) =
            (model.CountryId, model.EntityName, model.RegistrationNumber, model.BusinessTypeId);
        (client.BusinessActivityDescription, client.DailySavingsAmount) = (model.BusinessActivityDescription, model.DailySavingsAmount);
    }

    public static void Apply(ContactDto contact, EditContactModel model)
    {
        (contact.DisplayName, contact.CountryId, contact.Kind, contact.Gender, contact.OwnAccount, contact.ContactDetails) =
            (model.DisplayName, model.CountryId, model.Kind, model.Gender, model.OwnAccount, model.ContactDetails);
    }
}
