/*
 * Holds a busy flag that notifies bindings only when its value actually changes, and a return
 * command that moves Shell one level back using the relative route "..".
 */
using System.ComponentModel;

namespace QUAVERIX.ViewsModels;

/// <summary>
/// The generate-token page: a busy flag and a way back.
/// </summary>
public class GenerateTokenViewModel : INotifyPropertyChanged
{
    private bool isBusy;

    public GenerateTokenViewModel()
    {
        ReturnCommand = new Command(async () => await Shell.Current.GoToAsync(".."));
    }

    public Command ReturnCommand { get; private set; }

    public bool IsBusy
    {
        get { return isBusy; }
        set
        {
            if (isBusy != value)
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
