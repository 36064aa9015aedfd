/*
 * Backs the create-contact page. SetSubjectDetails records whose contact is being made, and
 * GetCountriesAsync fills the country list and preselects the user's country. AddContactDetails
 * and RemoveContactDetails build the list of code/value rows. CreateContactCommand checks the name
 * and country before sending everything to the contacts service. On success the page is popped
 * from the navigation stack. On failure the server's error is shown and the entered data stays.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;

namespace QUAVERIX.ViewsModels;

/// <summary>Creates a contact of a subject (a customer or an employee) with its detail rows.</summary>
public class CreateContactViewModel : INotifyPropertyChanged
{
    protected readonly ContactsService _contactsService;
    /// <summary>
    /// Both fields keep their default values until SetSubjectDetails is called, and
    /// CreateContactAsync sends them as they are.
    /// </summary>
    private Guid _subjectId;
    private SubjectNames _subjectType;
    private ObservableCollection<DirectoryItemDto> _countries = new();
    private DirectoryItemDto _selectedCountry;

    public CreateContactViewModel(ContactsService contactsService)
    {
        _contactsService = contactsService;
        AddContactDetails = new Command(async () => await AddContactDetailsAsync());
        // Removes the row passed as the command parameter; a row not in the list leaves the list
        // unchanged.
        RemoveContactDetails = new Command<ContactDetailsDto>(row => ContactDetails.Remove(row));
        CreateContactCommand = new Command(async () => await CreateContactAsync());
        MyLoadCountriesCommand = new Command(async () => await GetCountriesAsync());
    }

    public CreateContactViewModel() : this(ServiceHelper.GetService<ContactsService>())
    {
    }

    public Command AddContactDetails { get; }
    public Command RemoveContactDetails { get; }
    public Command CreateContactCommand { get; }
    public Command MyLoadCountriesCommand { get; }

    public string DisplayName { get; set; }
    public ContactKinds Kind { get; set; }
    public Gender Gender { get; set; }
    public bool OwnAccount { get; set; }
    /// <summary>
    /// Each list is built once per instance from every value of its enum.
    /// </summary>
    public List<ContactKinds> Kinds { get; } = Enum.GetValues<ContactKinds>().ToList();
    public List<Gender> Genders { get; } = Enum.GetValues<Gender>().ToList();
    public List<ContactCode> Codes { get; } = Enum.GetValues<ContactCode>().ToList();
    public ContactCode Code { get; set; }
    /// <summary>
    /// Value raises no change event of its own, so AddContactDetailsAsync raises one by hand after
    /// clearing it.
    /// </summary>
    public string Value { get; set; }
    public ObservableCollection<ContactDetailsDto> ContactDetails { get; } = new();

    public ObservableCollection<DirectoryItemDto> Countries
    {
        get => _countries;
        private set { _countries = value; OnPropertyChanged(); }
    }

    public DirectoryItemDto SelectedCountry
    {
        get => _selectedCountry;
        set { _selectedCountry = value; OnPropertyChanged(); }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void SetSubjectDetails(Guid subjectId, SubjectNames subjectType)
    {
        _subjectId = subjectId;
        _subjectType = subjectType;
    }

    public async Task GetCountriesAsync()
    {
        Countries = new ObservableCollection<DirectoryItemDto>(await RuntimeStorage.Instance().GetCountries());
        // The ??= keeps a country already chosen. Only when none is chosen does it look for the
        // signed-in user's CountryId. With no user or no match, SelectedCountry stays null.
        SelectedCountry ??= Countries.FirstOrDefault(x => x.Id == RuntimeStorage.Instance().CurrentUser?.CountryId);
    }

    /// <summary>Adds the Code/Value row; an empty value or a code already added is refused.</summary>
    private async Task AddContactDetailsAsync()
    {
        // Only one row per code is allowed. If a row with a given code already exists, another row
        // with that code is refused whatever its value.
        if (string.IsNullOrWhiteSpace(Value))
            await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), TranslateService.Translate("ValueError"));
        else if (ContactDetails.Any(x => x.Code == Code))
            await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), TranslateService.Translate("ExistError"));
        else
        {
            // The value is stored trimmed, so " 555 " becomes "555".
            ContactDetails.Add(new ContactDetailsDto { Code = Code, Value = Value.Trim() });
            Value = "";
            OnPropertyChanged(nameof(Value));
        }
    }

    private async Task CreateContactAsync()
    {
        // Kind, Gender and OwnAccount are not checked, so their current values, defaults included,
        // are sent. An empty ContactDetails list is also accepted.
        if (string.IsNullOrWhiteSpace(DisplayName) || SelectedCountry == null)
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateContact"), TranslateService.Translate("RequiredFields"));
            return;
        }
        var response = await _contactsService.CreateContactAsync(new CreateContactModel
        {
            SubjectId = _subjectId,
            SubjectType = _subjectType,
            DisplayName = DisplayName,
            CountryId = SelectedCountry.Id,
            Kind = Kind,
            Gender = Gender,
            OwnAccount = OwnAccount,
            ContactDetails = ContactDetails.ToList()
        });
        if (response.Success)
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateContact"), TranslateService.Translate("success"));
            // Leaves by popping the navigation stack, not the modal stack.
            await Shell.Current.Navigation.PopAsync();
        }
        else
            await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateContact"), response.Error ?? "");
    }
}
