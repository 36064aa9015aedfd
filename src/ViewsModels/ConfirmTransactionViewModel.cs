/*
 * Backs the confirm-transaction screen. LoadCommand fills Accounts with the organization's
 * accounts. ConfirmCommand checks that a transaction id or reference and an account are given,
 * then sends the trimmed id and the account id to the cash-collect service. On success only the id
 * field is cleared, so the chosen account stays selected. Either way the outcome is shown in an
 * alert. CloseCommand leaves the page whether it was shown modally or pushed.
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
    /// Confirms a pending transaction, given by its id or reference, into an organization account.
    /// </summary>
    public class ConfirmTransactionViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly CashCollectService _service;
        private string _transactionId;
        private NamedItemDto _selectedAccount;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Get-only and filled in place, so bindings keep the same collection and see each Clear
        /// and Add.
        /// </summary>
        public ObservableCollection<NamedItemDto> Accounts { get; } = new();
        public Command LoadCommand { get; private set; }
        public Command ConfirmCommand { get; private set; }
        public Command CloseCommand { get; private set; }

        public ConfirmTransactionViewModel(CashCollectService service)
        {
            _service = service;
            LoadCommand = new Command(async () => await LoadAccountsAsync());
            ConfirmCommand = new Command(async () => await ConfirmAsync());
            CloseCommand = new Command(async () =>
            {
                var navigation = Shell.Current.Navigation;
                // Pops a modal page when the modal stack has one; otherwise it pops the regular
                // navigation stack.
                if (navigation.ModalStack.Count > 0)
                    await navigation.PopModalAsync();
                else
                    await navigation.PopAsync();
            });
        }

        public ConfirmTransactionViewModel() : this(ServiceHelper.GetService<CashCollectService>())
        {
        }

        public string TransactionId
        {
            get => _transactionId;
            set { _transactionId = value; OnPropertyChanged(nameof(TransactionId)); }
        }

        public NamedItemDto SelectedAccount
        {
            get => _selectedAccount;
            set { _selectedAccount = value; OnPropertyChanged(nameof(SelectedAccount)); }
        }

        public async Task LoadAccountsAsync()
        {
            var response = await _service.GetOrganizationAccounts();
            // Clearing first makes a repeated load replace the list rather than append to it. A
            // response with no data leaves the list empty.
            Accounts.Clear();
            foreach (var account in response.ResponseData ?? new())
                Accounts.Add(account);
        }

        public async Task ConfirmAsync()
        {
            // Blank or whitespace-only text is refused with ValueError before the account is
            // checked.
            if (string.IsNullOrWhiteSpace(TransactionId))
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("ConfirmTransation"), TranslateService.Translate("ValueError"));
                return;
            }
            if (SelectedAccount == null)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("ConfirmTransation"), TranslateService.Translate("AccountRequired"));
                return;
            }
            // The id is trimmed before sending, so " TX-42 " is sent as "TX-42".
            var response = await _service.ConfirmTransaction(TransactionId.Trim(), new CashAccountModel(SelectedAccount.Id));
            if (response.Success)
            {
                TransactionId = string.Empty;
                await AlertService.DisplayAlertAsync(TranslateService.Translate("ConfirmTransation"), TranslateService.Translate("success"));
            }
            else
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
            }
        }
    }
}
