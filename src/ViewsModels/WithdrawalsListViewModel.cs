/*
 * Loads withdrawal requests, newest first by CreatedAt, and moves each one along by sending a
 * named action to the cash collect service. The actions are validate, reject, approve, pay, or
 * paytobgo with a chosen source account. SetRoles must run for the page to show the right actions;
 * it reads the signed-in user's role codes from RuntimeStorage into the IsSupervisor, IsManager
 * and IsBgo flags. Each state change goes through ChangeStateAsync, which shows the outcome in an
 * alert and, on success, reloads the list. GetOrganizationAccountsAsync fills Accounts, the
 * choices for SelectedAccount.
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
    /// Withdrawal requests and their steps by role: a supervisor validates or rejects a created
    /// request, a manager approves it, a supervisor pays the client or pays the BGO from an
    /// organization account, and the BGO confirms paying the client.
    /// </summary>
    public class WithdrawalsListViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly CashCollectService _service;
        private bool _isBusy;
        private bool _isSupervisor;
        private bool _isManager;
        private bool _isBgo;
        private NamedItemDto _selectedAccount;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<WithdrawalDto> WithdrawalsList { get; } = new();
        public ObservableCollection<NamedItemDto> Accounts { get; } = new();
        public Command SyncCommand { get; private set; }
        public Command ValidatedCommand { get; private set; }
        public Command RejectCommand { get; private set; }
        public Command ApproveCommand { get; private set; }
        public Command ConfirmPaymentCommand { get; private set; }
        public Command ProcessInternalPayment { get; private set; }

        public WithdrawalsListViewModel(CashCollectService service)
        {
            _service = service;
            SyncCommand = new Command(async () => await GetWithdrawalsRequestsAsync());
            // These four commands each expect the withdrawal's Guid as their parameter and differ
            // only in the action string they send.
            ValidatedCommand = new Command<Guid>(async (id) => await ChangeStateAsync(id, "validate"));
            RejectCommand = new Command<Guid>(async (id) => await ChangeStateAsync(id, "reject"));
            ApproveCommand = new Command<Guid>(async (id) => await ChangeStateAsync(id, "approve"));
            ConfirmPaymentCommand = new Command<Guid>(async (id) => await ChangeStateAsync(id, "pay"));
            // This command takes the whole withdrawal, because it also needs SelectedAccount to be
            // set before anything is sent.
            ProcessInternalPayment = new Command<WithdrawalDto>(async (withdrawal) => await PayToBgoAsync(withdrawal));
        }

        public WithdrawalsListViewModel() : this(ServiceHelper.GetService<CashCollectService>())
        {
        }

        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        public bool IsSupervisor
        {
            get => _isSupervisor;
            set { _isSupervisor = value; OnPropertyChanged(nameof(IsSupervisor)); }
        }

        public bool IsManager
        {
            get => _isManager;
            set { _isManager = value; OnPropertyChanged(nameof(IsManager)); }
        }

        public bool IsBgo
        {
            get => _isBgo;
            set { _isBgo = value; OnPropertyChanged(nameof(IsBgo)); }
        }

        /// <summary>The organization account a payment to the BGO is made from.</summary>
        public NamedItemDto SelectedAccount
        {
            get => _selectedAccount;
            set { _selectedAccount = value; OnPropertyChanged(nameof(SelectedAccount)); }
        }

        public void SetRoles()
        {
            // Role codes are matched exactly and independently, so one user can hold several
            // flags; for example, the codes organization_manager and organization_bgo set
            // IsManager and IsBgo and leave IsSupervisor false.
            var roles = RuntimeStorage.Instance().CurrentUser.Roles.Select(x => x.Role.Code).ToList();
            IsSupervisor = roles.Contains("organization_branch_manager");
            IsManager = roles.Contains("organization_manager");
            IsBgo = roles.Contains("organization_bgo");
        }

        public async Task GetWithdrawalsRequestsAsync()
        {
            IsBusy = true;
            try
            {
                var response = await _service.GetWithdrawals();
                // Cleared before the check, so a failed load shows an empty list along with the
                // alert.
                WithdrawalsList.Clear();
                if (response.Success && response.ResponseData != null)
                {
                    foreach (var withdrawal in response.ResponseData.OrderByDescending(x => x.CreatedAt))
                        WithdrawalsList.Add(withdrawal);
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("WithdrawalRequestsTitle"), response.Error ?? "");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task GetOrganizationAccountsAsync()
        {
            var response = await _service.GetOrganizationAccounts();
            Accounts.Clear();
            // A response without data leaves Accounts empty; its error is not shown.
            foreach (var account in response.ResponseData ?? new())
                Accounts.Add(account);
        }

        public async Task PayToBgoAsync(WithdrawalDto withdrawal)
        {
            // Without a selected account, no paytobgo request is sent.
            if (SelectedAccount == null)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("SourceAccount"), TranslateService.Translate("AccountRequired"));
                return;
            }
            // Only the selected account's Id is passed on, wrapped in a CashAccountModel.
            await ChangeStateAsync(withdrawal.Id, "paytobgo", new CashAccountModel(SelectedAccount.Id));
        }

        /// <summary>
        /// model defaults to null, which is what the plain actions send; only paytobgo supplies
        /// one.
        /// </summary>
        public async Task ChangeStateAsync(Guid id, string action, CashAccountModel model = null)
        {
            // IsBusy is not set during the change itself; the reload after a success sets it.
            var response = await _service.ChangeWithdrawalState(id, action, model);
            if (response.Success)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("Withdrawal"), TranslateService.Translate("success"));
                await GetWithdrawalsRequestsAsync();
            }
            else
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
            }
        }
    }
}
