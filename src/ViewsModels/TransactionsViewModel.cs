/*
 * Lists the current user's transactions for today, fetched from CashCollectService, and keeps
 * their total in Balance. LoadDataCommand and SyncCommand both run LoadTransactionsAsync and
 * differ only in the isSync flag passed down to GetTodayTransactions, while CollectCommand
 * navigates to the Customers tab. LoadTransactionsAsync empties the list and fetches through
 * GetMyTodayTransactionsAsync, which turns failures into an alert and an empty list. It then adds
 * the results newest first and raises PageTitle so the count in the title follows.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    public class TransactionsViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly CashCollectService _cashCollectService;
        private ObservableCollection<DisplayTransactionDto> _myTransactions;

        public TransactionsViewModel(CashCollectService service)
        {
            this._cashCollectService = service;
            // The collection must be non-null from here on, since loading and PageTitle use the
            // field directly; later loads change it in place rather than replacing it.
            MyTransactions = new ObservableCollection<DisplayTransactionDto>();

            CollectCommand = new Command(async () =>
            {
                await CollectAsync();
            });

            LoadDataCommand = new Command(async () =>
            {
                await LoadTransactionsAsync(false);
            });

            SyncCommand = new Command(async () =>
            {
                await LoadTransactionsAsync(true);
            });
        }

        public TransactionsViewModel()
     : this(ServiceHelper.GetService<CashCollectService>())
        {
        }

        public ObservableCollection<DisplayTransactionDto> MyTransactions
        {
            get => _myTransactions;
            set
            {
                if (_myTransactions != value)
                {
                    _myTransactions = value;
                    OnPropertyChanged(nameof(MyTransactions));
                }
            }
        }

        public Command CollectCommand { get; private set; }

        public Command LoadDataCommand { get; private set; }

        public Command SyncCommand { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged(null);
                }
            }
        }

        private decimal _balance;

        public decimal Balance
        {
            get { return _balance; }
            set
            {
                _balance = value;
                OnPropertyChanged(nameof(Balance));
            }
        }

        public string PageTitle
        {
            get
            {
                // Computed on read and not raised when items change, so it only refreshes when
                // LoadTransactionsAsync raises it; with three items it reads the translated title
                // followed by " (3)".
                return $"{TranslateService.Translate("mytodaytransactions")} ({_myTransactions.Count})";
            }
        }

        public async Task LoadTransactionsAsync(bool isSync)
        {
            IsBusy = true;
            // Cleared before the role check, so users outside both role groups see an empty list
            // and a zero Balance.
            _myTransactions.Clear();
            Balance = 0;

            if (RuntimeStorage.Instance().CurrentUser.Roles.IsInOperationalRoles() || RuntimeStorage.Instance().CurrentUser.Roles.IsInSupervisorRoles())
            {
                var transactions = await GetMyTodayTransactionsAsync(isSync);
                // An empty or failed result leaves Balance at zero.
                if (transactions.Any())
                {
                    // Balance sums every returned item, even ones skipped below as duplicates: Ids
                    // 1, 1 and 2 with amounts 10, 10 and 5 give 25 but only two rows.
                    Balance = transactions.Sum(x => x.Amount);
                    // ToList takes a snapshot of the sorted results, so rows are added with the
                    // newest CreatedAt first.
                    foreach (var transaction in transactions.OrderByDescending(t => t.CreatedAt).ToList())
                    {
                        if (!_myTransactions.Any(t => t.Id == transaction.Id))
                            _myTransactions.Add(transaction);
                    }
                }
            }

            // Raised here because filling the collection does not notify PageTitle by itself.
            OnPropertyChanged(nameof(PageTitle));

            IsBusy = false;
        }

        private async Task CollectAsync()
        {
            await Shell.Current.GoToAsync("//tabbar/Customers");
        }

        private async Task<List<DisplayTransactionDto>> GetMyTodayTransactionsAsync(bool isSync = false)
        {
            IsBusy = true;

            try
            {
                _myTransactions.Clear();
                var response = await _cashCollectService.GetTodayTransactions(isSync);

                if (response.Success)
                {
                    // A successful response without data falls through to the empty list without
                    // an alert.
                    if (response.ResponseData != null)
                    {
                        return response.ResponseData;
                    }
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
                }

                // Every failing path returns an empty list rather than null, so the caller can
                // call Any() on the result without a null check.
                return new List<DisplayTransactionDto>();
            }
            catch (Exception ex)
            {
                await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
                return new List<DisplayTransactionDto>();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
