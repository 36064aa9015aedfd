/*
 * Drives a modal page that withdraws cash for one client. BindClient sets the client and clears
 * the amount, GetClientAccountsCommand loads that client's accounts, and the user picks one and
 * types a whole-number amount. CreateWithdrawalRequestAsync validates both, sends one request
 * through CashCollectService and closes the modal on success. The client is held only in _client,
 * so BindClient has to run before the accounts can load or a request can be built.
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
    /// Requests a withdrawal from one of the client's accounts; the server reserves the amount, or
    /// refuses it over the account's available balance.
    /// </summary>
    public class CreateWithdrawalViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly CashCollectService _cashCollectService;
        private readonly ClientAccountService _clientAccountService;
        private ClientDto _client;
        private ObservableCollection<ClientAccountDto> _clientAccounts = new();
        private ClientAccountDto _selectedAccount;
        private string _amount;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the name explicitly, with no CallerMemberName, so every setter below passes nameof
        /// of itself.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Command GetClientAccountsCommand { get; private set; }
        public Command CreateWithdrawalRequestCommand { get; private set; }
        public Command CloseCommand { get; private set; }

        public CreateWithdrawalViewModel(CashCollectService cashCollectService, ClientAccountService clientAccountService)
        {
            _cashCollectService = cashCollectService;
            _clientAccountService = clientAccountService;
            GetClientAccountsCommand = new Command(async () => await GetClientAccountsAsync());
            CreateWithdrawalRequestCommand = new Command(async () => await CreateWithdrawalRequestAsync());
            // CloseCommand and a successful request both pop the modal stack, matching the
            // PushModalAsync that CustomerListViewModel uses to open this page.
            CloseCommand = new Command(async () => await Shell.Current.Navigation.PopModalAsync());
        }

        public CreateWithdrawalViewModel() : this(ServiceHelper.GetService<CashCollectService>(), ServiceHelper.GetService<ClientAccountService>())
        {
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

        public void BindClient(ClientDto client)
        {
            _client = client;
            // Only the amount is cleared here; the account list is replaced when
            // GetClientAccountsAsync runs.
            Amount = string.Empty;
        }

        public async Task GetClientAccountsAsync()
        {
            if (_client == null)
                return;
            var response = await _clientAccountService.GetClientAccounts(_client.Id);
            // A failed call or missing data gives an empty list rather than null, so the picker
            // gets an empty collection.
            ClientAccounts = new ObservableCollection<ClientAccountDto>(response.ResponseData?.Accounts ?? new());
        }

        public async Task CreateWithdrawalRequestAsync()
        {
            if (SelectedAccount == null)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateWithdrawal"), TranslateService.Translate("AccountRequired"));
                return;
            }
            // The amount must parse as a positive int: "150" passes, while "150.5", "0", "-20" or
            // an empty field show NotAllowedAmount.
            if (!int.TryParse(Amount, out var amount) || amount <= 0)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateWithdrawal"), TranslateService.Translate("NotAllowedAmount"));
                return;
            }
            // IsBusy is cleared in finally whether the request succeeds, fails or throws.
            IsBusy = true;
            try
            {
                var response = await _cashCollectService.CreateWithdrawal(new CreateWithdrawalModel(_client.Id, SelectedAccount.Id, amount));
                if (response.Success)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateWithdrawal"), TranslateService.Translate("success"));
                    await Shell.Current.Navigation.PopModalAsync();
                }
                else
                {
                    // On refusal the modal stays open with the amount and account kept.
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
