using QUAVERIX.Models;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Repositories;

namespace QUAVERIX.Services
{
    /// <summary>
    /// The cash operations of the signed-in employee: collections, balance, reports and deposits,
    /// transfers, withdrawals and organization accounts.
    /// </summary>
    public class CashCollectService : BaseClientService
    {
        public CashCollectService(IHttpClientFactory clientFactory, SqlLiteRepository repository, LocalSqlLiteCoreService sqlLiteService) : base(clientFactory, repository, sqlLiteService)
        {
        }

        public async Task<ApiResponse<DisplayTransactionDto>> CreateCashCollect(CreateCollectTransactionModel model)
        {
            if (!Helpers.NetworkHelper.IsConnected)
                return await _sqlLiteService.SaveTransactionAsync(model);
            return await ProcessRequest<DisplayTransactionDto>("/cash/collects", HttpMethod.Post, model);
        }

        /// <summary>Both a load and a sync reload ask the server for today's list.</summary>
        public async Task<ApiResponse<List<DisplayTransactionDto>>> GetTodayTransactions(bool isSync)
        {
            return await ProcessRequest<List<DisplayTransactionDto>>("/cash/transactions/today", HttpMethod.Get);
        }

        /// <summary>The employee's cash on hand.</summary>
        public async Task<ApiResponse<decimal>> Calculate()
        {
            return await ProcessRequest<decimal>("/cash/balance", HttpMethod.Get);
        }

        public async Task<ApiResponse<ReportDto>> GetPreviewReport()
        {
            return await ProcessRequest<ReportDto>("/cash/reports/preview", HttpMethod.Get);
        }

        public async Task<ApiResponse<ReportDto>> CreateReport()
        {
            return await ProcessRequest<ReportDto>("/cash/reports/create", HttpMethod.Post);
        }

        public async Task<ApiResponse<List<ReportDto>>> GetTodayReports()
        {
            return await ProcessRequest<List<ReportDto>>("/cash/reports/today", HttpMethod.Get);
        }

        /// <summary>Pays the report's cash in: the server makes a deposit for a supervisor to confirm.</summary>
        public async Task<ApiResponse<DisplayTransactionDto>> PayReport(string reportId)
        {
            return await ProcessRequest<DisplayTransactionDto>($"/cash/reports/{reportId}/pay", HttpMethod.Post);
        }

        public async Task<ApiResponse<List<DisplayTransactionDto>>> GetDeposits()
        {
            return await ProcessRequest<List<DisplayTransactionDto>>("/cash/deposits", HttpMethod.Get);
        }

        public async Task<ApiResponse<DisplayTransactionDto>> ConfirmDeposit(Guid id)
        {
            return await ProcessRequest<DisplayTransactionDto>($"/cash/deposits/{id}/confirm", HttpMethod.Post);
        }

        /// <summary>Confirms a pending transaction, found by its id or reference, into an organization account.</summary>
        public async Task<ApiResponse<DisplayTransactionDto>> ConfirmTransaction(string transactionId, CashAccountModel model)
        {
            return await ProcessRequest<DisplayTransactionDto>($"/cash/transactions/{Uri.EscapeDataString(transactionId)}/confirm", HttpMethod.Post, model);
        }

        public async Task<ApiResponse<PaginnatedResponse<List<CashTransfer>>>> GetCashTransferAsync()
        {
            return await ProcessRequest<PaginnatedResponse<List<CashTransfer>>>("/cash/transfers", HttpMethod.Get);
        }

        public async Task<ApiResponse<CashTransfer>> CompleteTransfer(string transferId)
        {
            return await ProcessRequest<CashTransfer>($"/cash/transfers/{transferId}/complete", HttpMethod.Post);
        }

        public async Task<ApiResponse<WithdrawalDto>> CreateWithdrawal(CreateWithdrawalModel model)
        {
            return await ProcessRequest<WithdrawalDto>("/cash/withdrawals", HttpMethod.Post, model);
        }

        public async Task<ApiResponse<List<WithdrawalDto>>> GetWithdrawals()
        {
            return await ProcessRequest<List<WithdrawalDto>>("/cash/withdrawals", HttpMethod.Get);
        }

        /// <summary>Moves a withdrawal on: action is validate, reject, approve, pay or paytobgo (the
        /// last one pays from the given organization account).</summary>
        public async Task<ApiResponse<WithdrawalDto>> ChangeWithdrawalState(Guid id, string action, CashAccountModel? model = null)
        {
            return await ProcessRequest<WithdrawalDto>($"/cash/withdrawals/{id}/{action}", HttpMethod.Post, model);
        }

        public async Task<ApiResponse<List<NamedItemDto>>> GetOrganizationAccounts()
        {
            return await ProcessRequest<List<NamedItemDto>>("/cash/accounts", HttpMethod.Get);
        }
    }
}
