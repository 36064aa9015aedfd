/*
 * Loads one document by Id into a fresh EditDocumentModel that the page edits, then sends that
 * model back as an update for the same Id. SetId must run before EditCommand, so _id and Model
 * belong to the same document.
 */
using System.ComponentModel;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Services;

namespace QUAVERIX.ViewsModels;

/// <summary>Edits a document's name, purpose and type. SetId loads the document.</summary>
public class EditDocumentViewModel : INotifyPropertyChanged
{
    private readonly DocumentService _documentService;
    private Guid _id;

    public EditDocumentViewModel(DocumentService documentService)
    {
        _documentService = documentService;
        EditCommand = new Command(async () => await EditAsync());
    }

    public EditDocumentViewModel() : this(ServiceHelper.GetService<DocumentService>())
    {
    }

    public Command EditCommand { get; }
    public EditDocumentModel Model { get; private set; } = new();
    public List<DocumentType> ListDocumentType { get; } = Enum.GetValues<DocumentType>().ToList();

    public event PropertyChangedEventHandler PropertyChanged;

    public async Task SetId(Guid id)
    {
        _id = id;
        var response = await _documentService.GetDetailsAsync(id);
        // The property pattern both checks ResponseData for null and names it document.
        if (response.Success && response.ResponseData is { } document)
        {
            Model = new EditDocumentModel { DisplayName = document.DisplayName, Purpose = document.Purpose, DocumentType = document.DocumentType };
            // Raised directly because this class has no OnPropertyChanged helper, so the page
            // rebinds to the new Model instance.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Model)));
        }
        else
            await AlertService.DisplayAlertAsync(TranslateService.Translate("EditDocument"), response.Error ?? "");
    }

    private async Task EditAsync()
    {
        // Sends Model without any field checks; the alert shows success or the server's error.
        var response = await _documentService.UpdateAsync(Model, _id);
        await AlertService.DisplayAlertAsync(TranslateService.Translate("EditDocument"),
            response.Success ? TranslateService.Translate("success") : response.Error ?? "");
    }
}
