/*
 * Collects scan images for one identity card and uploads them. Files picked from storage or
 * captured with the camera are opened as streams and appended to AttachedFiles. Each addition
 * raises FileCount so a bound view can show how many files are waiting. AttachScanAsync sends that
 * body through IdentityCardService for CardId and reports the outcome in an alert. It then
 * disposes the body and starts an empty one. The commands that drive these steps are created only
 * by the constructor that takes a card id.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Sentry;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// Raises its own PropertyChanged for FilePath, Scans, FileImage, IsBusy and FileCount; all
    /// setters except FileImage raise it only when the value actually changes.
    /// </summary>
    public class AttachScanViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private string _filePath;
        private List<byte[]> _scans;
        private readonly IdentityCardService _service;
        /// <summary>
        /// Every picked or captured file is appended here under the form field "faces"; each upload
        /// sends the files added since the last one, then starts a new body.
        /// </summary>
        public MultipartFormDataContent AttachedFiles { get; set; } = new MultipartFormDataContent();
        ImageSource fileImage;
        /// <summary>
        /// The parameterless and service constructors leave CardId as Guid.Empty, Scans null and
        /// the three commands null; only the Guid overload sets them.
        /// </summary>
        public AttachScanViewModel() : this(ServiceHelper.GetService<IdentityCardService>())
        {
        }
        public AttachScanViewModel(IdentityCardService cardService) 
        {
            _service = cardService;
        }
        /// <summary>
        /// Chains to the service constructor with an IdentityCardService resolved through
        /// ServiceHelper, then sets the card id, an empty Scans list and the commands.
        /// </summary>
        public AttachScanViewModel(Guid cardId):this(ServiceHelper.GetService<IdentityCardService>())
        {
            CardId = cardId;
            Scans = new List<byte[]>();
            // Each command starts its async method without the caller awaiting it; all three
            // methods catch their own exceptions and show them in an alert.
            AttachCommand = new Command(async () => await AttachScanAsync());
            PickFileCommand = new Command(async () => await PickAndReadFileAsync());
            TakePictureCommand = new Command(async () => await TakePictureAsync());
        }

        public Guid CardId { get; }

        public string FilePath
        {
            get => _filePath;
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnPropertyChanged();
                }
            }
        }

        public List<byte[]> Scans
        {
            get => _scans;
            set
            {
                if (_scans != value)

                {
                    _scans = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ICommand PickFileCommand { get; }
        public ICommand TakePictureCommand { get; }
        public Command AttachCommand { get; set; }
        public ImageSource FileImage
        {
            get
            {
                return fileImage;
            }
            set
            {
                // Unlike the other setters, this one raises PropertyChanged even when the same
                // image is assigned again.
                fileImage = value;
                OnPropertyChanged();
            }
        }

        public async Task AttachScanAsync()
        {
            try
            {
                IsBusy = true;

                // The files added since the last upload are sent in one call for CardId.
                var result = await _service.AttachScansAsync(CardId, AttachedFiles);
                // Success alone is not enough: a null ResponseData also falls through to the error
                // alert, which shows an empty message when Error is null.
                if (result.Success && result.ResponseData is not null)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("attachscans"), TranslateService.Translate("success"));
                }
                else
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("attachscans"), result.Error ?? "");
            }
            catch (Exception ex)
            {

                // Failures are reported to Sentry and shown to the user.
                SentrySdk.CaptureException(ex);
                await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
            }
            finally
            {
                // Runs on success, failure and exception so the busy indicator is always cleared.
                // The sent body and its file streams are released; the next files go in a new one.
                IsBusy = false;
                AttachedFiles.Dispose();
                AttachedFiles = new MultipartFormDataContent();
                // FileCount drops to 0 for the new body, whatever the upload outcome.
                OnPropertyChanged(nameof(FileCount));
            }
        }

        private async Task PickAndReadFileAsync()
        {
            try
            {
                // A null result adds nothing. Each picked file becomes one part, so picking three
                // files raises FileCount by three and leaves FilePath on the last file.
                var results = await FilePicker.PickMultipleAsync();
                if(results is not null)
                {
                    foreach (var result in results)
                    {
                        FilePath = result.FullPath;
                        // The opened stream is handed to StreamContent and stays open until
                        // AttachedFiles is disposed after an upload.
                        var fileContent = new StreamContent(await result.OpenReadAsync());
                        AttachedFiles.Add(fileContent, "faces", result.FileName);
                        OnPropertyChanged("FileCount");
                    }
                }
            }
            catch (Exception ex)
            {
                await AlertService.DisplayAlertAsync("Exception", ex.Message??"");
            }
        }
        private async Task TakePictureAsync()
        {            
            try
            {
                // Exceptions here are shown as on the file picker path; a null photo means the
                // capture was cancelled.
                var photo = await MediaPicker.CapturePhotoAsync();
                if(photo != null)
                {
                    FilePath = photo.FullPath;
                    var fileContent = new StreamContent(await photo.OpenReadAsync());
                    AttachedFiles.Add(fileContent, "faces", photo.FileName);
                    OnPropertyChanged("FileCount");
                }
            }
            catch (Exception ex)
            {
                await AlertService.DisplayAlertAsync("Exception", ex.Message??"");
            }
        }

        /// <summary>
        /// Counts the parts of the current body by enumerating it. Nothing is stored, so every Add
        /// or reset must be followed by a FileCount change notification.
        /// </summary>
        public int FileCount => AttachedFiles.Count();   

        bool _isBusy;
        /// <summary>
        /// Set to true at the start of AttachScanAsync and back to false in its finally block.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
