/*
 * Drives a client detail screen: BindDetailsData copies a ClientDto into bindable properties,
 * builds the commands, then loads the client's identity card, contacts and country and
 * business-type lists. Accounts load only through GetClientAccountsAsync. Most commands either
 * push another page through Shell navigation or call a service and report the outcome through
 * AlertService. The activation switch is guarded by two flags: IsActivated's setter calls the
 * server only after OnPageLoaded has run and while _isInitializing is false, so the value set
 * during binding is not sent back. BindDetailsData must run before the commands exist, since it is
 * the only place most of them are assigned.
 */
using System.Collections.ObjectModel;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using QUAVERIX.Views;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using QUAVERIX.Models.DataModels;

namespace QUAVERIX.ViewsModels;

public class ClientDetailViewModel : BaseDirectoryViewModel, INotifyPropertyChanged
{
    /// <summary>
    /// Used by SetClientStatusAsync, ActivateClientAsync, DeactivateClientAsync and
    /// UpdateClientAsync.
    /// </summary>
    private readonly ClientService _clientservice;
    private readonly IdentityCardService _cardService;
    private readonly ClientAccountService _accountService;
    private readonly CashCollectService _cashcollectservice;
    private readonly ContactsService _contactsService;
    /// <summary>
    /// Backing field for IsBusy, which only ActivateClientAsync and DeactivateClientAsync set.
    /// </summary>
    private bool isBusy;
    private bool _isActivated;
    /// <summary>
    /// Reset to false by BindDetailsData and set to true only by OnPageLoaded; until then,
    /// IsActivated changes stay local.
    /// </summary>
    private bool _isPageLoaded = false;

    /// <summary>
    /// Second guard read by the IsActivated setter; BindDetailsData sets it to false before
    /// assigning IsActivated.
    /// </summary>
    public bool _isInitializing = false;

    public ObservableCollection<ClientAccountDto> ClientAccounts { get; set; }
    public Command WithdrawalCommand { get; set; }

    public ClientDetailViewModel(ClientService clientService, ContactsService contactsService,
        IdentityCardService cardService, ClientAccountService accountService, CashCollectService cashCollectService, DirectoryService directoryService)
        : base(directoryService)
    {
        _clientservice = clientService;
        _cardService = cardService;
        _accountService = accountService;
        // Created once and only cleared and refilled later, so bindings to this instance stay
        // valid.
        ClientAccounts = new ObservableCollection<ClientAccountDto>();
        _cashcollectservice = cashCollectService;
        _contactsService = contactsService;

        // Client is read when the command runs, so it uses whichever client was bound last.
        WithdrawalCommand = new Command(async void () =>
        {
            await CreateWithdrawalAsync(Client);
        });
        // Empty placeholders until LoadMetaDataAsync replaces them with new instances.
        Countries = new ObservableCollection<DirectoryItemDto>();
        BusinessTypes = new ObservableCollection<DirectoryItemDto>();
    }

    /// <summary>
    /// Used where the view model is built without injection; it resolves the same services from the
    /// container.
    /// </summary>
    public ClientDetailViewModel() : this(
        ServiceHelper.GetService<ClientService>(),
        ServiceHelper.GetService<ContactsService>(),
        ServiceHelper.GetService<IdentityCardService>(),
        ServiceHelper.GetService<ClientAccountService>(),
        ServiceHelper.GetService<CashCollectService>(),
        ServiceHelper.GetService<DirectoryService>()
    )
    {
    }

    public string GenderPicture
    {
        get
        {
            // Any gender other than Male, not only Female, selects the woman picture.
            if (Client.Gender != Gender.Male)
                return "pic_woman.png";
            return "pic_man.png";
        }
    }

    /// <summary>
    /// Replaces ClientAccounts only when the call succeeds with data; a failed response leaves the
    /// old list in place and shows nothing, while an exception shows an alert.
    /// </summary>
    public async Task GetClientAccountsAsync()
    {
        try
        {
            // Client starts as a new ClientDto, so this is false only if null was assigned to it.
            if (Client != null)
            {
                var response = await _accountService.GetClientAccounts(Client.Id);

                if (response.Success && response.ResponseData != null)
                {
                    // Cleared only after a good response, so a failed reload does not empty the
                    // visible list.
                    ClientAccounts.Clear();

                    foreach (var account in response.ResponseData.Accounts)
                    {
                        ClientAccounts.Add(account);
                    }
                }
            }
        }
        catch (Exception e)
        {
            await AlertService.DisplayAlertAsync("Exception", e.Message ?? "");
            return;
        }
    }

    public async Task CreateWithdrawalAsync(ClientDto client)
    {
        // The withdrawal page gets a view model resolved here and bound to the given client before
        // the modal is pushed.
        var vm = ServiceHelper.GetService<CreateWithdrawalViewModel>();
        vm.BindClient(client);
        await Shell.Current.Navigation.PushModalAsync(new CreateWithdrawalPage(vm));
    }

    public bool IsMale => Client.Gender == Gender.Male;
    public bool IsFemale => Client.Gender == Gender.Female;

    public ClientDto Client { get; set; } = new();

    public ObservableCollection<ContactDto> Contacts { get; private set; } = new();

    /// <summary>
    /// Client is assigned first because CardExistAsync, the contact and metadata loads, and every
    /// command lambda read Client.Id or Client. Calling this again rebuilds all commands, and the
    /// command properties raise no PropertyChanged when reassigned.
    /// </summary>
    public async Task BindDetailsData(ClientDto client)
    {
        Client = client;
        FirstName = client.FirstName;
        ClientNo = client.ClientNo;

        LastName = client.LastName;
        Email = client.Email;
        Phone = client.Phone;
        Status = client.State;
        Address = client.Address;
        // Runs before the command setup; if it throws, IsCardExist keeps its previous value.
        await CardExistAsync(client.Email);

        _isInitializing = false;
        // Cleared before IsActivated is assigned, so the next line only updates the switch and
        // does not run ActivateCommand or DeactivateCommand.
        _isPageLoaded = false;
        // Any state other than exactly "Active" shows the client as deactivated, for example
        // "Locked" or "Created".
        IsActivated = client.State == "Active";
        ActivateCommand = new Command(async void () => { await ActivateClientAsync(); });
        DeactivateCommand = new Command(async void () => { await DeactivateClientAsync(); });
        // The command argument is ignored; the current Client is collected.
        CollectCommand = new Command((async void (o) => { await CollectAsync(Client); }));
        // Amount is read when the command runs, not when it is built, so the latest entered value
        // is used with the tapped account's ClientId and Id.
        CashCollectCommand = new Command<ClientAccountDto>(
            async void (account) => { await CashCollectAsync(Amount, account.ClientId, account.Id); });
        CreateCardCommand = new Command(async void () => { await CreateCardAsync(); });
        AttachScanCommand = new Command(async void () => { await AttachScanAsync(); });
        CreateAccountCommand = new Command(async void () => { await CreateAccount(Client); });
        ShowDetailsCommand = new Command<ContactDetailsDto>(async void (dto) => { await ShowContactDetailsAsync(dto); });
        DeleteCommand = new Command<Guid>(
            async void (id) => { await DeleteContactAsync(id); });

        EditCommand = new Command<Guid>(
            async void (id) => { await EditContactAsync(id); });
        CreateContactCommand = new Command(async void () => { await CreateContactAsync(); });
        UpdateClientCommand = new Command(async void () => { await UpdateClientAsync(); });

        // Contacts load first and metadata second, so a slow metadata call does not delay the
        // contact list.
        await GetContactListAsync();
        await LoadMetaDataAsync();
    }

    public async Task GetContactListAsync()
    {
        // The value is read and discarded.
        _ = RuntimeStorage.Instance().AuthResponse.ResponseData;
        try
        {
            var response = await _contactsService.GetContactsForEntityAsync(
                Client.Id,
                SubjectNames.Client);
            // A non-null ResponseData replaces the list even if Success is false; a null response
            // causes no alert and leaves the list as it is.
            if (response is { ResponseData: not null })
            {
                Contacts.Clear();

                foreach (var contact in response.ResponseData)
                {
                    Contacts.Add(contact);
                }
            }
            else if (response is { Success: false })
                await AlertService.DisplayAlertAsync("Exception", response.Error ?? "");
        }
        catch (Exception e)
        {
            await AlertService.DisplayAlertAsync("Exception", e.Message ?? "");
        }
    }

    public async Task CreateContactAsync()
    {
        var contactPage =
            ServiceHelper.GetService<CreateContactPage>();

        // The page is told which subject the new contact belongs to before it is pushed.
        contactPage.SetSubjectDetails(Client.Id, SubjectNames.Client);
        contactPage.Parent = null;
        await Shell.Current.Navigation.PushAsync(contactPage);
    }

    public async Task DeleteContactAsync(Guid contactId)
    {
        try
        {
            var response = await _contactsService.DeleteContactAsync(contactId);
            // On success the list is reloaded from the server instead of the item being removed
            // locally, so it reflects server state.
            if (response.Success)
            {
                await AlertService.DisplayAlertAsync(Helpers.TranslateService.Translate("delete"),
                    Helpers.TranslateService.Translate("success"));
                await GetContactListAsync();
            }
            else
            {
                if (response is { Success: false })
                    await AlertService.DisplayAlertAsync("Exception", response.Error ?? "");
            }
        }
        catch (Exception e)
        {
            await AlertService.DisplayAlertAsync("Exception", e.Message ?? "");
        }
    }

    public async Task EditContactAsync(Guid contactId)
    {
        var vm = ServiceHelper.GetService<EditContactViewModel>();
        // The Id is set on a view model resolved here; the page is resolved separately and is not
        // given this instance.
        vm.SetId(contactId);
        var pageNext = ServiceHelper.GetService<EditContactPage>();
        await Shell.Current.Navigation.PushAsync(pageNext);
    }

    public async Task ShowContactDetailsAsync(ContactDetailsDto dto)
    {
        await AlertService.DisplayDetailsAsync("Contacts Details", dto);
    }

    /// <summary>
    /// Raises PropertyChanged only when the value actually changes.
    /// </summary>
    public bool IsBusy
    {
        get { return isBusy; }
        set
        {
            if (isBusy != value)
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
    }

    /// <summary>
    /// Filled by CardExistAsync, which writes the field directly, so IdCard's PropertyChanged is
    /// not raised then; AttachScanAsync reads its Id.
    /// </summary>
    private IdentificationCardWithFacesDto _idCard;
    private bool _isCardExist = false;
    /// <summary>
    /// Raises no PropertyChanged; it is read only when CashCollectCommand runs.
    /// </summary>
    public int Amount { get; set; }
    private string _clientNo;
    public string ClientNo
    {
        get => _clientNo;
        set
        {
            if (_clientNo != value)
            {
                _clientNo = value;
                OnPropertyChanged(nameof(ClientNo));
            }
        }
    }

    private string address;

    public string Address
    {
        get => address;
        set
        {
            if (address != value)
            {
                address = value;
                OnPropertyChanged(nameof(Address));
            }
        }
    }

    private string firstName;

    public string FirstName
    {
        get => firstName;
        set
        {
            if (firstName != value)
            {
                firstName = value;
                OnPropertyChanged(nameof(FirstName));
            }
        }
    }

    private string lastName;

    public string LastName
    {
        get => lastName;
        set
        {
            if (lastName != value)
            {
                lastName = value;
                OnPropertyChanged(nameof(LastName));
            }
        }
    }

    private string email;

    public string Email
    {
        get => email;
        set
        {
            if (email != value)
            {
                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
    }

    private string phone;

    public string Phone
    {
        get => phone;
        set
        {
            if (phone != value)
            {
                phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }
    }

    private string status;

    public string Status
    {
        get => status;
        set
        {
            if (status != value)
            {
                status = value;
                OnPropertyChanged(nameof(Status));
            }
        }
    }

    public IdentificationCardWithFacesDto IdCard
    {
        get { return _idCard; }
        set
        {
            _idCard = value;
            OnPropertyChanged(nameof(IdCard));
        }
    }

    /// <summary>
    /// Unlike the other setters this has no equality check, so after OnPageLoaded, setting the same
    /// value again still runs the matching command.
    /// </summary>
    public bool IsActivated
    {
        get => _isActivated;
        set
        {
            _isActivated = value;
            OnPropertyChanged(nameof(IsActivated));

            // Both guards must allow it: during BindDetailsData _isPageLoaded is false, so binding
            // the initial state makes no server call.
            if (_isPageLoaded && !_isInitializing)
            {
                if (_isActivated)
                {
                    ActivateCommand?.Execute(null);
                }
                else
                {
                    DeactivateCommand?.Execute(null);
                }
            }
        }
    }


    /// <summary>
    /// Must be called by the page once it has loaded, or toggling the switch never reaches the
    /// server.
    /// </summary>
    public void OnPageLoaded()
    {
        _isPageLoaded = true;
    }

    public bool IsCardExist
    {
        get => _isCardExist;
        set
        {
            if (_isCardExist != value)
            {
                _isCardExist = value;
                OnPropertyChanged(nameof(IsCardExist));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Callers in this class pass explicit names, so CallerMemberName only matters when the
    /// argument is left out.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public Command ActivateCommand { get; private set; }
    public Command DeactivateCommand { get; private set; }
    public Command CollectCommand { get; private set; }
    public Command AttachScanCommand { get; private set; }
    public Command CreateAccountCommand { get; private set; }
    public Command CreateCardCommand { get; private set; }
    public Command LoadCommand { get; private set; }
    public Command CashCollectCommand { get; private set; }
    public Command ShowDetailsCommand { get; private set; }
    public Command DeleteCommand { get; private set; }
    public Command EditCommand { get; private set; }
    public Command CreateContactCommand { get; private set; }
    public Command UpdateClientCommand { get; private set; }

    public async Task CreateAccount(ClientDto client)
    {
        var vm = ServiceHelper.GetService<CreateClientAccountViewModel>();
        vm.SetClient(client);

        await Shell.Current.Navigation.PushModalAsync(new CreateClientAccountPage(vm));
    }

    /// <summary>
    /// The card is looked up by Client.Id; the email argument is not used. An exception is only
    /// written to the console, and IsCardExist keeps its previous value.
    /// </summary>
    public async Task CardExistAsync(string email)
    {
        try
        {
            var response = await _cardService.GetIdCardForSubjectAsync(Client.Id);
            if (response.Success && response.ResponseData != null)
            {
                _idCard = response.ResponseData;
                // Always true inside this branch because ResponseData was checked for null above.
                if (_idCard != null)
                {
                    IsCardExist = true;
                }
                else
                {
                    IsCardExist = false;
                }
            }
            else
            {
                IsCardExist = false;
            }
        }
        catch (Exception e)
        {
            await Console.Out.WriteLineAsync(e.Message);
        }
    }

    public async Task CreateCardAsync()
    {
        var vm = ServiceHelper.GetService<CreateIdentityCardViewModel>();
        await vm.BindClientDataAsync(Client);

        await Shell.Current.Navigation.PushAsync(
            new CreateIdentityCardPage(vm));
    }

    public async Task AttachScanAsync()
    {
        // Needs a card loaded by CardExistAsync first, since it reads _idCard.Id.
        await Shell.Current.Navigation.PushAsync(
            new AttachScanPage(_idCard.Id));
    }

    /// <summary>
    /// Only Status is refreshed from the server; the other bound fields and Client keep their
    /// values.
    /// </summary>
    public async Task SetClientStatusAsync()
    {
        try
        {
            var response = await _clientservice.GetClientDetailsAsync(Client.Id);
            if (response.Success && response.ResponseData != null)
            {
                Status = response.ResponseData.State;
            }
        }
        catch (Exception e)
        {
            await Console.Out.WriteLineAsync(e.Message);
        }
    }

    /// <summary>
    /// Sets IsBusy for the duration of the call, and the finally block clears it on success,
    /// failure and exception alike. Status is refreshed from the server only after a successful
    /// unlock.
    /// </summary>
    public async Task ActivateClientAsync()
    {
        IsBusy = true;
        try
        {
            var response = await _clientservice.UnLockClientStateAsync(Client.Id);
            if (response.Success && response.ResponseData != null)
            {
                await SetClientStatusAsync();

                await AlertService.DisplayAlertAsync(
                    Helpers.TranslateService.Translate("activation"),
                    Helpers.TranslateService.Translate("success")
                );
            }
            else
            {
                await AlertService.DisplayAlertAsync(
                    Helpers.TranslateService.Translate("activation"),
                    Helpers.TranslateService.Translate("failed")
                );
            }
        }
        catch (Exception e)
        {
            await AlertService.DisplayAlertAsync("Exception", e.Message ?? "");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Mirrors ActivateClientAsync but calls LockClientStateAsync; a failure shows an alert and
    /// does not change IsActivated back.
    /// </summary>
    public async Task DeactivateClientAsync()
    {
        IsBusy = true;
        try
        {
            var response = await _clientservice.LockClientStateAsync(Client.Id);

            if (response.Success && response.ResponseData != null)
            {
                await SetClientStatusAsync();

                await AlertService.DisplayAlertAsync(
                    Helpers.TranslateService.Translate("desactivation"),
                    Helpers.TranslateService.Translate("success")
                );
            }
            else
            {
                await AlertService.DisplayAlertAsync(
                    Helpers.TranslateService.Translate("desactivation"),
                    Helpers.TranslateService.Translate("failed")
                );
            }
        }
        catch (Exception e)
        {
            await AlertService.DisplayAlertAsync("Exception", e.Message ?? "");
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async Task CollectAsync(ClientDto clientDto)
    {
        // Overwrites the DTO's State with the Status field, which SetClientStatusAsync may have
        // refreshed, so the check below uses the latest known state. Example: after a successful
        // deactivation Status comes from the server and is checked here.
        clientDto.State = status;
        // Collection is blocked only for exactly "Created" or "Locked"; any other state, including
        // null, opens the cash page.
        if (clientDto.State is "Created" or "Locked")
        {
            await AlertService.DisplayAlertAsync(
                Helpers.TranslateService.Translate("warning"),
                Helpers.TranslateService.Translate("collectwarning")
            );
        }
        else
        {
            var cashPage = ServiceHelper.GetService<CashCollectPage>();
            cashPage.SetClientData(clientDto);
            await Shell.Current.Navigation.PushAsync(cashPage);
        }
    }
    /// <summary>
    /// AccountDescription is null when the account Id is not in ClientAccounts, for example when
    /// GetClientAccountsAsync has not been called.
    /// </summary>
    public async Task CashCollectAsync(int amount, Guid clientId, Guid clientAccountId)
    {
        try
        {
            var model = new CreateCollectTransactionModel(clientId, clientAccountId, amount)
            {
                ClientDisplayName = Client.DisplayName,
                AccountDescription = ClientAccounts.FirstOrDefault(x => x.Id == clientAccountId)?.DisplayName
            };
            var response = await _cashcollectservice.CreateCashCollect(model);
            if (response.Success)
            {
                await AlertService.DisplayAlertAsync(
                    Helpers.TranslateService.Translate("collect"),
                    Helpers.TranslateService.Translate("success")
                );
            }
            else
            {
                await AlertService.DisplayAlertAsync(
                    Helpers.TranslateService.Translate("error"),
                    response.Error ?? ""
                );
            }
        }
        catch (Exception e)
        {
            await AlertService.DisplayAlertAsync("Exception", e.Message ?? "");
        }
    }
    public ObservableCollection<DirectoryItemDto> Countries { get; private set; }
    public ObservableCollection<DirectoryItemDto> BusinessTypes { get; private set; }

    private DirectoryItemDto _selectedCountry;

    public DirectoryItemDto SelectedCountry
    {
        get => _selectedCountry;
        set
        {
            // Raises only on change, so LoadMetaDataAsync raises again explicitly when it picks a
            // country.
            if (_selectedCountry != value)
            {
                _selectedCountry = value;
                OnPropertyChanged(nameof(SelectedCountry));
            }
        }
    }

    private DirectoryItemDto _selectedBusinessType;

    public DirectoryItemDto SelectedBusinessType
    {
        get => _selectedBusinessType;
        set
        {
            // Raises on every assignment, even when the value is the same.
            _selectedBusinessType = value;
            OnPropertyChanged(nameof(SelectedBusinessType));
        }
    }

    /// <summary>
    /// Replaces the collections instead of filling them, so each one needs its own PropertyChanged.
    /// With no matching country Id, the previous country stays as it was; the business type is none.
    /// </summary>
    private async Task LoadMetaDataAsync()
    {
        var rts = RuntimeStorage.Instance();
        // The base loader is awaited before the countries are read from RuntimeStorage.
        await LoadCountriesAsync();
        var countries = await rts.GetCountries();
        Countries = new ObservableCollection<DirectoryItemDto>(countries);
        OnPropertyChanged(nameof(Countries));

        var country = countries.FirstOrDefault(x => x.Id == Client.CountryId);
        if (country != null)
        {
            SelectedCountry = country;
            // Needed when the matched country is the instance already selected, because the setter
            // then skips its own notification.
            OnPropertyChanged(nameof(SelectedCountry));
        }

        var businessTypes = await rts.GetBusinessTypes();
        BusinessTypes = new ObservableCollection<DirectoryItemDto>(businessTypes);
        OnPropertyChanged(nameof(BusinessTypes));
        // Set to null when the client's BusinessTypeId matches no item, which makes
        // UpdateClientAsync reject the save until one is chosen.
        SelectedBusinessType = businessTypes.FirstOrDefault(x => x.Id == Client.BusinessTypeId);
    }

    /// <summary>
    /// Both pickers must hold a value; otherwise only a validation alert is shown and nothing is
    /// sent.
    /// </summary>
    private async Task UpdateClientAsync()
    {
        if (SelectedBusinessType == null || SelectedCountry == null)
        {
            await AlertService.DisplayAlertAsync(
                "Validation Error",
                "Select Business type  and country"
            );
            return;
        }

        // Field values come from Client, not from the FirstName, LastName, Email and other
        // properties that BindDetailsData copied from it. Only business type and country come from
        // the pickers.
        var client = new EditClientModel
        {
            Email = Client.Email,
            Address = Client.Address,
            Dob = Client.Dob,
            EntityName = Client.EntityName,
            FirstName = Client.FirstName,
            LastName = Client.LastName,
            Phone = Client.Phone,
            RegistrationNumber = Client.RegistrationNumber,
            BusinessActivityDescription = Client.BusinessActivityDescription,
            BusinessTypeId = SelectedBusinessType.Id,
            CountryId = SelectedCountry.Id,
            Gender = IsMale
                ? Gender.Male
                : Gender.Female,
            DailySavingsAmount = Client.DailySavingsAmount
        };
        var response = await _clientservice.EditClientAsync(client, Client.Id);
        if (response.Success)
        {
            // A successful response with no data shows no alert at all.
            if (response.ResponseData != null)
            {
                await AlertService.DisplayAlertAsync(
                    Helpers.TranslateService.Translate("update"),
                    Helpers.TranslateService.Translate("success")
                );
            }
        }
        else
        {
            await AlertService.DisplayAlertAsync(
                Helpers.TranslateService.Translate("update"),
                response.Error ?? ""
            );
        }
    }
}
