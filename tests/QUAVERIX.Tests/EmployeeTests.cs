// Employees (jobs D1-D4): each test drives the employee pages' view models in the started app, as a
// signed-in administrator (or another role) would, and checks what the app shows and the server stores.
extern alias api;
using Microsoft.Extensions.DependencyInjection;
using QUAVERIX.Helpers;
using QUAVERIX.Views;
using QUAVERIX.ViewsModels;
using ApiCreateEmployee = api::QUAVERIX.Models.DataModels.CreateEmployeeModel;
using ApiEmployee = api::QUAVERIX.Models.Dtos.EmployeeDto;
using Store = api::QUAVERIX.Api.Store;

namespace QUAVERIX.Tests;

/// <summary>
/// Tests in this collection share the app fixture and run one after another.
/// </summary>
[Collection(AppCollection.Name)]
public class EmployeeTests(AppFixture app)
{
    /// <summary>
    /// This runs as each test's instance is built, before the test body.
    /// </summary>
    readonly bool _onMainThread = app.UseMainThread();

    /// <summary>
    /// This is the country id that Seed gives each employee.
    /// </summary>
    static readonly Guid Cameroon = Guid.Parse("30000000-0000-0000-0000-000000000001");

    Store Store => app.Api.Services.GetRequiredService<Store>();

    /// <summary>
    /// Six hex digits of a new GUID are appended, so names and emails stay distinct across tests
    /// that share the store.
    /// </summary>
    static string Unique(string name) => name + Guid.NewGuid().ToString("N")[..6];

    /// <summary>
    /// The result is "69" followed by seven random digits, nine digits in all, such as "69" then
    /// "1234567".
    /// </summary>
    static string NewPhone() => "69" + Random.Shared.Next(1000000, 9999999);

    /// <summary>An employee created on the server by the administrator.</summary>
    ApiEmployee Seed(string first) => Store.CreateEmployee(new ApiCreateEmployee
    {
        FirstName = first, LastName = "Tester", Phone = NewPhone(), Email = first + "@mail.test", UserPassword = "Pass@123",
        Dob = new DateTime(1975, 5, 1), HiredOn = DateTime.UtcNow, CountryId = Cameroon, Roles = ["organization_bgo"]
    }, Store.FindUser("admin")!).Employee!;

    /// <summary>Signs in through the sign-in page if another user (or none) is signed in, then closes what is open.</summary>
    async Task SignInAsync(string login, string password)
    {
        // After the sign-in, whatever was open is closed, so each test starts from the tabs.
        await app.SignInAsync(login, password);
        await app.CloseAllAsync();
    }

    async Task<EmployeeListViewModel> OpenListAsync()
    {
        await SignInAsync("admin", "Admin@123");
        await Shell.Current.GoToAsync("//tabbar/Employees");
        // This returns at once, without waiting for the list to load; callers wait for the rows
        // they need.
        return (EmployeeListViewModel)(await app.WaitForPage<EmployeeListPage>()).BindingContext;
    }

    /// <summary>Taps the employee in the list and waits for its details.</summary>
    async Task<EmployeeDetailsViewModel> OpenDetailsAsync(Guid id)
    {
        var list = await OpenListAsync();
        // The list is loaded again, so an employee seeded just before shows in it.
        list.LoadCommand.Execute(null);
        await app.WaitUntil(() => list.Employees.Any(e => e.Id == id), "the employee in the list");
        list.DetailsCommand.Execute(list.Employees.First(e => e.Id == id));
        var details = (EmployeeDetailsViewModel)(await app.WaitForPage<EmployeeDetailsPage>()).BindingContext;
        // The details are ready only once they hold this employee and the view model is no longer
        // busy.
        await app.WaitUntil(() => details.CurrentEmployee?.Id == id && !details.IsBusy, "the employee's details");
        return details;
    }

    async Task<CreateEmployeeViewModel> OpenCreateAsync(string login, string password)
    {
        await SignInAsync(login, password);
        // A relative route, so the create page is pushed above the current page.
        await Shell.Current.GoToAsync("CreateEmployeePage");
        var vm = (CreateEmployeeViewModel)(await app.WaitForPage<CreateEmployeePage>()).BindingContext;
        // Roles and countries load asynchronously, and the form is only filled once both are set
        // and the view model is idle.
        await app.WaitUntil(() => vm.Roles != null && vm.Countries != null && !vm.IsBusy, "countries and roles");
        return vm;
    }

    [Fact]
    public async Task D1_EmployeesTabListsEmployeesAndOpensOne()
    {
        var list = await OpenListAsync();
        // The employee numbered EMP0003 is the agent account seeded with the server.
        await app.WaitUntil(() => list.Employees.Any(e => e.EmployeeNo == "EMP0003"), "the agent in the list");
        var agent = list.Employees.First(e => e.EmployeeNo == "EMP0003");
        Assert.Equal(("Bruno Agent", "Active"), (agent.DisplayName, agent.State));

        list.DetailsCommand.Execute(agent);
        var details = (EmployeeDetailsViewModel)(await app.WaitForPage<EmployeeDetailsPage>()).BindingContext;
        await app.WaitUntil(() => details.CurrentEmployee?.Id == agent.Id, "the agent's details");
        // Opening the agent must load its email into the details.
        Assert.Equal("agent@quaverix.test", details.CurrentEmployee.Email);
    }

    [Fact]
    public async Task D2_AdministratorCreatesAnEmployeeWhoCanSignIn()
    {
        var vm = await OpenCreateAsync("admin", "Admin@123");
        // The role picker shows the role that is sent when it is left untouched.
        var rolePicker = app.CurrentPage!.GetVisualTreeDescendants().OfType<Picker>().Single(p => p.ItemsSource == vm.Roles);
        // Before any choice, the role the view model would send must be the one the picker shows.
        Assert.Same(vm.SelectedRole, rolePicker.SelectedItem);
        var email = Unique("eva") + "@mail.test";
        (vm.FirstName, vm.LastName, vm.Email, vm.Phone, vm.Address, vm.UserPassword) = ("Eva", "Tester", email, NewPhone(), "Douala", "Eva@12345");
        vm.IsFemale = true;
        // The role is then set explicitly to organization_bgo, which is the only role expected
        // after signing in.
        vm.SelectedRole = vm.Roles.First(r => r.Description == "organization_bgo");
        vm.CreateCommand.Execute(null);

        Assert.Equal(TranslateService.Translate("success"), (await app.WaitForAlert()).Message);
        var stored = Store.Employees.Single(e => e.Email == email);
        // Checking IsFemale must store the employee as Female, and a new employee is stored as
        // Active.
        Assert.Equal(("Active", api::QUAVERIX.Models.Gender.Female), (stored.State, stored.Gender));

        // A page made without its view model handed in, as from a template, uses the one its XAML declares.
        var bare = new CreateEmployeePage();
        await Shell.Current.Navigation.PushAsync(bare);
        // Countries?.Count is null until countries load, and a comparison with null is false, so
        // the wait goes on until at least one country is there.
        await app.WaitUntil(() => ((CreateEmployeeViewModel)bare.BindingContext).Countries?.Count > 0, "countries on a page made without its view model");

        // The new employee's own email and password must work for signing in.
        await SignInAsync(email, "Eva@12345");
        Assert.Equal(["organization_bgo"], RuntimeStorage.Instance().CurrentUser.Roles.Select(r => r.Role.Code));
    }

    [Fact]
    public async Task D3_MyProfileShowsTheSignedInEmployee()
    {
        await SignInAsync("admin", "Admin@123");
        ((AppShellViewModel)Shell.Current.BindingContext).NavigateToMyProfileCommand.Execute(null);
        var vm = (EmployeeDetailsViewModel)(await app.WaitForPage<EmployeeDetailsPage>()).BindingContext;
        // The profile is ready once an employee is loaded and the view model is idle.
        await app.WaitUntil(() => vm.CurrentEmployee != null && !vm.IsBusy, "my profile");

        // EMP0001, Alice, is the administrator signed in here.
        Assert.Equal(("EMP0001", "Alice"), (vm.CurrentEmployee.EmployeeNo, vm.CurrentEmployee.FirstName));
        Assert.Equal("Cameroon", vm.SelectedCountry.DisplayName);
        // The administrator is shown as female, activated and with no identity card.
        Assert.True(vm.IsFemale && vm.IsActivated && !vm.Cardexist);
    }

    [Fact]
    public async Task D3_LockAndUnlockAnEmployee()
    {
        var employee = Seed(Unique("Lock"));
        var details = await OpenDetailsAsync(employee.Id);
        Assert.True(details.IsActivated);

        // Setting IsActivated alone must lock the employee: no command is run.
        details.IsActivated = false;
        await app.WaitUntil(() => details.CurrentEmployee.State == "Locked", "the employee locked");
        Assert.Equal("Locked", Store.FindEmployee(employee.Id)!.State);

        details.IsActivated = true;
        await app.WaitUntil(() => details.CurrentEmployee.State == "Active", "the employee unlocked");
        // Both the shown state and the stored state are checked after each change.
        Assert.Equal("Active", Store.FindEmployee(employee.Id)!.State);
    }

    [Fact]
    public async Task D3_UpdateSavesWhatIsTypedOnThePage()
    {
        var employee = Seed(Unique("Edit"));
        var details = await OpenDetailsAsync(employee.Id);
        // The controls are collected once, while the details page is current, and are then typed
        // into as a user would, rather than setting the view model.
        var controls = app.CurrentPage!.GetVisualTreeDescendants();
        var birthDate = controls.OfType<DatePicker>().Single();
        // The date picker must show the birth date Seed gave.
        Assert.Equal(new DateTime(1975, 5, 1), birthDate.Date);

        var entries = controls.OfType<CustomEntry>().ToList();
        // Entries are found by the text they show, so each value must appear in exactly one entry.
        // A null text matches the address entry, because Seed sets no address.
        CustomEntry Showing(string? text) => entries.Single(e => e.Text == text);
        var (phone, email) = (NewPhone(), Unique("edited") + "@mail.test");
        (Showing(employee.Phone).Text, Showing(null).Text, Showing(employee.Email).Text) = (phone, "Bafoussam", email);
        (Showing(employee.FirstName).Text, Showing("Tester").Text) = ("Edited", "Renamed");
        var gabon = details.Countries.First(c => c.DisplayName == "Gabon");
        controls.OfType<Picker>().Single(p => p.ItemsSource == details.Countries).SelectedItem = gabon;
        birthDate.Date = new DateTime(1970, 2, 3);
        // The last radio button on the page must mean Female, which is checked against the stored
        // gender below.
        controls.OfType<RadioButton>().Last().IsChecked = true;
        // Alerts already raised are counted, so the wait after the update accepts only a later
        // alert.
        var seen = app.Alerts.Count;
        details.UpdateEmployeeCommand.Execute(null);

        Assert.Equal(TranslateService.Translate("success"), (await app.WaitForAlert(seen)).Message);
        var stored = Store.FindEmployee(employee.Id)!;
        Assert.Equal((phone, "Bafoussam", email, "Edited", "Renamed"), (stored.Phone, stored.Address, stored.Email, stored.FirstName, stored.LastName));
        Assert.Equal((gabon.Id, new DateTime(1970, 2, 3), api::QUAVERIX.Models.Gender.Female), (stored.CountryId, stored.Dob, stored.Gender));
    }

    [Fact]
    public async Task D4_GenerateTokenAndActivationPagesOpen()
    {
        await SignInAsync("admin", "Admin@123");
        await Shell.Current.GoToAsync("GenerateTokenPage");
        var token = (GenerateTokenViewModel)(await app.WaitForPage<GenerateTokenPage>()).BindingContext;
        token.ReturnCommand.Execute(null);
        // ReturnCommand must lead away from the token page.
        await app.WaitUntil(() => app.CurrentPage is not GenerateTokenPage, "the way back");

        // The page is taken from the app host's services and pushed by hand.
        var activation = app.Host.Services.GetRequiredService<ActivationPage>();
        await Shell.Current.Navigation.PushAsync(activation);
        await app.WaitForPage<ActivationPage>();
        activation.IsBusy = true;
        // Setting the page's IsBusy must start the activity indicator in its root Grid.
        Assert.True(((Grid)activation.Content).Children.OfType<ActivityIndicator>().Single().IsRunning);
    }

    [Theory]
    [InlineData("not-an-email", "671234567")]
    [InlineData("ok@mail.test", "+237671234567")]
    public async Task CreateRefusesABadEmailOrPhone(string email, string phone)
    {
        var vm = await OpenCreateAsync("admin", "Admin@123");
        var first = Unique("Bad");
        (vm.FirstName, vm.LastName, vm.Email, vm.Phone, vm.UserPassword) = (first, "Tester", email, phone, "Bad@12345");
        vm.CreateCommand.Execute(null);

        Assert.Equal(TranslateService.Translate("registrationex"), (await app.WaitForAlert()).Message);
        // A refused form must leave no employee with this unique first name in the store.
        Assert.DoesNotContain(Store.Employees, e => e.FirstName == first);
    }

    [Fact]
    public async Task RolesOfferedFollowTheCreatorsRoles()
    {
        var vm = await OpenCreateAsync("supervisor", "Super@123");
        // The roles a creator may give depend on the creator's own roles: the supervisor is
        // offered these three, in this order.
        Assert.Equal(["organization_office_admin", "organization_client", "organization_bgo"], vm.Roles.Select(r => r.Description));

        vm = await OpenCreateAsync("agent", "Agent@123");
        // An agent may only create customers' accounts, so organization_client is the only role
        // offered.
        Assert.Equal(["organization_client"], vm.Roles.Select(r => r.Description));
    }
}
