/*
 * Collects a new customer's fields from the page, sends them as one create request, and returns to
 * the previous page on success. LoadCountryCommand fills the country and business-type pickers
 * from RuntimeStorage and preselects the signed-in user's country. CreateAsync refuses to send
 * without a selected country. It then checks the fields that the chosen kind of customer needs,
 * builds a CreateClientModel, and shows the server's result or error in an alert while IsBusy is
 * set.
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

/// <summary>Creates a customer: a person, or a business when IsEntity is checked.</summary>
public class CreateCustomerViewModel : INotifyPropertyChanged
{
    private readonly ClientService _clientService;
    private ObservableCollection<DirectoryItemDto> _countries = new();
    private ObservableCollection<DirectoryItemDto> _businessTypes = new();
    private DirectoryItemDto _selectedCountry;
    private DirectoryItemDto _selectedBusinessType;
    private bool _isBusy;

    public CreateCustomerViewModel(ClientService clientService)
    {
        _clientService = clientService;
        CreateCommand = new Command(async () => await CreateAsync());
        LoadCountryCommand = new Command(async () => await LoadDirectoryAsync());
    }

    /// <summary>
    /// The parameterless constructor resolves ClientService from the app's service container, so
    /// the page can create the view model without arguments.
    /// </summary>
    public CreateCustomerViewModel() : this(ServiceHelper.GetService<ClientService>())
    {
    }

    public Command CreateCommand { get; }
    public Command LoadCountryCommand { get; }

    public bool IsEntity { get; set; }
    public string Phone { get; set; }
    public string Address { get; set; }
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    /// <summary>
    /// Dob starts at today minus twenty years and is sent as it stands if the user never changes
    /// it.
    /// </summary>
    public DateTime Dob { get; set; } = DateTime.Today.AddYears(-20);
    /// <summary>
    /// Only IsMale decides the gender sent: true gives Male and false gives Female.
    /// </summary>
    public bool IsMale { get; set; } = true;
    public bool IsFemale { get; set; }
    public string EntityName { get; set; }
    public string RegistrationNumber { get; set; }
    public string BusinessActivityDescription { get; set; }
    public decimal DailySavingsAmount { get; set; }

    public ObservableCollection<DirectoryItemDto> Countries
    {
        get => _countries;
        private set { _countries = value; OnPropertyChanged(); }
    }

    public ObservableCollection<DirectoryItemDto> BusinessTypes
    {
        get => _businessTypes;
        private set { _businessTypes = value; OnPropertyChanged(); }
    }

    public DirectoryItemDto SelectedCountry
    {
        get => _selectedCountry;
        set { _selectedCountry = value; OnPropertyChanged(); }
    }

    public DirectoryItemDto SelectedBusinessType
    {
        get => _selectedBusinessType;
        set { _selectedBusinessType = value; OnPropertyChanged(); }
    }

    public bool IsBusy
    {
        get => _isBusy;
        set { _isBusy = value; OnPropertyChanged(); }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>Countries and business types from the metadata; the user's country is preselected.</summary>
    private async Task LoadDirectoryAsync()
    {
        var rts = RuntimeStorage.Instance();
        Countries = new ObservableCollection<DirectoryItemDto>(await rts.GetCountries());
        BusinessTypes = new ObservableCollection<DirectoryItemDto>(await rts.GetBusinessTypes());
        // ??= keeps a country the user already picked when the lists are reloaded. With no
        // signed-in user, or no country with a matching Id, FirstOrDefault yields null and the
        // picker stays empty.
        SelectedCountry ??= Countries.FirstOrDefault(x => x.Id == rts.CurrentUser?.CountryId);
    }

    private async Task CreateAsync()
    {
        // Phone, country and a daily savings amount are always needed; a business needs its name
        // and type, a person first and last names.
        if (string.IsNullOrWhiteSpace(Phone) || SelectedCountry == null || DailySavingsAmount <= 0
            || (IsEntity ? string.IsNullOrWhiteSpace(EntityName) || SelectedBusinessType == null
                         : string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName)))
        {
            // For a business with a blank EntityName or no business type, or a person with a blank
            // LastName, this alert appears and nothing is sent. A Phone of only spaces also counts
            // as blank.
            await AlertService.DisplayAlertAsync(TranslateService.Translate("registration"), TranslateService.Translate("RequiredFields"));
            return;
        }

        // IsBusy is set only after validation passes, and the finally block clears it on success,
        // failure and exception alike.
        IsBusy = true;
        try
        {
            // EntityName is sent only for a business, and BusinessTypeId falls back to Guid.Empty
            // when no business type is picked. First and last names are sent for both kinds.
            var model = new CreateClientModel
            {
                IsEntity = IsEntity,
                Phone = Phone,
                Address = Address,
                Email = Email,
                CountryId = SelectedCountry.Id,
                FirstName = FirstName,
                LastName = LastName,
                Dob = Dob,
                Gender = IsMale ? Gender.Male : Gender.Female,
                EntityName = IsEntity ? EntityName : null,
                RegistrationNumber = RegistrationNumber,
                BusinessTypeId = SelectedBusinessType?.Id ?? Guid.Empty,
                BusinessActivityDescription = BusinessActivityDescription,
                DailySavingsAmount = DailySavingsAmount
            };
            var response = await _clientService.CreateClientAsync(model);
            // On success the ".." route pops back to the page that opened this one. On failure the
            // page stays open with the input kept.
            if (response.Success)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("registration"), TranslateService.Translate("success"));
                await Shell.Current.GoToAsync("..");
            }
            else
                await AlertService.DisplayAlertAsync(TranslateService.Translate("registration"), response.Error ?? "");
        }
        catch (Exception e)
        {
            // Exceptions from the service call or the navigation are shown as an alert instead of
            // leaving the command's async lambda.
            await AlertService.DisplayAlertAsync("Exception", e.Message ?? "");
        }
        finally
        {
            IsBusy = false;
        }
    }
}
