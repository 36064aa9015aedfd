/*
 * Collects the customers and transactions that are waiting locally, shows them in bindable lists,
 * and sends them to a remote sync service in one request. Each load fills a private list and an
 * observable mirror of it. SyncDataAsync builds its payload from the private lists, so the loads
 * must run first or empty arrays are sent. After a successful sync the result is written back
 * locally and both loads run again. Balance is recalculated after every load and lowered when a
 * transaction is removed.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.Entities;
using QUAVERIX.Repositories;
using QUAVERIX.Services;
using QUAVERIX.Utilities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QUAVERIX.ViewsModels
{

    public class DataSyncViewModel : INotifyPropertyChanged
    {
        readonly SqlLiteRepository _repository;
        private readonly IDataSyncService _syncService;
        private readonly LocalSqlLiteCoreService _liteService;
        private readonly DirectoryService _directoryService;
        private readonly ISqlLiteSyncMetaDataService _metaService;
        /// <summary>
        /// Holds the Customer entities whose SyncAt is null; Customers shows only each entity's
        /// Client, while the sync payload is built from these entities.
        /// </summary>
        private List<Customer> _customers = [];
        /// <summary>
        /// The same DisplayTransaction instances are held here and in Transactions, so
        /// RemoveTransactionAsync can remove one object from both lists by reference.
        /// </summary>
        private List<DisplayTransaction> _transactions = [];
        private bool _isBusy;
        private string _operation;
        private bool _changeAccountingDate;
        /// <summary>
        /// Starts as today's UTC date and is sent only when ChangeAccountingDate is true.
        /// </summary>
        private DateTime _accountingDate = DateTime.UtcNow.Date;
        private DirectoryItemDto _selectedCurrency;
        private decimal _balance;

        public bool ShowCustomers { get; set; } = true;
        /// <summary>
        /// Gets each dependency from ServiceHelper and passes it to the main constructor, so the
        /// view model can be created without arguments.
        /// </summary>
        public DataSyncViewModel()
            : this(ServiceHelper.GetService<SqlLiteRepository>(),
                  ServiceHelper.GetService<IDataSyncService>(),
                  ServiceHelper.GetService<LocalSqlLiteCoreService>(),
                  ServiceHelper.GetService<DirectoryService>(),
                  ServiceHelper.GetService<ISqlLiteSyncMetaDataService>())
        { }

        public DataSyncViewModel(SqlLiteRepository repository,
            IDataSyncService syncService,
            LocalSqlLiteCoreService localService,
            DirectoryService directoryService,
            ISqlLiteSyncMetaDataService syncMetaDataService)
        {
            _metaService = syncMetaDataService;
            _directoryService = directoryService;
            _liteService = localService;
            _syncService = syncService;
            _repository = repository;
            // The three collections are created once here and never replaced in this class; the
            // loads clear and refill them, so bindings keep the same instances.
            Customers = [];
            Transactions = [];
            Currencies = [];

            // Each command runs its async method inside an async lambda.
            CustomerLoadCommand = new Command(async () => await LoadCustomersAsync());
            TransactionsLoadCommand = new Command(async () => await LoadTransactionsAsync());
            SyncDataCommand = new Command(async () => await SyncDataAsync());
            RemoveTransactionCommand = new Command<DisplayTransaction>(async transaction => await RemoveTransactionAsync(transaction));
        }

        public ObservableCollection<ClientDto> Customers { get; private set; }
        public ObservableCollection<DisplayTransaction> Transactions { get; private set; }
        public ObservableCollection<DirectoryItemDto> Currencies { get; private set; }
        public Command CustomerLoadCommand { get; private set; }
        public Command TransactionsLoadCommand { get; private set; }
        public Command SyncDataCommand { get; private set; }
        public Command RemoveTransactionCommand { get; private set; }

        public decimal Balance
        {
            get => _balance;
            set
            {
                _balance = value;
                OnPropertyChanged();
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        public string CurrentOperation
        {
            get => _operation;
            set
            {
                _operation = value;
                OnPropertyChanged();
            }
        }

        public bool ChangeAccountingDate
        {
            get => _changeAccountingDate;
            set
            {
                _changeAccountingDate = value;
                OnPropertyChanged();
            }
        }

        public DateTime AccountingDate
        {
            get => _accountingDate;
            set
            {
                _accountingDate = value;
                OnPropertyChanged();
            }
        }

        public DirectoryItemDto SelectedCurrency
        {
            get => _selectedCurrency;
            set
            {
                _selectedCurrency = value;
                OnPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so every setter raises its own
        /// change even when the value is the same as before.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private async Task LoadCustomersAsync()
        {
            // Only rows with a null SyncAt are loaded; rows stamped by a sync drop out on the next
            // load.
            _customers = await _repository.GetAllDataQueryAsync<Customer>(x => x.SyncAt == null);
            Customers.Clear();
            foreach (Customer item in _customers)
            {
                Customers.Add(item.Client);
            }
            // Example: pending transactions of 100 and 50 plus one customer with a
            // DailySavingsAmount of 20 give a Balance of 170; if transactions are not loaded yet,
            // only the 20 counts.
            Balance = _transactions.Sum(x => x.Amount) + _customers.Sum(x => x.DailySavingsAmount);
        }

        private async Task LoadTransactionsAsync()
        {
            // Kind is matched against the string name of the Currency enum member.
            var currencies = await _repository.GetAllDataQueryAsync<DirectoryItem>(x => x.Kind == nameof(DirectoryItemKinds.Currency));
            // When no currency is stored, Currencies keeps its earlier items and SelectedCurrency
            // keeps its value, which is null on the first load.
            if (currencies.Any())
            {
                Currencies.Clear();
                foreach (var item in currencies)
                {
                    Currencies.Add(item.Dto);
                }
                // Every load selects the first currency again and replaces any earlier choice.
                SelectedCurrency = currencies[0].Dto;
            }
            var pending = await _liteService.GetPendingSyncTransactionAsync();
            _transactions = pending.ToList();
            Transactions.Clear();
            foreach (var item in _transactions)
            {
                Transactions.Add(item);
            }

            // Balance mixes two sources: the summed pending transaction amounts plus each unsynced
            // customer's DailySavingsAmount. LoadCustomersAsync computes it again, whichever load
            // finishes last.
            Balance = _transactions.Sum(x => x.Amount) + _customers.Sum(x => x.DailySavingsAmount);
        }


        /// <summary>
        /// IsBusy is reset on every path; an exception from the sync or the database calls is shown
        /// as the current operation.
        /// </summary>
        private async Task SyncDataAsync()
        {
            IsBusy = true;
            try
            {
                // Empty arrays are the default, so the Length values in the status text stay valid
                // and read 0 when nothing is pending.
                var transactions = Array.Empty<SyncTransactionModel>();
                var clients = Array.Empty<SyncClientModel>();
                if (_transactions.Any())
                {
                    transactions = [.. _transactions.Select(x => new SyncTransactionModel
                    {                    
                        CreatedAt = x.CreatedAt,
                        Id = x.Id,
                        CreateTransactionModel = x.ToModel()                    
                    })];
                }
                if (_customers.Any())
                {
                    clients = [.. _customers.Select(x => new SyncClientModel
                    {
                        Id = x.Id,
                        ClientModel = x.ToModel(),
                        CreatedAt = x.CreatedAt
                    })];
                }

                // SelectedCurrency is only set when at least one Currency directory item exists
                // locally and the transactions have loaded; without it nothing is sent.
                if (SelectedCurrency == null)
                {
                    CurrentOperation = TranslateService.Translate("RequiredFields");
                    return;
                }
                // AccountingDate stays null unless the user asked to change it.
                var model = new DataSyncModel
                {                
                    DefaultCurrencyId = SelectedCurrency.Id,
                    AccountingDate = null,
                    Clients = clients,
                    Transactions = transactions
                };
                if (ChangeAccountingDate)
                {
                    model.AccountingDate = AccountingDate;
                }

                CurrentOperation = $"sync of {model.Clients.Length} customers and {model.Transactions.Length} transactions ...";
                var response = await _syncService.SyncDataAsync(model);
                // A failed call or a missing ResponseData only shows the error; nothing is saved
                // locally and the lists are not reloaded.
                if (response.Success && response.ResponseData is not null)
                {
                    // Collects the Error of each transaction result that did not succeed; when all
                    // succeeded, msg is empty and the status reads "Sync Completed! ()".
                    var errors = response.ResponseData.DisplayTransactions.Where(x => !x.Success).Select(x => x.Error);
                    var msg = string.Join(',', errors);

                    // The save receives both the response and the model that was sent; the local
                    // update runs only after the save has finished.
                    await _liteService.SaveSyncedDataAsync(response.ResponseData, model);
                    CurrentOperation = "update local database";
                    await _liteService.UpdateDataAfterSyncAsync(response.ResponseData);
                    CurrentOperation = $"Sync Completed! ({msg})";

                    // Transactions are reloaded before customers; the customer load computes Balance
                    // again with the customers still pending.
                    await LoadTransactionsAsync();
                    await LoadCustomersAsync();
                }
                else
                {
                    CurrentOperation = response.Error;
                }
            }
            catch (Exception ex)
            {
                // Any exception from building, sending or saving ends the sync here, and its
                // message replaces the status text.
                CurrentOperation = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Balance is lowered by the amount rather than recalculated; for example, 170 minus a
        /// removed transaction of 50 gives 120.
        /// </summary>
        private async Task RemoveTransactionAsync(DisplayTransaction entity)
        {
            // The item is removed from the bound list, the sync payload and Balance before the
            // database delete.
            Transactions.Remove(entity);
            _transactions.Remove(entity);
            Balance -= entity.Amount;

            // If this delete fails, the item is already gone from the lists and Balance but stays
            // in the database, and it comes back on the next transaction load.
            await _repository.DeleteAsync(entity);
        }
    }
}
