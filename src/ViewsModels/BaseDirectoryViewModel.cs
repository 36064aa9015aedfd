using QUAVERIX.Services;

namespace QUAVERIX.ViewsModels;

/// <summary>Base of the view models that pick from the directory (countries, business types).</summary>
public class BaseDirectoryViewModel : BaseViewModel
{
    protected readonly DirectoryService _directory;

    public BaseDirectoryViewModel(DirectoryService directoryService)
    {
        _directory = directoryService;
    }

    /// <summary>Makes sure the metadata's countries are at hand (RuntimeStorage loads them once).</summary>
    public Task LoadCountriesAsync() => RuntimeStorage.Instance().GetCountries();
}
