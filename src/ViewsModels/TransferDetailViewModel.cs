using QUAVERIX.Models.Dtos;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// The details of one cash transfer, as texts for the detail page. One instance serves the
    /// list that binds it and the page it then resolves.
    /// </summary>
    public class TransferDetailViewModel : BaseViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Id { get; private set; }
        public string Reference { get; private set; }
        public string Author { get; private set; }
        public string Account { get; private set; }
        public string Amount { get; private set; }
        public string Status { get; private set; }
        public string Description { get; private set; }
        public string BalanceBefore { get; private set; }
        public string BalanceAfter { get; private set; }

        public void BindData(CashTransfer transfer)
        {
            Id = transfer.Id.ToString();
            Reference = transfer.Reference;
            Author = transfer.Author?.DisplayName;
            Account = transfer.Account?.DisplayName;
            Amount = $"{transfer.Amount:N0}";
            Status = transfer.State;
            Description = transfer.Description;
            BalanceBefore = $"{transfer.BalanceBefore:N0}";
            BalanceAfter = $"{transfer.BalanceAfter:N0}";
            // Every text changed at once.
            OnPropertyChanged(null);
        }
    }
}
