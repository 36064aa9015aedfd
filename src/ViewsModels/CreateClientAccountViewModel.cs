/*
 * Backs the new-account modal. SetClient must be called before creating, since CreateAsync reads
 * the client's Id, and GetCurrenciesAsync fills the currency list. CreateCommand checks that a
 * name and a currency are set, sends the account to the client-account service, and closes the
 * modal on success. On failure the modal stays open and shows the server's error. It raises
 * PropertyChanged with the caller's member name.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using QUAVERIX.Helpers;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;

namespace QUAVERIX.ViewsModels;

/// <summary>Opens a new account (name and currency) for a customer.</summary>
public class CreateClientAccountViewModel : INotifyPropertyChanged
{
    private readonly ClientAccountService _accountService;
    /// <summary>
    /// Null until SetClient runs.
    /// </summary>
    private ClientDto _client;
    private ObservableCollection<DirectoryItemDto> _currencies = new();
    private DirectoryItemDto _selectedCurrency;

    public CreateClientAccountViewModel(ClientAccountService accountService)
    {
        _accountService = accountService;
        CreateCommand = new Command(async () => await CreateAsync());
        CloseCommand = new Command(async () => await Shell.Current.Navigation.PopModalAsync());
    }

    public CreateClientAccountViewModel() : this(ServiceHelper.GetService<ClientAccountService>())
    {
    }

    public Command CreateCommand { get; }
    public Command CloseCommand { get; }
    /// <summary>
    /// Raises no change event, so setting it from code would not update a bound entry. It is read
    /// only when creating.
    /// </summary>
    public string DisplayName { get; set; }

    public ObservableCollection<DirectoryItemDto> Currencies
    {
        get => _currencies;
        private set { _currencies = value; OnPropertyChanged(); }
    }

    public DirectoryItemDto SelectedCurrency
    {
        get => _selectedCurrency;
        set { _selectedCurrency = value; OnPropertyChanged(); }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void SetClient(ClientDto client)
    {
        _client = client;
    }

    public async Task GetCurrenciesAsync()
    {
        // Assigning a new collection raises PropertyChanged for Currencies, so bindings get the
        // new list. SelectedCurrency is left as it was.
        Currencies = new ObservableCollection<DirectoryItemDto>(await RuntimeStorage.Instance().GetCurrencies());
    }

    private async Task CreateAsync()
    {
        // A whitespace-only name counts as missing, and nothing is sent until both the name and
        // the currency are set.
        if (string.IsNullOrWhiteSpace(DisplayName) || SelectedCurrency == null)
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateClientAccount"), TranslateService.Translate("RequiredFields"));
            return;
        }
        var response = await _accountService.CreateClientAccount(new CreateClientAccountModel
        {
            ClientId = _client.Id,
            DisplayName = DisplayName,
            CurrencyId = SelectedCurrency.Id
        });
        if (response.Success)
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateClientAccount"), TranslateService.Translate("success"));
            // The modal is closed only after the awaited success alert completes.
            await Shell.Current.Navigation.PopModalAsync();
        }
        else
            await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateClientAccount"), response.Error ?? "");
    }
}
