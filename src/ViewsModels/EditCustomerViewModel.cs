/*
 * Edits five fields of a customer. SetClient copies them from a ClientDto and keeps that DTO, and
 * EditAsync builds a full EditClientModel from the edited fields plus the DTO's other values. Each
 * save reports success or the server's error and leaves the page open.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using QUAVERIX.Helpers;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;

namespace QUAVERIX.ViewsModels;

/// <summary>Edits a customer's names, e-mail, phone and entity name; the other fields are kept.</summary>
public class EditCustomerViewModel : INotifyPropertyChanged
{
    private readonly ClientService _clientService;
    /// <summary>
    /// Holds the customer as loaded: its Id addresses the update, and its other fields are sent
    /// back unchanged.
    /// </summary>
    private ClientDto _client;

    public EditCustomerViewModel(ClientService clientService)
    {
        _clientService = clientService;
        EditCommand = new Command(async () => await EditAsync());
    }

    public EditCustomerViewModel() : this(ServiceHelper.GetService<ClientService>())
    {
    }

    public Command EditCommand { get; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string EntityName { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void SetClient(ClientDto client)
    {
        _client = client;
        FirstName = client.FirstName;
        LastName = client.LastName;
        Email = client.Email;
        Phone = client.Phone;
        EntityName = client.EntityName;
        // The properties are plain auto-properties, so one notification with an empty name, which
        // INotifyPropertyChanged treats as all properties changed, refreshes every binding.
        OnPropertyChanged(string.Empty);
    }

    private async Task EditAsync()
    {
        // A null _client means SetClient never ran. Only the phone is required, and blank names or
        // e-mail are sent as they are.
        if (_client == null || string.IsNullOrWhiteSpace(Phone))
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("update"), TranslateService.Translate("RequiredFields"));
            return;
        }
        var model = new EditClientModel
        {
            FirstName = FirstName,
            LastName = LastName,
            Email = Email,
            Phone = Phone,
            EntityName = EntityName,
            Gender = _client.Gender,
            Dob = _client.Dob,
            Address = _client.Address,
            CountryId = _client.CountryId,
            RegistrationNumber = _client.RegistrationNumber,
            BusinessTypeId = _client.BusinessTypeId,
            BusinessActivityDescription = _client.BusinessActivityDescription,
            DailySavingsAmount = _client.DailySavingsAmount
        };
        var response = await _clientService.EditClientAsync(model, _client.Id);
        await AlertService.DisplayAlertAsync(TranslateService.Translate("update"),
            response.Success ? TranslateService.Translate("success") : response.Error ?? "");
    }
}
