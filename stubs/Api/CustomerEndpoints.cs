// Stand-in server: routes of the customer area (see ApiServer.cs): customers, their accounts,
// contacts, identity cards (with scan uploads) and documents (with file uploads).
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Api;

public static class CustomerEndpoints
{
    static IResult Found<T>(T? item, string what) => item is null ? ApiServer.Fail($"{what} not found", 404) : ApiServer.Ok(item);

    /// <summary>Sets the client's state and returns it.</summary>
    static IResult SetState(Store store, Guid id, BusinessEntityState state)
    {
        lock (store.Gate)
        {
            var client = store.FindClient(id);
            if (client != null) client.State = state.ToString();
            return Found(client, "Client");
        }
    }

    /// <summary>The names of the files of a multipart upload.</summary>
    static async Task<List<string>?> FileNames(HttpRequest request)
    {
        try
        {
            return request.HasFormContentType ? (await request.ReadFormAsync()).Files.Select(f => f.FileName).ToList() : null;
        }
        catch (InvalidDataException)
        {
            // A multipart body with no file in it (one empty section) can't be read as a form: no file was sent.
            return null;
        }
    }

    public static void MapCustomerEndpoints(this WebApplication app)
    {
        // Customers
        app.MapGet("/clients/all", (HttpContext ctx, Store store) => ApiServer.Ok(store.ClientsOf(ctx.CurrentUser())));
        app.MapPost("/clients/create", (HttpContext ctx, CreateClientModel model, Store store) =>
            string.IsNullOrWhiteSpace(model.Phone) || model.CountryId == Guid.Empty
                || (model.IsEntity ? string.IsNullOrWhiteSpace(model.EntityName) : string.IsNullOrWhiteSpace(model.FirstName) || string.IsNullOrWhiteSpace(model.LastName))
                ? ApiServer.Fail("Phone, country and the customer's name are required")
                : ApiServer.Ok(store.CreateClient(ctx.CurrentUser(), model)));
        app.MapGet("/clients/{id:guid}/details", (Guid id, Store store) => Found(store.FindClient(id), "Client"));
        app.MapPut("/clients/{id:guid}/edit", (Guid id, EditClientModel model, Store store) =>
        {
            lock (store.Gate)
            {
                var client = store.FindClient(id);
                if (client != null) Store.Apply(client, model);
                return Found(client, "Client");
            }
        });
        app.MapPut("/clients/{id:guid}/lock", (Guid id, Store store) => SetState(store, id, BusinessEntityState.Locked));
        app.MapPut("/clients/{id:guid}/unlock", (Guid id, Store store) => SetState(store, id, BusinessEntityState.Active));
        app.MapDelete("/clients/{id:guid}/delete", (Guid id, Store store) =>
        {
            lock (store.Gate)
            {
                var client = store.FindClient(id);
                if (client != null) store.Clients.Remove(client);
                return Found(client, "Client");
            }
        });

        // Accounts
        app.MapGet("/clients/{id:guid}/accounts", (Guid id, Store store) =>
        {
            lock (store.Gate)
                return store.FindClient(id) is null ? ApiServer.Fail("Client not found", 404)
                    : ApiServer.Ok(new ClientAccountsDto { ClientId = id, Accounts = store.Accounts.Where(a => a.ClientId == id).ToList() });
        });
        app.MapGet("/clients/{id:guid}/accounts/{accountId:guid}/details", (Guid id, Guid accountId, Store store) =>
            Found(store.FindAccount(accountId) is { } a && a.ClientId == id ? a : null, "Account"));
        foreach (var (action, state) in new[] { ("lock", BusinessEntityState.Locked), ("unlock", BusinessEntityState.Active) })
            app.MapPut($"/clients/{{id:guid}}/accounts/{{accountId:guid}}/{action}", (Guid id, Guid accountId, Store store) =>
            {
                lock (store.Gate)
                {
                    var account = store.FindAccount(accountId) is { } a && a.ClientId == id ? a : null;
                    if (account != null) account.State = state.ToString();
                    return Found(account, "Account");
                }
            });
        app.MapPost("/accounts/create", (CreateClientAccountModel model, Store store) =>
        {
            lock (store.Gate)
            {
                var currency = store.DirectoryItems.FirstOrDefault(d => d.Kind == "Currency" && d.Id == model.CurrencyId);
                if (store.FindClient(model.ClientId) is null || currency is null || string.IsNullOrWhiteSpace(model.DisplayName))
                    return ApiServer.Fail("A client, a name and a currency are required");
                var account = new ClientAccountDto { Id = Guid.NewGuid(), ClientId = model.ClientId, DisplayName = model.DisplayName, CurrencyId = currency.Id, CurrencyCode = currency.Code };
                store.Accounts.Add(account);
                return ApiServer.Ok(account);
            }
        });

        // Contacts
        app.MapGet("/contacts/{subject}/{id:guid}", (SubjectNames subject, Guid id, Store store) =>
        {
            lock (store.Gate) return ApiServer.Ok(store.Contacts.Where(c => c.SubjectId == id && c.SubjectType == subject).ToArray());
        });
        app.MapGet("/contacts/{id:guid}/details", (Guid id, Store store) =>
        {
            lock (store.Gate) return Found(store.Contacts.FirstOrDefault(c => c.Id == id), "Contact");
        });
        app.MapPost("/contacts/create", (CreateContactModel model, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(model.DisplayName) || model.SubjectId == Guid.Empty)
                return ApiServer.Fail("A subject and a name are required");
            var contact = new ContactDto { Id = Guid.NewGuid(), SubjectId = model.SubjectId, SubjectType = model.SubjectType };
            Store.Apply(contact, model);
            lock (store.Gate) store.Contacts.Add(contact);
            return ApiServer.Ok(contact);
        });
        app.MapPut("/contacts/{id:guid}/edit", (Guid id, EditContactModel model, Store store) =>
        {
            lock (store.Gate)
            {
                var contact = store.Contacts.FirstOrDefault(c => c.Id == id);
                if (contact != null) Store.Apply(contact, model);
                return Found(contact, "Contact");
            }
        });
        app.MapDelete("/contacts/{id:guid}/delete", (Guid id, Store store) =>
        {
            lock (store.Gate)
            {
                var contact = store.Contacts.FirstOrDefault(c => c.Id == id);
                if (contact != null) store.Contacts.Remove(contact);
                return Found(contact, "Contact");
            }
        });

        // Identity cards: one per subject; scans are uploaded as multipart files and counted.
        app.MapPost("/identity-cards/create", (CreateIdentificationCardModel model, Store store) =>
        {
            lock (store.Gate)
            {
                if (string.IsNullOrWhiteSpace(model.CardNo) || model.SubjectId == Guid.Empty)
                    return ApiServer.Fail("A card number and a subject are required");
                if (store.Cards.Any(c => c.SubjectId == model.SubjectId))
                    return ApiServer.Fail("The subject already has an identity card");
                var card = new IdentificationCardWithFacesDto
                {
                    Id = Guid.NewGuid(), CardNo = model.CardNo, SubjectId = model.SubjectId, SubjectType = model.SubjectType,
                    CountryId = model.CountryId, IssuedOn = model.IssuedOn, ExpireOn = model.ExpireOn
                };
                store.Cards.Add(card);
                return ApiServer.Ok<IdentificationCardDto>(card);
            }
        });
        app.MapGet("/identity-cards/{subjectId:guid}/subject", (Guid subjectId, Store store) =>
        {
            lock (store.Gate) return Found(store.Cards.FirstOrDefault(c => c.SubjectId == subjectId), "Identity card");
        });
        app.MapGet("/identity-cards/{id:guid}/details", (Guid id, Store store) =>
        {
            lock (store.Gate) return Found<IdentificationCardDto>(store.Cards.FirstOrDefault(c => c.Id == id), "Identity card");
        });
        app.MapGet("/identity-cards/search", (Store store) =>
        {
            lock (store.Gate)
                return ApiServer.Ok(new PaginnatedResponse<List<IdentificationCardDto>>
                {
                    Data = store.Cards.Cast<IdentificationCardDto>().ToList(),
                    Meta = new PageMeta { Offset = 0, Limit = store.Cards.Count, Total = store.Cards.Count }
                });
        });
        foreach (var (action, state) in new[] { ("activate", BusinessEntityState.Active), ("deactivate", BusinessEntityState.Deactivated) })
            app.MapPut($"/identity-cards/{{id:guid}}/{action}", (Guid id, Store store) =>
            {
                lock (store.Gate)
                {
                    var card = store.Cards.FirstOrDefault(c => c.Id == id);
                    if (card != null) card.State = state.ToString();
                    return Found<IdentificationCardDto>(card, "Identity card");
                }
            });
        app.MapDelete("/identity-cards/{id:guid}/delete", (Guid id, Store store) =>
        {
            lock (store.Gate)
            {
                var card = store.Cards.FirstOrDefault(c => c.Id == id);
                if (card != null) store.Cards.Remove(card);
                return Found<IdentificationCardDto>(card, "Identity card");
            }
        });
        app.MapPost("/identity-cards/{id:guid}/relations", (Guid id, SetIdentificationCardModel model, Store store) =>
        {
            lock (store.Gate)
            {
                if (!store.Cards.Any(c => c.Id == id))
                    return ApiServer.Fail("Identity card not found", 404);
                var relation = new IdentificationCardRelationDto { CardId = id, SubjectId = model.SubjectId, SubjectType = model.SubjectType };
                store.CardRelations.Add(relation);
                return ApiServer.Ok(relation);
            }
        });
        app.MapPost("/identity-cards/{id:guid}/attach-scans", async (Guid id, HttpRequest request, Store store) =>
        {
            var files = await FileNames(request);
            lock (store.Gate)
            {
                var card = store.Cards.FirstOrDefault(c => c.Id == id);
                if (card is null || files is null || files.Count == 0)
                    return ApiServer.Fail(card is null ? "Identity card not found" : "No file was sent", card is null ? 404 : 400);
                card.Faces.AddRange(files);
                card.FaceCount = card.Faces.Count;
                return ApiServer.Ok<IdentificationCardDto>(card);
            }
        });

        // Documents of a subject (a client or an employee); files are uploaded and counted.
        app.MapGet("/documents/{subject}/{id:guid}", (SubjectNames subject, Guid id, Store store) =>
        {
            lock (store.Gate) return ApiServer.Ok(store.Documents.Where(d => d.SubjectId == id && d.SubjectType == subject).ToArray());
        });
        app.MapGet("/documents/{id:guid}/details", (Guid id, Store store) =>
        {
            lock (store.Gate) return Found(store.Documents.FirstOrDefault(d => d.Id == id), "Document");
        });
        app.MapPost("/documents/create", (CreateDocumentModel model, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(model.DisplayName) || model.SubjectId == Guid.Empty)
                return ApiServer.Fail("A subject and a name are required");
            var document = new DocumentDto
            {
                Id = Guid.NewGuid(), SubjectId = model.SubjectId, SubjectType = model.SubjectType,
                DisplayName = model.DisplayName, DocumentType = model.DocumentType, Purpose = model.Purpose
            };
            lock (store.Gate) store.Documents.Add(document);
            return ApiServer.Ok(document);
        });
        app.MapPut("/documents/{id:guid}/edit", (Guid id, EditDocumentModel model, Store store) =>
        {
            lock (store.Gate)
            {
                var document = store.Documents.FirstOrDefault(d => d.Id == id);
                if (document != null)
                    (document.DisplayName, document.DocumentType, document.Purpose) = (model.DisplayName, model.DocumentType, model.Purpose);
                return Found(document, "Document");
            }
        });
        app.MapDelete("/documents/{id:guid}/delete", (Guid id, Store store) =>
        {
            lock (store.Gate)
            {
                var document = store.Documents.FirstOrDefault(d => d.Id == id);
                if (document != null) store.Documents.Remove(document);
                return Found(document, "Document");
            }
        });
        app.MapPost("/documents/{id:guid}/attach-files", async (Guid id, HttpRequest request, Store store) =>
        {
            var files = await FileNames(request);
            lock (store.Gate)
            {
                var document = store.Documents.FirstOrDefault(d => d.Id == id);
                if (document is null || files is null || files.Count == 0)
                    return ApiServer.Fail(document is null ? "Document not found" : "No file was sent", document is null ? 404 : 400);
                document.FileCount += files.Count;
                return ApiServer.Ok(document);
            }
        });
    }
}
