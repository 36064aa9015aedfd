// Customers (jobs B1-B8): each test drives the customer pages' view models in the started app, as
// a signed-in field agent would, and checks what the app shows and what the server stores.
extern alias api;
using Microsoft.Extensions.DependencyInjection;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Views;
using QUAVERIX.ViewsModels;
using ApiClient = api::QUAVERIX.Models.Dtos.ClientDto;
using ApiCreateClient = api::QUAVERIX.Models.DataModels.CreateClientModel;
using Store = api::QUAVERIX.Api.Store;

namespace QUAVERIX.Tests;

/// <summary>
/// Tests in one xUnit collection share the single AppFixture, and xUnit runs them one after
/// another, so each test can rely on the app not being driven by another test at the same time.
/// </summary>
[Collection(AppCollection.Name)]
public class CustomerTests(AppFixture app)
{
    /// <summary>
    /// This runs as a field initializer, so UseMainThread is called each time xUnit builds an
    /// instance for a test, before the test body runs.
    /// </summary>
    readonly bool _onMainThread = app.UseMainThread();

    /// <summary>
    /// This is the country id that Seed gives every customer. B2 also expects it as the country a
    /// new customer gets when the country picker is left as loaded.
    /// </summary>
    static readonly Guid Cameroon = Guid.Parse("30000000-0000-0000-0000-000000000001");

    /// <summary>
    /// This is resolved from the API host's services on every access. The tests seed and check the
    /// server's store directly, without going through the app.
    /// </summary>
    Store Store => app.Api.Services.GetRequiredService<Store>();

    /// <summary>A customer of the agent, stored on the server.</summary>
    ApiClient Seed(string first) => Store.CreateClient(Store.FindUser("agent")!, new ApiCreateClient
    {
        FirstName = first, LastName = "Tester", Phone = "699" + Random.Shared.Next(100000, 999999), Email = first + "@mail.test",
        Dob = new DateTime(1990, 5, 1), CountryId = Cameroon, DailySavingsAmount = 1000
    });

    /// <summary>
    /// Six hex digits of a new GUID are appended, so names stay distinct across tests that share
    /// the store. For example, "Ada" becomes "Ada" followed by six hex digits, which a search or a
    /// Single lookup can then match exactly.
    /// </summary>
    static string Unique(string name) => name + Guid.NewGuid().ToString("N")[..6];

    /// <summary>Signs in as the agent if needed, closes what is open and shows the Customers tab.</summary>
    async Task<CustomerListViewModel> OpenListAsync()
    {
        // The Customers tab is only reached after a sign-in as the agent.
        await app.SignInAsync("agent", "Agent@123");
        await app.CloseAllAsync();
        // The "//" prefix makes this an absolute Shell route, so the tab is shown as the root of
        // the navigation rather than pushed on top of what was open.
        await Shell.Current.GoToAsync("//tabbar/Customers");
        var list = (CustomerListViewModel)(await app.WaitForPage<CustomersListPage>()).BindingContext;
        // This clears a search left by an earlier test, which could otherwise hide the customers
        // this test looks for.
        list.Searchquery = "";
        // Alerts raised while signing in or opening the list are dropped, so AlertMessageAsync
        // later reads only the alert caused by the test's own step.
        app.ClearAlerts();
        return list;
    }

    /// <summary>
    /// This returns the item the list itself holds, not the server's DTO, because the list commands
    /// are then handed that item.
    /// </summary>
    async Task<CustomerDto> FindInListAsync(CustomerListViewModel list, Guid id)
    {
        // One load at a time: the load the page started on appearing ends first.
        await app.WaitUntil(() => !list.IsBusy, "the list loaded");
        // A fresh load is forced once the first one has ended, so the list reflects what the store
        // holds now, including customers seeded just before.
        list.SyncCommand.Execute(null);
        await app.WaitUntil(() => list.FilteredCustomers.Any(c => c.Id == id), "the customer in the list");
        return list.FilteredCustomers.First(c => c.Id == id);
    }

    /// <summary>Taps the customer's details in the list and waits for the page to have appeared.</summary>
    async Task<ClientDetailViewModel> OpenDetailsAsync(Guid id)
    {
        var list = await OpenListAsync();
        var customer = await FindInListAsync(list, id);
        // The details page's appearances are counted before the tap. The wait after the tap then
        // needs a new one: if two were recorded, it waits for a third, so an appearance from an
        // earlier test cannot end the wait.
        var shown = app.Host.PagesShown.Count(p => p == nameof(ClientDetailPage));
        list.ViewDetailsCommand.Execute(customer);
        var page = await app.WaitForPage<ClientDetailPage>();
        await app.WaitUntil(() => app.Host.PagesShown.Count(p => p == nameof(ClientDetailPage)) > shown, "details to appear");
        return (ClientDetailViewModel)page.BindingContext;
    }

    /// <summary>
    /// This waits for the next alert and returns only its text.
    /// </summary>
    async Task<string> AlertMessageAsync() => (await app.WaitForAlert()).Message;

    [Fact]
    public async Task B1_ListSearchFiltersByName()
    {
        // Two customers are seeded with unique first names, so a search by one of them should
        // leave exactly one match.
        var (zephyr, quill) = (Seed(Unique("Zephyr")), Seed(Unique("Quill")));
        var list = await OpenListAsync();
        // The wait is for Quill, so the list holds a customer the search must filter out.
        await FindInListAsync(list, quill.Id);
        list.Searchquery1 = zephyr.FirstName;
        list.SearchCommand.Execute(null);
        // Assert.Single fails on zero or on several matches, so this checks both that the filter
        // keeps Zephyr and that it drops Quill.
        Assert.Equal(zephyr.Id, Assert.Single(list.FilteredCustomers).Id);
    }

    [Fact]
    public async Task B1_ActivateFromListMakesCustomerActive()
    {
        var client = Seed(Unique("Ada"));
        var list = await OpenListAsync();
        // Unlike the other row commands, ActivateCommand is given the customer's id, not the list
        // item.
        list.ActivateCommand.Execute((await FindInListAsync(list, client.Id)).Id);
        await app.WaitUntil(() => list.FilteredCustomers.Any(c => c.Id == client.Id && c.State == "Active"), "the customer active");
        // The list showing Active is not enough: the server must hold the new state too.
        Assert.Equal("Active", Store.FindClient(client.Id)!.State);
    }

    [Fact]
    public async Task B1_CollectAndWithdrawalOpenTheirPages()
    {
        var client = Seed(Unique("Cleo"));
        client.State = "Active";
        var list = await OpenListAsync();
        var customer = await FindInListAsync(list, client.Id);
        list.CashCollectCommand.Execute(customer);
        await app.WaitForPage<CashCollectPage>();
        // Popping returns to the list, so the next WaitForPage finds the withdrawal page newly on
        // top and not the collect page.
        await Shell.Current.Navigation.PopAsync();
        list.WithdrawalCommand.Execute(customer);
        await app.WaitForPage<CreateWithdrawalPage>();
    }

    [Fact]
    public async Task B1_DeleteRemovesCustomer()
    {
        var client = Seed(Unique("Otto"));
        var list = await OpenListAsync();
        list.DeleteCommand.Execute(await FindInListAsync(list, client.Id));
        // The test waits for the row to leave the list, then checks that the server no longer
        // finds the customer.
        await app.WaitUntil(() => list.FilteredCustomers.All(c => c.Id != client.Id), "the customer gone from the list");
        Assert.Null(Store.FindClient(client.Id));
    }

    [Fact]
    public async Task B2_CreateCustomerAppearsInList()
    {
        var list = await OpenListAsync();
        list.AddCustomerCommand.Execute(null);
        var vm = (CreateCustomerViewModel)(await app.WaitForPage<CreateCustomerPage>()).BindingContext;
        // Countries load after the page opens. The test never picks one, so the stored country is
        // whatever the view model selected, which must be Cameroon.
        await app.WaitUntil(() => vm.SelectedCountry != null, "countries");
        var name = Unique("Bella");
        (vm.Phone, vm.FirstName, vm.LastName, vm.DailySavingsAmount) = ("677123456", name, "Nkemi", 2500);
        vm.CreateCommand.Execute(null);

        // The success alert carries the translated "success" text, whatever the current language.
        Assert.Equal(TranslateService.Translate("success"), await AlertMessageAsync());
        // The unique first name makes Single find exactly this new customer among all stored ones.
        var stored = Store.Clients.Single(c => c.FirstName == name);
        // A new customer is stored as "Created", with the typed savings amount turned into the
        // decimal 2500.
        Assert.Equal(("Created", 2500m, Cameroon), (stored.State, stored.DailySavingsAmount, stored.CountryId));
        await app.WaitUntil(() => list.FilteredCustomers.Any(c => c.Id == stored.Id), "the new customer in the list");
    }

    [Fact]
    public async Task B2_RequiredFieldsAreRefused()
    {
        var list = await OpenListAsync();
        list.AddCustomerCommand.Execute(null);
        var vm = (CreateCustomerViewModel)(await app.WaitForPage<CreateCustomerPage>()).BindingContext;
        // The count before the attempt lets the test prove that the refused form stored nothing.
        var count = Store.Clients.Count;
        (vm.FirstName, vm.DailySavingsAmount) = ("NoPhone", 100);
        // The phone and last name are left empty, and this must give the RequiredFields alert.
        vm.CreateCommand.Execute(null);

        Assert.Equal(TranslateService.Translate("RequiredFields"), await AlertMessageAsync());
        Assert.Equal(count, Store.Clients.Count);
    }

    [Fact]
    public async Task B3_DetailsSwitchActivatesAndLocks()
    {
        var business = Seed(Unique("Biz"));
        // The business type id is set on the object Seed returned. The details must then show the
        // type named Services.
        business.BusinessTypeId = Guid.Parse("50000000-0000-0000-0000-000000000002");
        Assert.Equal("Services", (await OpenDetailsAsync(business.Id)).SelectedBusinessType?.DisplayName);
        var client = Seed(Unique("Dora"));
        var vm = await OpenDetailsAsync(client.Id);
        Assert.Equal((client.ClientNo, client.FirstName, "Created"), (vm.ClientNo, vm.FirstName, vm.Status));
        Assert.Null(vm.SelectedBusinessType);
        // The business type picker must be bound to the view model's list of business types.
        Assert.Contains(app.CurrentPage!.GetVisualTreeDescendants().OfType<Picker>(), p => p.ItemsSource == vm.BusinessTypes);

        // The details page holds exactly one Switch. Turning it on must give Active, and turning
        // it off must give Locked rather than Created.
        var toggle = app.CurrentPage!.GetVisualTreeDescendants().OfType<Switch>().Single();
        toggle.IsToggled = true;
        await app.WaitUntil(() => vm.Status == "Active", "the state Active");
        toggle.IsToggled = false;
        await app.WaitUntil(() => vm.Status == "Locked", "the state Locked");
        // The final Locked state must also be on the server, not only in the view model.
        Assert.Equal("Locked", Store.FindClient(client.Id)!.State);
    }

    [Fact]
    public async Task B4_EditCustomerChangesNames()
    {
        var client = Seed(Unique("Eve"));
        var list = await OpenListAsync();
        var vm = ServiceHelper.GetService<EditCustomerViewModel>();
        // SetClient is called before the page is pushed, so the page opens with the customer
        // already set.
        vm.SetClient(await FindInListAsync(list, client.Id));
        await Shell.Current.Navigation.PushAsync(ServiceHelper.GetService<EditCustomerPage>());
        ((EditCustomerViewModel)(await app.WaitForPage<EditCustomerPage>()).BindingContext).LastName = "Renamed";
        vm.EditCommand.Execute(null);

        Assert.Equal(TranslateService.Translate("success"), await AlertMessageAsync());
        // These checks read the object Seed returned. The last name must be changed while the
        // first name and the savings amount of 1000 from Seed stay as they were.
        Assert.Equal(("Renamed", client.FirstName, 1000m), (client.LastName, client.FirstName, client.DailySavingsAmount));
    }

    [Fact]
    public async Task B5_CreateAccountShowsInDetails()
    {
        // Another customer's details are opened first, so the account page must take the customer
        // shown now, not one opened earlier.
        await OpenDetailsAsync(Seed(Unique("Other")).Id);
        var client = Seed(Unique("Finn"));
        var details = await OpenDetailsAsync(client.Id);
        // The page's button, as a user taps it after opening another customer first.
        app.CurrentPage!.GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == TranslateService.Translate("AddAccount")).Command.Execute(null);
        var vm = (CreateClientAccountViewModel)(await app.WaitForPage<CreateClientAccountPage>()).BindingContext;
        // Currencies load asynchronously, so the test waits for them before picking XAF from the
        // list.
        await app.WaitUntil(() => vm.Currencies.Count > 0, "currencies");
        (vm.DisplayName, vm.SelectedCurrency) = ("Savings", vm.Currencies.First(c => c.Code == "XAF"));
        vm.CreateCommand.Execute(null);

        // The account must show in Finn's details view model, as the only account, once the create
        // page is done.
        await app.WaitUntil(() => details.ClientAccounts.Count == 1, "the account in the details");
        // A new account starts with a balance of 0.
        Assert.Equal(("Savings", "XAF", 0m), (details.ClientAccounts[0].DisplayName, details.ClientAccounts[0].CurrencyCode, details.ClientAccounts[0].Balance));
        Assert.Single(Store.Accounts, a => a.ClientId == client.Id);
    }

    [Fact]
    public async Task B6_ContactCreateEditShowDelete()
    {
        var client = Seed(Unique("Gus"));
        var details = await OpenDetailsAsync(client.Id);
        details.CreateContactCommand.Execute(null);
        var create = (CreateContactViewModel)(await app.WaitForPage<CreateContactPage>()).BindingContext;
        (create.DisplayName, create.Code, create.Value) = ("Brother", ContactCode.PrimaryPhone, "655000111");
        // AddContactDetails adds the typed code and value as a detail before the contact is
        // created; the single detail checked below comes from this step.
        create.AddContactDetails.Execute(null);
        create.CreateContactCommand.Execute(null);
        await app.WaitUntil(() => details.Contacts.Count == 1, "the contact in the details");
        var contact = details.Contacts[0];
        Assert.Equal("655000111", Assert.Single(contact.ContactDetails).Value);

        details.EditCommand.Execute(contact.Id);
        var edit = (EditContactViewModel)(await app.WaitForPage<EditContactPage>()).BindingContext;
        // The test waits for the contact to load before renaming, so the loaded name cannot
        // replace the typed one afterwards.
        await app.WaitUntil(() => edit.Model.DisplayName == "Brother", "the contact loaded");
        edit.Model.DisplayName = "Elder brother";
        edit.EditCommand.Execute(null);
        // Success is judged by the server's stored contact, found by id, carrying the new name.
        await app.WaitUntil(() => Store.Contacts.Any(c => c.Id == contact.Id && c.DisplayName == "Elder brother"), "the contact renamed");

        // Earlier alerts are cleared, so the alert read next is the one ShowDetails raises.
        app.ClearAlerts();
        details.ShowDetailsCommand.Execute(contact.ContactDetails[0]);
        // The detail is shown as its code name, a colon and its value.
        Assert.Equal("PrimaryPhone: 655000111", await AlertMessageAsync());
        // DeleteCommand takes the contact's id, and the test then waits for the server to drop it.
        details.DeleteCommand.Execute(contact.Id);
        await app.WaitUntil(() => Store.Contacts.All(c => c.Id != contact.Id), "the contact deleted");
    }

    [Fact]
    public async Task B7_IdentityCardWithTwoScans()
    {
        var client = Seed(Unique("Hana"));
        var details = await OpenDetailsAsync(client.Id);
        // A freshly seeded customer has no identity card yet.
        Assert.False(details.IsCardExist);
        details.CreateCardCommand.Execute(null);
        var card = (CreateIdentityCardViewModel)(await app.WaitForPage<CreateIdentityCardPage>()).BindingContext;
        await app.WaitUntil(() => card.SelectedCountry != null, "countries");
        (card.CardNo, card.IssuedOn, card.ExpireOn) = ("CM-778899", DateTime.Today.AddYears(-1), DateTime.Today.AddYears(9));
        card.CreateCommand.Execute(null);
        Assert.Equal(TranslateService.Translate("success"), await AlertMessageAsync());

        // The details are opened again so that IsCardExist reflects the card just stored.
        details = await OpenDetailsAsync(client.Id);
        Assert.True(details.IsCardExist);
        details.AttachScanCommand.Execute(null);
        var scans = (AttachScanViewModel)(await app.WaitForPage<AttachScanPage>()).BindingContext;
        scans.AttachCommand.Execute(null);
        // Attaching before any file is picked must be refused with this message.
        Assert.Equal("No file was sent", await AlertMessageAsync());
        // Files picked after that attempt go up from the same page.
        app.Host.GiveFiles(TempFile("front.jpg"));
        scans.PickFileCommand.Execute(null);
        app.Host.GiveFiles(TempFile("back.jpg"));
        scans.TakePictureCommand.Execute(null);
        await app.WaitUntil(() => scans.FileCount == 2, "two files");
        scans.AttachCommand.Execute(null);

        // The stored card for this customer must end up with both faces.
        await app.WaitUntil(() => Store.Cards.Any(c => c.SubjectId == client.Id && c.FaceCount == 2), "two scans stored");
    }

    [Fact]
    public async Task B8_DocumentCreateAndEdit()
    {
        var client = Seed(Unique("Ivo"));
        // This only signs in and resets navigation; the document page is then pushed by hand.
        await OpenListAsync();
        var create = ServiceHelper.GetService<CreateDocumentViewModel>();
        // The document is tied to this customer through its id and the Client subject name before
        // the page is built with this view model.
        create.SetSubjectDetails(client.Id, SubjectNames.Client);
        await Shell.Current.Navigation.PushAsync(new CreateDocumentPage(create));
        (create.Model.DisplayName, create.Model.DocumentType) = ("Contract", DocumentType.Agreement);
        app.Host.GiveFiles(TempFile("contract.pdf"));
        create.PickFileCommand.Execute(null);
        // The test waits for the picked file to register before creating, so the document goes up
        // with one file.
        await app.WaitUntil(() => create.FileCount == 1, "the file picked");
        create.CreateCommand.Execute(null);
        await app.WaitUntil(() => Store.Documents.Any(d => d.SubjectId == client.Id && d.FileCount == 1), "the document stored");

        // Single also proves that only one document was stored for this customer.
        var document = Store.Documents.Single(d => d.SubjectId == client.Id);
        var edit = ServiceHelper.GetService<EditDocumentViewModel>();
        // SetId is awaited before the page is pushed, so the page opens on the loaded document.
        await edit.SetId(document.Id);
        await Shell.Current.Navigation.PushAsync(ServiceHelper.GetService<EditDocumentPage>());
        ((EditDocumentViewModel)(await app.WaitForPage<EditDocumentPage>()).BindingContext).Model.Purpose = "Account opening";
        edit.EditCommand.Execute(null);
        // The object taken from Store.Documents is read again, so the new purpose must have
        // reached the server's document.
        await app.WaitUntil(() => document.Purpose == "Account opening", "the document edited");
    }

    static string TempFile(string name)
    {
        // The name gets a six-hex-digit part from a new GUID and ends with the given name, so its
        // extension is kept and repeated runs do not collide. For example, "front.jpg" gives
        // "quaverix-" plus six hex digits plus "front.jpg".
        var path = Path.Combine(Path.GetTempPath(), "quaverix-" + Guid.NewGuid().ToString("N")[..6] + name);
        // The file's content is just four bytes: the tests only need a file that exists.
        File.WriteAllBytes(path, [1, 2, 3, 4]);
        return path;
    }
}
