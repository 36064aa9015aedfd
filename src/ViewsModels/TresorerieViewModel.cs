/*
 * Shows the cash deposits from the cash collect service, newest first by CreatedAt, and lets a
 * supervisor confirm one; a successful confirmation reloads the list. SetVisible must be called to
 * decide whether the confirm action is shown, using the signed-in user's roles from
 * RuntimeStorage. Viewing details works in three steps. It resolves a TransactionDetailViewModel
 * from ServiceHelper, fills it from the tapped deposit, then pushes a detail page built on it.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using QUAVERIX.Views;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// The treasury: the cash deposits of paid-in reports; a supervisor confirms a pending one.
    /// </summary>
    public class TresorerieViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly CashCollectService _service;
        private bool _isBusy;
        private bool _isConfirmVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<DisplayTransactionDto> CashTransactions { get; } = new();
        public Command LoadCommand { get; private set; }
        public Command ViewTransactionDetails { get; private set; }
        public Command ConfirmDepositCommand { get; private set; }

        public TresorerieViewModel(CashCollectService service)
        {
            _service = service;
            LoadCommand = new Command(async () => await LoadAsync());
            ViewTransactionDetails = new Command<DisplayTransactionDto>(async (transaction) => await ViewDetailsAsync(transaction));
            // The parameter is the deposit row itself; only its Id is sent to the service.
            ConfirmDepositCommand = new Command<DisplayTransactionDto>(async (deposit) => await ConfirmDepositAsync(deposit));
        }

        public TresorerieViewModel() : this(ServiceHelper.GetService<CashCollectService>())
        {
        }

        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        public bool IsConfirmVisible
        {
            get => _isConfirmVisible;
            set { _isConfirmVisible = value; OnPropertyChanged(nameof(IsConfirmVisible)); }
        }

        /// <summary>Only supervisors see the confirm button.</summary>
        public void SetVisible()
        {
            // CurrentUser must already be set in RuntimeStorage, since its Roles are read
            // directly.
            IsConfirmVisible = RuntimeStorage.Instance().CurrentUser.Roles.IsInSupervisorRoles();
        }

        public async Task LoadAsync()
        {
            IsBusy = true;
            try
            {
                var response = await _service.GetDeposits();
                // Cleared before the result is checked, so a failed load leaves the list empty
                // beside the error alert.
                CashTransactions.Clear();
                if (response.Success && response.ResponseData != null)
                {
                    foreach (var deposit in response.ResponseData.OrderByDescending(x => x.CreatedAt))
                        CashTransactions.Add(deposit);
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ConfirmDepositAsync(DisplayTransactionDto deposit)
        {
            // Confirmation itself does not set IsBusy; only the reload after a success does.
            var response = await _service.ConfirmDeposit(deposit.Id);
            if (response.Success)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("confirmdeposit"), TranslateService.Translate("success"));
                // Fetching the deposits again lets the confirmed one show the server's updated
                // data.
                await LoadAsync();
            }
            else
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
            }
        }

        public async Task ViewDetailsAsync(DisplayTransactionDto transaction)
        {
            var vm = ServiceHelper.GetService<TransactionDetailViewModel>();
            // BindData fills the texts before the page is pushed, so the page opens already
            // showing this deposit.
            vm.BindData(transaction);
            await Shell.Current.Navigation.PushAsync(new TransactionDetailPage(vm));
        }
    }
}
