/*
 * Gathers a document's metadata in Model and its files in one multipart body, then creates the
 * document and attaches the files in two server calls. SetSubjectDetails must be called before the
 * page is used, so Model names the customer or employee the document belongs to. Picking and
 * capturing only add parts to Files. CreateAsync sends the body only after the document record
 * exists, and replaces it after a full success.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Services;

namespace QUAVERIX.ViewsModels;

/// <summary>Creates a document of a subject (a customer or an employee) and uploads its files.</summary>
public class CreateDocumentViewModel : INotifyPropertyChanged
{
    private readonly DocumentService _documentService;
    private bool _isBusy;

    public CreateDocumentViewModel(DocumentService documentService)
    {
        _documentService = documentService;
        // PickMultipleAsync returns null when the user cancels, and AddFilesAsync treats that as
        // nothing to add.
        PickFileCommand = new Command(async () => await AddFilesAsync(await FilePicker.PickMultipleAsync()));
        // A cancelled capture yields null, which is wrapped here as a one-item collection; the
        // OfType filter in AddFilesAsync drops that null element.
        TakePictureCommand = new Command(async () => await AddFilesAsync([await MediaPicker.CapturePhotoAsync()]));
        CreateCommand = new Command(async () => await CreateAsync());
    }

    public CreateDocumentViewModel() : this(ServiceHelper.GetService<DocumentService>())
    {
    }

    public Command PickFileCommand { get; }
    public Command TakePictureCommand { get; }
    public Command CreateCommand { get; }
    public CreateDocumentModel Model { get; } = new();
    public List<DocumentType> Types { get; } = Enum.GetValues<DocumentType>().ToList();

    /// <summary>The picked and captured files, sent in one multipart body under "files".</summary>
    public MultipartFormDataContent Files { get; private set; } = new();
    /// <summary>
    /// Counts the parts already added to the multipart body; for example, three picked files plus
    /// one photo give 4.
    /// </summary>
    public int FileCount => Files.Count();

    public bool IsBusy
    {
        get => _isBusy;
        set { _isBusy = value; OnPropertyChanged(); }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void SetSubjectDetails(Guid subjectId, SubjectNames subjectType)
    {
        Model.SubjectId = subjectId;
        Model.SubjectType = subjectType;
    }

    /// <summary>A cancelled pick or capture (null) adds nothing.</summary>
    private async Task AddFilesAsync(IEnumerable<FileResult> results)
    {
        // Each file becomes a stream part under the form name "files" with its own file name. The
        // stream is opened now and read when the body is sent.
        foreach (var result in results?.OfType<FileResult>() ?? [])
            Files.Add(new StreamContent(await result.OpenReadAsync()), "files", result.FileName);
        // FileCount is computed, so its change is raised by hand after every add.
        OnPropertyChanged(nameof(FileCount));
    }

    private async Task CreateAsync()
    {
        if (string.IsNullOrWhiteSpace(Model.DisplayName) || FileCount == 0)
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateDocument"), TranslateService.Translate("DocVide"));
            return;
        }
        IsBusy = true;
        try
        {
            var response = await _documentService.CreateAsync(Model);
            // Files are attached only when creation succeeded and returned the new document, whose
            // Id the upload needs. If creation fails, its error response is the one checked below.
            if (response.Success && response.ResponseData != null)
                response = await _documentService.AttachFilesAsync(response.ResponseData.Id, Files);
            if (response.Success)
            {
                // A fresh body replaces the sent one, so the next document on this view model
                // starts with no files.
                Files = new MultipartFormDataContent();
                OnPropertyChanged(nameof(FileCount));
                await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateDocument"), TranslateService.Translate("success"));
                await Shell.Current.Navigation.PopAsync();
            }
            else
                await AlertService.DisplayAlertAsync(TranslateService.Translate("CreateDocument"), response.Error ?? "");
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
}
