/*
 * Backs a page that lists cash transfers with the current balance shown above them. Loading asks
 * the service first for the balance, then for the transfer list, and refills one shared
 * collection. Completing a transfer calls the service and reloads everything on success. Viewing
 * details binds the transfer into the detail view model from the service container and then pushes
 * the detail page. Load and complete set IsBusy around their work and report errors with
 * AlertService instead of throwing them.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using QUAVERIX.Views;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    public class TransfertListViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly CashCollectService cashcollectservice;
        private bool isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged(null); // Notify all properties if needed
                }
            }
        }

        /// <summary>
        /// Created once in the constructor and refilled in place by GetCashTransfers, so it is
        /// never null.
        /// </summary>
        private ObservableCollection<CashTransfer> _cashTransfers { get; set; }
        public ObservableCollection<CashTransfer> CashTransfers
        {
            get { return _cashTransfers; }
            set
            {
                if (_cashTransfers != value)
                {
                    _cashTransfers = value;
                    OnPropertyChanged(nameof(CashTransfers));
                }
            }
        }

        private decimal _balance;
        /// <summary>
        /// Unlike the other properties, this raises a change notification on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public decimal Balance
        {
            get => _balance;
            set
            {
                _balance = value;
                OnPropertyChanged(nameof(Balance));
            }
        }

        public Command LoadCommand { get; set; }
        public Command ViewTransferDetails { get; set; }
        public Command CompleteTransfertCommand { get; set; }

        public TransfertListViewModel(CashCollectService cashCollectService)
        {
            this.cashcollectservice = cashCollectService;
            _cashTransfers = new ObservableCollection<CashTransfer>();

            // The constructor loads nothing; the list stays empty until LoadCommand runs or
            // GetCashTransfers is called.
            LoadCommand = new Command(async () => await GetCashTransfers());
            CompleteTransfertCommand = new Command<CashTransfer>(async (transfer) => await CompleteTransfer(transfer));
            ViewTransferDetails = new Command<CashTransfer>(async (transfer) => await ViewDetails(transfer));
        }

        /// <summary>
        /// Resolves the service from ServiceHelper so the view model can be built without
        /// arguments.
        /// </summary>
        public TransfertListViewModel() : this(ServiceHelper.GetService<CashCollectService>())
        {
        }

        /// <summary>
        /// Success needs both Success and a non-null ResponseData; a successful response with null
        /// data takes the error branch with response.Error, or an empty message. On success the
        /// reload sets IsBusy to true again, which is no change and sends no notification, and
        /// clears it in its own finally before this finally runs.
        /// </summary>
        public async Task CompleteTransfer(CashTransfer transfer)
        {
            IsBusy = true;
            try
            {
                var response = await cashcollectservice.CompleteTransfer(transfer.Id.ToString());
                if (response.Success && response.ResponseData != null)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("complete"), TranslateService.Translate("success"));
                    await GetCashTransfers();
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "" );
                }
            }
            catch (Exception ex)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), ex.Message ?? "");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The transfer is bound into the TransferDetailViewModel returned by the container before
        /// the detail page is resolved and pushed onto the Shell navigation stack.
        /// </summary>
        public async Task ViewDetails(CashTransfer transfer)
        {
            var vm = ServiceHelper.GetService<TransferDetailViewModel>();
            vm.BindData(transfer);
            var transferdetailpage = ServiceHelper.GetService<TransferDetailPage>();
            await Shell.Current.Navigation.PushAsync(transferdetailpage);
        }

        public async Task GetCashTransfers()
        {
            IsBusy = true;
            try
            {
                // The employee's cash on hand, shown above the list.
                var balanceResponse = await cashcollectservice.Calculate();
                // If the balance call fails, Balance keeps its previous value, no alert is shown,
                // and the list is still loaded.
                if (balanceResponse.Success)
                    Balance = balanceResponse.ResponseData;
                var response = await cashcollectservice.GetCashTransferAsync();
                if (response.Success && response.ResponseData != null)
                {
                    // Refills the same collection instead of assigning a new one, so bindings
                    // update through collection change events and the CashTransfers setter is not
                    // used. It is cleared first, so an empty result also empties the list.
                    _cashTransfers.Clear();
                    // On an empty result, the cleared list and an informational alert are shown,
                    // and the method returns early; the finally block still resets IsBusy.
                    if (response.ResponseData.Data.Count ==0)
                    {
                        await AlertService.DisplayAlertAsync("Transferts", "Vous n'avez pas encore de transferts en cours");
                        return;
                    }
                    foreach (CashTransfer cashTransfer in response.ResponseData.Data)
                    {
                        _cashTransfers.Add(cashTransfer);
                    }
                }
                else
                {
                    // On failure the collection is left as it was, so earlier rows stay on screen.
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
                }
            }
            catch (Exception ex )
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), ex.Message ?? "");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
