/*
 * Copies one DisplayTransactionDto into display strings in BindData, then raises a single
 * PropertyChanged so a page bound to this view model refreshes them all.
 */
using QUAVERIX.Models.Dtos;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// The details of one cash transaction, as texts for the detail page.
    /// </summary>
    public class TransactionDetailViewModel : BaseViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Id { get; private set; }
        public string Reference { get; private set; }
        public string Author { get; private set; }
        public string Receiver { get; private set; }
        public string Amount { get; private set; }
        public string Status { get; private set; }
        public string ReportId { get; private set; }

        public void BindData(DisplayTransactionDto transaction)
        {
            Id = transaction.Id.ToString();
            Reference = transaction.Reference;
            // A missing author or receiver becomes a null text instead of throwing.
            Author = transaction.Author?.DisplayName;
            Receiver = transaction.Receiver?.DisplayName;
            // N0 groups thousands and rounds away decimals, so an amount of 12345.6 shows as
            // 12,346 under an English culture.
            Amount = $"{transaction.Amount:N0}";
            Status = transaction.State;
            ReportId = transaction.ReportId;
            // Every text changed at once.
            OnPropertyChanged(null);
        }
    }
}
