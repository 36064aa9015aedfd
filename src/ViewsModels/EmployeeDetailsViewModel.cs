/*
 * Shows one employee and lets the user edit it. LoadEmployeeAsync fetches the record (by
 * EmployeeId, or the signed-in user's own when EmployeeId is null), then the countries, the ID
 * card, the contacts and the documents, filling the bound collections in that order. BindEmployee
 * copies an employee into CurrentEmployee, the gender flags and IsActivated, and sets EmployeeId.
 * The _isLoading flag separates state shown from the server from a switch the user toggles; only a
 * user toggle makes IsActivated lock or unlock the employee. The create commands hand
 * CurrentEmployee's Id to other pages, so they need a loaded employee.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using QUAVERIX.Views;

namespace QUAVERIX.ViewsModels;

/// <summary>
/// One employee's details, ID card, contacts and documents. With no EmployeeId it shows the
/// signed-in user's own employee record (my profile).
/// </summary>
public class EmployeeDetailsViewModel : INotifyPropertyChanged
{
    private readonly EmployeeService _employeeService;
    private readonly ContactsService _contactsService;
    private readonly IdentityCardService _cardService;
    private readonly DocumentService _documentService;
    private EmployeeDto _currentEmployee;
    /// <summary>
    /// Null when the employee has no card or the card lookup failed; Cardexist mirrors that.
    /// </summary>
    private IdentificationCardWithFacesDto _idCard;
    private DirectoryItemDto _selectedCountry;
    private bool isBusy;
    private bool _isActivated;
    private bool _cardexist;
    private bool _isMale;
    private bool _isFemale;
    /// <summary>
    /// True while values come from the server, so setting IsActivated then only updates the switch.
    /// </summary>
    private bool _isLoading;

    public EmployeeDetailsViewModel(EmployeeService employeeService, ContactsService contactsService, IdentityCardService cardService, DocumentService documentService)
    {
        _employeeService = employeeService;
        _contactsService = contactsService;
        _cardService = cardService;
        _documentService = documentService;
        Countries = new ObservableCollection<DirectoryItemDto>();
        Contacts = new ObservableCollection<ContactDto>();
        MyDocuments = new ObservableCollection<DocumentDto>();
        LoadCommand = new Command(async () => await LoadEmployeeAsync());
        UpdateEmployeeCommand = new Command(async () => await UpdateEmployeeAsync());
        CreateCardCommand = new Command(async () => await CreateCardAsync());
        // Needs a loaded card, since it reads _idCard.Id when the command runs.
        AttachScanCommand = new Command(async () => await Shell.Current.Navigation.PushAsync(new AttachScanPage(_idCard.Id)));
        CreateContactCommand = new Command(async () => await CreateContactAsync());
        CreateDocumentCommand = new Command(async () => await CreateDocumentAsync());
    }

    public EmployeeDetailsViewModel() : this(
        ServiceHelper.GetService<EmployeeService>(),
        ServiceHelper.GetService<ContactsService>(),
        ServiceHelper.GetService<IdentityCardService>(),
        ServiceHelper.GetService<DocumentService>())
    {
    }

    public Command LoadCommand { get; private set; }
    public Command UpdateEmployeeCommand { get; private set; }
    public Command CreateCardCommand { get; private set; }
    public Command AttachScanCommand { get; private set; }
    public Command CreateContactCommand { get; private set; }
    public Command CreateDocumentCommand { get; private set; }

    /// <summary>The employee shown; null means the signed-in user's own record.</summary>
    public Guid? EmployeeId { get; set; }

    public ObservableCollection<DirectoryItemDto> Countries { get; private set; }
    public ObservableCollection<ContactDto> Contacts { get; private set; }
    public ObservableCollection<DocumentDto> MyDocuments { get; private set; }

    public EmployeeDto CurrentEmployee
    {
        get { return _currentEmployee; }
        set
        {
            _currentEmployee = value;
            OnPropertyChanged(nameof(CurrentEmployee));
        }
    }

    public DirectoryItemDto SelectedCountry
    {
        get { return _selectedCountry; }
        set
        {
            _selectedCountry = value;
            OnPropertyChanged(nameof(SelectedCountry));
        }
    }

    /// <summary>
    /// Switched by the user, it locks or unlocks the employee on the server; while loading it only
    /// shows the state.
    /// </summary>
    public bool IsActivated
    {
        get { return _isActivated; }
        set
        {
            // Returning early on an equal value stops a rebind with the same state from raising
            // events or calling the server.
            if (_isActivated == value)
                return;
            _isActivated = value;
            OnPropertyChanged(nameof(IsActivated));
            // The call is fire-and-forget: the setter returns at once and ChangeStateAsync reports
            // its own result. For example, an Active employee switched off by the user calls
            // LockEmployee, while the same false value set by BindEmployee calls nothing.
            if (!_isLoading && CurrentEmployee != null)
                _ = ChangeStateAsync(value);
        }
    }

    public bool Cardexist
    {
        get { return _cardexist; }
        set
        {
            _cardexist = value;
            OnPropertyChanged(nameof(Cardexist));
        }
    }

    public bool IsMale
    {
        get { return _isMale; }
        set
        {
            _isMale = value;
            OnPropertyChanged(nameof(IsMale));
        }
    }

    public bool IsFemale
    {
        get { return _isFemale; }
        set
        {
            _isFemale = value;
            OnPropertyChanged(nameof(IsFemale));
        }
    }

    public bool IsBusy
    {
        get { return isBusy; }
        set
        {
            // Only a real change raises PropertyChanged.
            if (isBusy != value)
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public async Task LoadEmployeeAsync()
    {
        IsBusy = true;
        // Set before any binding, so IsActivated values set during the load never reach the
        // server. The finally block clears it even on the early return below.
        _isLoading = true;
        try
        {
            // A null EmployeeId loads the signed-in user's record. BindEmployee then sets
            // EmployeeId, so a later reload asks for that employee by its Id.
            var response = EmployeeId == null
                ? await _employeeService.GetCurrentEmployee()
                : await _employeeService.GetEmployeeDetails(EmployeeId.ToString());
            if (!response.Success || response.ResponseData == null)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
                return;
            }
            BindEmployee(response.ResponseData);
            var countries = await RuntimeStorage.Instance().GetCountries();
            Countries.Clear();
            foreach (var country in countries)
                Countries.Add(country);
            // Countries are filled before the match so the employee's country can be found; no
            // match leaves SelectedCountry null.
            SelectedCountry = Countries.FirstOrDefault(x => x.Id == CurrentEmployee.CountryId);

            var card = await _cardService.GetIdCardForSubjectAsync(CurrentEmployee.Id);
            // A failed card lookup is treated as no card, not as an error.
            _idCard = card.Success ? card.ResponseData : null;
            Cardexist = _idCard != null;

            var contacts = await _contactsService.GetContactsForEntityAsync(CurrentEmployee.Id, SubjectNames.Employee);
            Contacts.Clear();
            // Null data from a failed call clears the list and adds nothing.
            foreach (var contact in contacts.ResponseData ?? [])
                Contacts.Add(contact);

            var documents = await _documentService.GetForEntityAsync(CurrentEmployee.Id, SubjectNames.Employee);
            MyDocuments.Clear();
            foreach (var document in documents.ResponseData ?? [])
                MyDocuments.Add(document);
        }
        catch (Exception ex)
        {
            await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
        }
        finally
        {
            _isLoading = false;
            IsBusy = false;
        }
    }

    private void BindEmployee(EmployeeDto employee)
    {
        // Saves and restores the flag. When called from LoadEmployeeAsync it leaves loading on,
        // and when called from ChangeStateAsync or UpdateEmployeeAsync it turns loading back off
        // afterwards.
        var loading = _isLoading;
        _isLoading = true;
        CurrentEmployee = employee;
        EmployeeId = employee.Id;
        IsMale = employee.Gender == Gender.Male;
        IsFemale = employee.Gender == Gender.Female;
        // Only the state name "Active" turns the switch on; any other state shows it off.
        IsActivated = employee.State == nameof(BusinessEntityState.Active);
        _isLoading = loading;
    }

    public async Task ChangeStateAsync(bool activate)
    {
        IsBusy = true;
        try
        {
            var id = CurrentEmployee.Id.ToString();
            // True unlocks and false locks. The employee the server returns is bound, so the
            // switch shows the state the server reports.
            var response = activate ? await _employeeService.UnlockEmployee(id) : await _employeeService.LockEmployee(id);
            var title = TranslateService.Translate(activate ? "unlock" : "lock");
            if (response.Success && response.ResponseData != null)
            {
                BindEmployee(response.ResponseData);
                await AlertService.DisplayAlertAsync(title, TranslateService.Translate("success"));
            }
            else
            {
                // The switch goes back to the state the server still holds.
                BindEmployee(CurrentEmployee);
                await AlertService.DisplayAlertAsync(title, response.Error ?? "");
            }
        }
        catch (Exception ex)
        {
            await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async Task UpdateEmployeeAsync()
    {
        IsBusy = true;
        try
        {
            // The model is built from CurrentEmployee's current field values, with the picked
            // country (or the stored one when none is picked) and a gender taken from IsMale
            // alone.
            var model = new EditEmployeeModel
            {
                FirstName = CurrentEmployee.FirstName,
                LastName = CurrentEmployee.LastName,
                Title = CurrentEmployee.Title,
                Phone = CurrentEmployee.Phone,
                Email = CurrentEmployee.Email,
                Address = CurrentEmployee.Address,
                Dob = CurrentEmployee.Dob,
                CountryId = SelectedCountry?.Id ?? CurrentEmployee.CountryId,
                Gender = IsMale ? Gender.Male : Gender.Female,
            };
            var response = await _employeeService.ModifyEmployee(CurrentEmployee.Id.ToString(), model);
            if (response.Success && response.ResponseData != null)
            {
                // The saved employee from the server is rebound, so the page shows what was
                // stored.
                BindEmployee(response.ResponseData);
                await AlertService.DisplayAlertAsync(TranslateService.Translate("update"), TranslateService.Translate("success"));
            }
            else
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("update"), response.Error ?? "");
            }
        }
        catch (Exception ex)
        {
            await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async Task CreateCardAsync()
    {
        var vm = ServiceHelper.GetService<CreateIdentityCardViewModel>();
        // The card view model is prepared with the employee before its page is built and pushed.
        await vm.BindEmployeeDataAsync(CurrentEmployee);
        await Shell.Current.Navigation.PushAsync(new CreateIdentityCardPage(vm));
    }

    public async Task CreateContactAsync()
    {
        var contactPage = ServiceHelper.GetService<CreateContactPage>();
        // Contacts and documents are created for this employee by its Id, with
        // SubjectNames.Employee as the subject type.
        contactPage.SetSubjectDetails(CurrentEmployee.Id, SubjectNames.Employee);
        await Shell.Current.Navigation.PushAsync(contactPage);
    }

    public async Task CreateDocumentAsync()
    {
        var vm = ServiceHelper.GetService<CreateDocumentViewModel>();
        vm.SetSubjectDetails(CurrentEmployee.Id, SubjectNames.Employee);
        await Shell.Current.Navigation.PushAsync(new CreateDocumentPage(vm));
    }
}
