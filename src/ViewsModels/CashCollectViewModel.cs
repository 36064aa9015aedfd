/*
 * Backs the cash-collection screen for one client. BindClientDetailsData sets the client, clears
 * the amount and starts loading that client's accounts. CollectAsync checks the chosen account and
 * the amount, then sends the collection. On success it clears the amount and reloads the accounts.
 * IsBusy is true only while the send and reload run, and the finally block resets it even if they
 * throw. The parameterless constructor resolves both services from the container, so the view
 * model can also be built without injection.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// Collects an amount into one of the current client's accounts; a zero, empty or non-numeric
    /// amount, or no account chosen, is refused with an alert.
    /// </summary>
    public class CashCollectViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly CashCollectService _cashCollectService;
        private readonly ClientAccountService _clientAccountService;
        /// <summary>
        /// Must be set through BindClientDetailsData before loading accounts or collecting, since
        /// both read its Id.
        /// </summary>
        private ClientDto _currentClient;
        private ObservableCollection<ClientAccountDto> _clientAccounts = new();
        private ClientAccountDto _selectedAccount;
        private string _amount;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Command CollectCommand { get; private set; }
        public Command TransactionsCommand { get; private set; }

        public CashCollectViewModel(CashCollectService cashCollectService, ClientAccountService clientAccountService)
        {
            _cashCollectService = cashCollectService;
            _clientAccountService = clientAccountService;
            CollectCommand = new Command(async () => await CollectAsync());
            TransactionsCommand = new Command(async () => await Shell.Current.GoToAsync("//tabbar/Transactions"));
        }

        public CashCollectViewModel() : this(ServiceHelper.GetService<CashCollectService>(), ServiceHelper.GetService<ClientAccountService>())
        {
        }

        public ClientDto CurrentClient
        {
            get => _currentClient;
            set { _currentClient = value; OnPropertyChanged(nameof(CurrentClient)); }
        }

        public ObservableCollection<ClientAccountDto> ClientAccounts
        {
            get => _clientAccounts;
            set { _clientAccounts = value; OnPropertyChanged(nameof(ClientAccounts)); }
        }

        public ClientAccountDto SelectedAccount
        {
            get => _selectedAccount;
            set { _selectedAccount = value; OnPropertyChanged(nameof(SelectedAccount)); }
        }

        public string Amount
        {
            get => _amount;
            set { _amount = value; OnPropertyChanged(nameof(Amount)); }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        public void BindClientDetailsData(ClientDto client)
        {
            CurrentClient = client;
            Amount = string.Empty;
            // The load is started without being awaited, so this method returns at once and
            // ClientAccounts fills in later.
            _ = LoadAccountsAsync();
        }

        /// <summary>Reloads the client's accounts, so their balances follow each collection.</summary>
        public async Task LoadAccountsAsync()
        {
            var response = await _clientAccountService.GetClientAccounts(CurrentClient.Id);
            // Remembers the chosen account id so the same account stays selected after the list is
            // replaced. For example, if account 7 is still returned, the new object with Id 7
            // becomes SelectedAccount. If it is gone, or nothing was chosen, the selection becomes
            // null.
            var selectedId = SelectedAccount?.Id;
            // A response with no data, or with no accounts, yields an empty list rather than null.
            ClientAccounts = new ObservableCollection<ClientAccountDto>(response.ResponseData?.Accounts ?? new());
            SelectedAccount = ClientAccounts.FirstOrDefault(x => x.Id == selectedId);
        }

        public async Task CollectAsync()
        {
            if (SelectedAccount == null)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("CashCollect"), TranslateService.Translate("AccountRequired"));
                return;
            }
            // Only whole positive numbers pass: "250" gives 250. "0", "-5", "12.5", empty or null
            // text all fail TryParse or the check and show NotAllowedAmount.
            if (!int.TryParse(Amount, out var amount) || amount <= 0)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("CashCollect"), TranslateService.Translate("NotAllowedAmount"));
                return;
            }
            IsBusy = true;
            try
            {
                var response = await _cashCollectService.CreateCashCollect(new CreateCollectTransactionModel(CurrentClient.Id, SelectedAccount.Id, amount)
                {
                    ClientDisplayName = CurrentClient.DisplayName, AccountDescription = SelectedAccount.DisplayName
                });
                if (response.Success)
                {
                    Amount = string.Empty;
                    // The list is reloaded before the success alert is awaited, so it is already
                    // current while the alert is shown.
                    await LoadAccountsAsync();
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("CashCollect"), TranslateService.Translate("success"));
                }
                else
                {
                    // A null error text shows an empty message under the error title.
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
