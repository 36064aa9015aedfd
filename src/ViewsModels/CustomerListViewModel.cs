/*
 * Keeps the full customer list from the server in _customers and shows a filtered copy in
 * FilteredCustomers, refilled on each load and each search. There are two search paths: typing
 * into Searchquery filters at once, and SearchCommand filters by Searchquery1; a reload reapplies
 * Searchquery. Each per-row command either opens another page after handing it the chosen
 * customer, or calls the server and then reloads the whole list so the shown state matches the
 * server.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using QUAVERIX.Views;

namespace QUAVERIX.ViewsModels;

/// <summary>The agent's customers (Customers tab): search, details, delete, collect, withdrawal, activate.</summary>
public class CustomerListViewModel : INotifyPropertyChanged
{
    private readonly ClientService _clientService;
    /// <summary>
    /// Starts empty so Filter works before the first load, and is replaced as a whole by each
    /// successful load.
    /// </summary>
    private List<CustomerDto> _customers = new();
    private string _searchquery;
    private bool _isBusy;

    public CustomerListViewModel(ClientService clientService)
    {
        _clientService = clientService;
        Title = TranslateService.Translate("customers");
        LoadCommand = new Command(async () => await LoadAsync());
        SyncCommand = new Command(async () => await LoadAsync());
        // Uses Searchquery1, not Searchquery, so the tapped search and the typed search keep
        // separate text.
        SearchCommand = new Command(() => Filter(Searchquery1));
        AddCustomerCommand = new Command(async () => await Shell.Current.GoToAsync("CreateCustomerPage"));
        ViewDetailsCommand = new Command<ClientDto>(async c => await ViewDetailsAsync(c));
        DeleteCommand = new Command<ClientDto>(async c => await DeleteAsync(c));
        CashCollectCommand = new Command<ClientDto>(async c => await CashCollectAsync(c));
        WithdrawalCommand = new Command<ClientDto>(async c => await WithdrawalAsync(c));
        ActivateCommand = new Command<Guid>(async id => await ActivateAsync(id));
    }

    public CustomerListViewModel() : this(ServiceHelper.GetService<ClientService>())
    {
    }

    public string Title { get; set; }
    /// <summary>
    /// Never replaced, only cleared and refilled, so the bound list keeps the same collection
    /// instance.
    /// </summary>
    public ObservableCollection<CustomerDto> FilteredCustomers { get; } = new();

    /// <summary>Filters the list as the user types.</summary>
    public string Searchquery
    {
        get => _searchquery;
        set
        {
            _searchquery = value;
            Filter(value);
        }
    }

    /// <summary>Filters the list when the user taps search (SearchCommand).</summary>
    public string Searchquery1 { get; set; }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged();
        }
    }

    public Command LoadCommand { get; }
    public Command SyncCommand { get; }
    public Command SearchCommand { get; }
    public Command AddCustomerCommand { get; }
    public Command ViewDetailsCommand { get; }
    public Command DeleteCommand { get; }
    public Command CashCollectCommand { get; }
    public Command WithdrawalCommand { get; }
    public Command ActivateCommand { get; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public async Task LoadAsync()
    {
        IsBusy = true;
        try
        {
            var response = await _clientService.GetAllClientsAsync();
            if (response.Success && response.ResponseData != null)
            {
                _customers = response.ResponseData;
                // Reapplies the typed query so a reload keeps the current filter. On failure the
                // previous list and filter stay as they were.
                Filter(Searchquery);
            }
            else
                await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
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

    /// <summary>Keeps the customers whose name, number, phone or address holds the query; an empty query keeps all.</summary>
    private void Filter(string query)
    {
        FilteredCustomers.Clear();
        // The query is trimmed for each comparison, and null fields count as no match. For " ann
        // ", a customer with DisplayName "Joanna" and a null Address is kept.
        foreach (var customer in _customers.Where(c => string.IsNullOrWhiteSpace(query)
                     || new[] { c.DisplayName, c.ClientNo, c.Phone, c.Address }.Any(x => x?.Contains(query.Trim(), StringComparison.OrdinalIgnoreCase) == true)))
            FilteredCustomers.Add(customer);
    }

    private async Task ViewDetailsAsync(ClientDto customer)
    {
        var vm = ServiceHelper.GetService<ClientDetailViewModel>();
        // The details are loaded into the view model before navigating to CustomerDetailPage.
        await vm.BindDetailsData(customer);
        await Shell.Current.GoToAsync("CustomerDetailPage");
    }

    private async Task DeleteAsync(ClientDto customer)
    {
        var response = await _clientService.DeleteClientAsync(customer.Id);
        await AlertService.DisplayAlertAsync(TranslateService.Translate("delete"),
            response.Success ? TranslateService.Translate("success") : response.Error ?? "");
        // The list is reloaded after success and failure alike.
        await LoadAsync();
    }

    private async Task CashCollectAsync(ClientDto customer)
    {
        var cashPage = ServiceHelper.GetService<CashCollectPage>();
        // The client is handed to the page before the page is pushed.
        cashPage.SetClientData(customer);
        await Shell.Current.Navigation.PushAsync(cashPage);
    }

    private async Task WithdrawalAsync(ClientDto customer)
    {
        var vm = ServiceHelper.GetService<CreateWithdrawalViewModel>();
        vm.BindClient(customer);
        // The page is built around the bound view model and shown modally, which is why that page
        // closes with PopModalAsync.
        await Shell.Current.Navigation.PushModalAsync(new CreateWithdrawalPage(vm));
    }

    /// <summary>Activates (unlocks) a created or locked customer, then reloads the list.</summary>
    private async Task ActivateAsync(Guid id)
    {
        var response = await _clientService.UnLockClientStateAsync(id);
        await AlertService.DisplayAlertAsync(TranslateService.Translate("activation"),
            response.Success ? TranslateService.Translate("success") : response.Error ?? "");
        // Like DeleteAsync, this reloads whatever the outcome, so the customer's new state shows.
        await LoadAsync();
    }
}
