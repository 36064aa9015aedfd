/*
 * Reuses the create-contact view model's country list, selected country and contact-detail rows,
 * and adds a Model of the contact's own fields plus the contact's Id. SetId must run first: it
 * fetches the contact, fills Model and the rows, loads the countries and selects the contact's
 * country. EditAsync then copies the selected country and the rows into Model and sends the update
 * for that Id.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Services;

namespace QUAVERIX.ViewsModels;

/// <summary>
/// Edits a contact: the same lists and detail rows as the create page, the contact's own fields
/// under Model. SetId loads the contact.
/// </summary>
public class EditContactViewModel : CreateContactViewModel
{
    private Guid _id;

    public EditContactViewModel(ContactsService contactsService) : base(contactsService)
    {
        EditCommand = new Command(async () => await EditAsync());
    }

    public EditContactViewModel() : this(ServiceHelper.GetService<ContactsService>())
    {
    }

    public Command EditCommand { get; }
    public EditContactModel Model { get; private set; } = new();

    public async Task SetId(Guid id)
    {
        _id = id;
        var response = await _contactsService.GetContactDetailsAsync(id);
        if (!response.Success || response.ResponseData == null)
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("EditContact"), response.Error ?? "");
            return;
        }
        var contact = response.ResponseData;
        Model = new EditContactModel
        {
            DisplayName = contact.DisplayName,
            CountryId = contact.CountryId,
            Kind = contact.Kind,
            Gender = contact.Gender,
            OwnAccount = contact.OwnAccount
        };
        // Model was replaced rather than changed, so the page is told to rebind to the new
        // instance.
        OnPropertyChanged(nameof(Model));
        ContactDetails.Clear();
        contact.ContactDetails.ForEach(ContactDetails.Add);
        // Countries are loaded before the match below, since selecting from an empty list would
        // find nothing.
        await GetCountriesAsync();
        SelectedCountry = Countries.FirstOrDefault(x => x.Id == contact.CountryId);
    }

    private async Task EditAsync()
    {
        // With no country selected, the CountryId read in SetId is kept.
        Model.CountryId = SelectedCountry?.Id ?? Model.CountryId;
        Model.ContactDetails = ContactDetails.ToList();
        var response = await _contactsService.UpdateContactAsync(Model, _id);
        if (response.Success)
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("EditContact"), TranslateService.Translate("success"));
            await Shell.Current.Navigation.PopAsync();
        }
        else
            await AlertService.DisplayAlertAsync(TranslateService.Translate("EditContact"), response.Error ?? "");
    }
}
