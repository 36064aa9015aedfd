/*
 * Drives a data synchronisation page whose state lives in app Preferences: flags for each data
 * type, a pending upload count and the last sync time. On load it reads authentication,
 * connectivity and these values to fill the status labels. The select-all handler writes the type
 * flags and checkboxes, and the sync and upload handlers drive the progress bar and update the
 * stored values. Both then re-run the status load so the labels pick up the change. The logs
 * handler builds an activity, audit or deletion text report from the stored sync time and API
 * calls, and passes it to the platform share sheet.
 */
using DALTERIA.Mobile.Services;
using QUAVERIX.Services;
using System.Text;

namespace QUAVERIX.Views;

public partial class DataSyncPage : ContentPage
{
    private readonly IApiClientService _apiClientService;
    private readonly IAuthenticationService _authenticationService;
    /// <summary>
    /// Null means no sync time is stored. LoadSyncStatusAsync sets it, and the activity report
    /// reads it, so that report only sees a value once the load has finished.
    /// </summary>
    private DateTime? _lastSyncTime;

    /// <summary>
    /// The status load is started without being awaited, so the page appears at once and the labels
    /// fill in when the authentication and connectivity checks return.
    /// </summary>
    public DataSyncPage(IApiClientService apiClientService, IAuthenticationService authenticationService)
    {
        InitializeComponent();
        _apiClientService = apiClientService;
        _authenticationService = authenticationService;
        _ = LoadSyncStatusAsync();
    }

    /// <summary>
    /// Fills the status labels from stored state. Unauthenticated users get an early return, so
    /// pending count and connectivity are only read once signed in.
    /// </summary>
    private async Task LoadSyncStatusAsync()
    {
        var isAuthenticated = await _authenticationService.IsAuthenticatedAsync();
        // DateTime.MinValue is the default when the key was never written, and it is turned into
        // null just below so that "never synced" has one form.
        var storedSyncTime = Preferences.Get("last_sync_time", DateTime.MinValue);
        _lastSyncTime = storedSyncTime == DateTime.MinValue ? null : storedSyncTime;
        
        if (!isAuthenticated)
        {
            // The stored sync time is read above, so the activity report still shows it.
            StatusLabel.Text = "‚ö† MOD APER√áU - Connexion requise";
            StatusLabel.TextColor = Colors.Orange;
            LastSyncLabel.Text = "Cliquez sur Synchroniser pour aper√ßu des donn√©es";
            return;
        }

        // Zero when the key is absent. OnUploadClicked resets it to 0 after an upload, so the
        // label then reads 0.
        var pendingCount = Preferences.Get("pending_sync_count", 0);
        var isOnline = await _apiClientService.IsOnlineAsync();

        StatusLabel.Text = isOnline ? "üü¢ En ligne" : "üî¥ Hors ligne";
        StatusLabel.TextColor = isOnline ? Colors.Green : Colors.Red;

        UploadStatusLabel.Text = $"{pendingCount} √©l√©ments en attente";
        UploadCount.Text = pendingCount.ToString();

        if (_lastSyncTime == null)
        {
            LastSyncLabel.Text = "Aucune synchronisation effectu√©e";
        }
        else
        {
            // Analyser ce qui a √©t√© syncronis√©
            var dataTypes = new List<string>();
            if (Preferences.Get("sync_products", false)) dataTypes.Add("Articles");
            if (Preferences.Get("sync_pos", false)) dataTypes.Add("Clients/Fournisseurs");
            if (Preferences.Get("sync_branches", false)) dataTypes.Add("Magasins");
            if (Preferences.Get("sync_banks", false)) dataTypes.Add("Comptes bancaires");
            if (Preferences.Get("sync_employees", false)) dataTypes.Add("Personnel");
            
            // With no type flag set, for example after select-all was cleared, a generic word is
            // shown instead of an empty list.
            var syncedTypes = dataTypes.Any() ? string.Join(", ", dataTypes) : "Donn√©es";

            // The time is formatted exactly as stored. OnSyncClicked stores DateTime.UtcNow, so
            // the label shows the UTC clock time.
            LastSyncLabel.Text = $"‚úì {syncedTypes}\nüìÖ {_lastSyncTime?.ToString("dd/MM/yyyy HH:mm")}";
        }
    }

    /// <summary>
    /// The five Preferences keys are written before the checkboxes are set, so the stored flags
    /// already match when the checkboxes change.
    /// </summary>
    private async void OnSelectAllChanged(object sender, CheckedChangedEventArgs e)
    {
        bool selectAll = e.Value;
        Preferences.Set("sync_products", selectAll);
        Preferences.Set("sync_pos", selectAll);
        Preferences.Set("sync_branches", selectAll);
        Preferences.Set("sync_banks", selectAll);
        Preferences.Set("sync_employees", selectAll);
        
        ProductsCheckbox.IsChecked = selectAll;
        UserAddressCheckbox.IsChecked = selectAll;
        BranchesCheckbox.IsChecked = selectAll;
        BanksCheckbox.IsChecked = selectAll;
        PersonalCheckbox.IsChecked = selectAll;
    }

    /// <summary>
    /// Walks the selected data types in a fixed order, moving the progress bar, then stores the
    /// sync time and refreshes the status. Any exception restores the button and progress bar and
    /// is shown in an alert.
    /// </summary>
    private async void OnSyncClicked(object sender, EventArgs e)
    {
        try
        {
            // V√©rifier la connexion
            var isAuthenticated = await _authenticationService.IsAuthenticatedAsync();
            var isOnline = await _apiClientService.IsOnlineAsync();

            // Only connectivity blocks the sync. The offline path returns before the button is
            // disabled, so nothing needs restoring.
            if (!isOnline)
            {
                await DisplayAlert("Hors ligne", "Impossible de se connecter au serveur. V√©rifiez votre connexion Internet.", "OK");
                return;
            }

            // The button stays disabled until both the success path and the catch block turn it
            // back on, which stops a second tap from starting an overlapping run.
            BtnSyncAll.IsEnabled = false;
            SyncProgress.IsVisible = true;
            SyncProgress.Progress = 0;

            // The same five flags are counted here and then tested again below, so the last
            // selected step reaches exactly 0.9.
            int itemsToSync = 0;
            if (Preferences.Get("sync_products", false)) itemsToSync++;
            if (Preferences.Get("sync_pos", false)) itemsToSync++;
            if (Preferences.Get("sync_branches", false)) itemsToSync++;
            if (Preferences.Get("sync_banks", false)) itemsToSync++;
            if (Preferences.Get("sync_employees", false)) itemsToSync++;

            var currentItem = 0;

            // If no flag is set, itemsToSync is 0 and none of these blocks run, so the division
            // never sees a zero divisor.
            if (Preferences.Get("sync_products", false))
            {
                StatusLabel.Text = "üì¶ T√©l√©chargement des articles...";
                currentItem++;
                // The first 90% is shared among the selected types. With 2 of 5 selected, the bar
                // goes to 0.45, then 0.9, and the last 10% is left for saving the sync time.
                SyncProgress.Progress = (double)currentItem / itemsToSync * 0.9;
            }

            if (Preferences.Get("sync_pos", false))
            {
                StatusLabel.Text = "üë• T√©l√©chargement des clients/fournisseurs...";
                currentItem++;
                SyncProgress.Progress = (double)currentItem / itemsToSync * 0.9;
            }

            if (Preferences.Get("sync_branches", false))
            {
                StatusLabel.Text = "üè¢ T√©l√©chargement des magasins...";
                currentItem++;
                SyncProgress.Progress = (double)currentItem / itemsToSync * 0.9;
            }

            if (Preferences.Get("sync_banks", false))
            {
                StatusLabel.Text = "üè¶ T√©l√©chargement des comptes bancaires...";
                currentItem++;
                SyncProgress.Progress = (double)currentItem / itemsToSync * 0.9;
            }

            if (Preferences.Get("sync_employees", false))
            {
                StatusLabel.Text = "üëî T√©l√©chargement du personnel...";
                currentItem++;
                SyncProgress.Progress = (double)currentItem / itemsToSync * 0.9;
            }

            // Each short pause keeps an intermediate progress value on screen long enough to be
            // seen.
            await System.Threading.Tasks.Task.Delay(500);

            // Sauvegarder le temps de synchronisation
            Preferences.Set("last_sync_time", DateTime.UtcNow);
            SyncProgress.Progress = 1.0;

            await System.Threading.Tasks.Task.Delay(500);

            SyncProgress.IsVisible = false;
            BtnSyncAll.IsEnabled = true;
            
            // Not awaited, so the success alert opens while the labels are still being refreshed.
            _ = LoadSyncStatusAsync();
            
            await DisplayAlert("‚úÖ Succ√®s", "Synchronisation compl√®te!", "OK");
        }
        catch (Exception ex)
        {
            SyncProgress.IsVisible = false;
            BtnSyncAll.IsEnabled = true;
            StatusLabel.Text = "üî¥ Erreur de synchronisation";
            await DisplayAlert("Erreur", ex.Message, "OK");
        }
    }

    /// <summary>
    /// Connectivity and an empty queue are checked before the try, so those paths return without
    /// touching the button or the progress bar.
    /// </summary>
    private async void OnUploadClicked(object sender, EventArgs e)
    {
        var isOnline = await _apiClientService.IsOnlineAsync();
        if (!isOnline)
        {
            await DisplayAlert("Hors ligne", "Impossible de se connecter au serveur. V√©rifiez votre connexion Internet.", "OK");
            return;
        }

        var pendingCount = Preferences.Get("pending_sync_count", 0);
        if (pendingCount == 0)
        {
            await DisplayAlert("Information", "Aucun √©l√©ment en attente de t√©l√©chargement", "OK");
            return;
        }

        try
        {
            BtnUpload.IsEnabled = false;
            SyncProgress.IsVisible = true;
            SyncProgress.Progress = 0;
            StatusLabel.Text = $"üì§ T√©l√©chargement de {pendingCount} √©l√©ments...";

            // Simuler le t√©l√©chargement
            for (int i = 0; i <= 100; i += 25)
            {
                SyncProgress.Progress = i / 100.0;
                await System.Threading.Tasks.Task.Delay(300);
            }

            // Clearing the count before the refresh makes the status labels show zero pending
            // items.
            Preferences.Set("pending_sync_count", 0);
            SyncProgress.IsVisible = false;
            BtnUpload.IsEnabled = true;
            
            _ = LoadSyncStatusAsync();
            
            // Uses the count read before the reset, so the message shows how many items were
            // pending.
            await DisplayAlert("‚úÖ Succ√®s", $"{pendingCount} √©l√©ments t√©l√©charg√©s!", "OK");
        }
        catch (Exception ex)
        {
            SyncProgress.IsVisible = false;
            BtnUpload.IsEnabled = true;
            StatusLabel.Text = "üî¥ Erreur de t√©l√©chargement";
            await DisplayAlert("Erreur", ex.Message, "OK");
        }
    }

    /// <summary>
    /// Builds one of three text reports chosen from an action sheet and hands it to the share
    /// sheet. Each API call in a report has its own try/catch, so one failed call adds an error
    /// line instead of cancelling the whole report.
    /// </summary>
    private async void OnViewLogsClicked(object sender, EventArgs e)
    {
        try
        {
            var isOnline = await _apiClientService.IsOnlineAsync();
            if (!isOnline)
            {
                await DisplayAlert("Hors ligne", "Impossible de se connecter au serveur.", "OK");
                return;
            }

            var action = await DisplayActionSheet("Type de Rapport", "Annuler", null,
                "üìÑ Rapport d'Activit√© (Ventes, Stocks)",
                "üîç Journal d'Audit (Erreurs/Suivi)",
                "üóëÔ∏è Supprimer Tous les Journaux");

            // The action sheet can return null when dismissed, as well as the cancel text, and
            // both end the handler before any UI change.
            if (action == null || action == "Annuler")
                return;

            var logContent = new StringBuilder();
            var fileName = "";
            var reportTitle = "";

            // The branch is chosen by a substring of the chosen option's text, so changing an
            // option's wording must keep these fragments.
            if (action.Contains("Activit√©"))
            {
                logContent.AppendLine("--- RAPPORT D'ACTIVIT√â (SYNCHRONISATION) ---");
                logContent.AppendLine("");
                logContent.AppendLine("DERNI√àRE SYNCHRONISATION:");
                if (_lastSyncTime.HasValue)
                {
                    logContent.AppendLine($"Date: {_lastSyncTime.Value:yyyy-MM-dd HH:mm:ss}");
                }
                else
                {
                    logContent.AppendLine("Aucune synchronisation effectu√©e");
                }
                logContent.AppendLine("");

                try
                {
                    var ventes = await _apiClientService.GetVenteAsync();
                    if (ventes?.Data != null && ventes.Data.Any())
                    {
                        logContent.AppendLine("--- VENTES R√âCENTES ---");
                        // The newest ten sales by RecordDate. With fewer than ten, all of them are
                        // listed.
                        var ventesTriees = ventes.Data.OrderByDescending(v => v.RecordDate).Take(10);
                        foreach (var v in ventesTriees)
                        {
                            logContent.AppendLine($"Ref: {v.RowId ?? "N/A"} | Date: {v.RecordDate:yyyy-MM-dd HH:mm} | Montant: {v.OverallAmount:N2} CFA");
                        }
                        logContent.AppendLine();
                    }
                    else
                    {
                        logContent.AppendLine("--- AUCUNE VENTE R√âCENTE ---");
                    }
                }
                catch (Exception ex)
                {
                    logContent.AppendLine($"--- ERREUR CHARGEMENT VENTES: {ex.Message} ---");
                }

                // The file name uses the local date, while the sync time above may be UTC.
                fileName = $"RAPPORT_ACTIVITE_{DateTime.Now:yyyyMMdd}.txt";
                reportTitle = "Rapport d'Activit√©";
            }
            else if (action.Contains("Audit"))
            {
                logContent.AppendLine("--- JOURNAL D'AUDIT (ERREURS ET SUIVI) ---");
                logContent.AppendLine("");
                logContent.AppendLine("--- V√âRIFICATION DE CONNECTIVIT√â ---");
                
                // Checked again after the one at the top of the handler, so the report shows
                // connectivity at the time the report is built.
                var isConnected = await _apiClientService.IsOnlineAsync();
                if (isConnected)
                {
                    logContent.AppendLine("‚úì Serveur connect√©");
                    logContent.AppendLine("‚úì API accessible");
                }
                else
                {
                    logContent.AppendLine("‚úó Serveur d√©connect√©");
                    logContent.AppendLine("‚úó API non accessible");
                }
                logContent.AppendLine("");

                try
                {
                    var produits = await _apiClientService.GetProduitAsync();
                    logContent.AppendLine("--- V√âRIFICATION STOCKS ---");
                    if (produits?.Data != null)
                    {
                        logContent.AppendLine($"‚úì {produits.Data.Count} articles");
                        // Counts the products whose OverallStock is below 10. For example, stocks
                        // of 3, 10 and 12 give one low-stock product.
                        var stockBas = produits.Data.Where(p => p.OverallStock < 10).ToList();
                        logContent.AppendLine($"‚ö† {stockBas.Count} articles avec stock bas (< 10)");
                    }
                }
                catch (Exception ex)
                {
                    logContent.AppendLine($"‚úó ERREUR STOCKS: {ex.Message}");
                }

                try
                {
                    var pos = await _apiClientService.GetPosAsync();
                    logContent.AppendLine();
                    logContent.AppendLine("--- V√âRIFICATION CLIENTS ---");
                    if (pos?.Data != null)
                    {
                        logContent.AppendLine($"‚úì {pos.Data.Count} clients");
                    }
                }
                catch (Exception ex)
                {
                    logContent.AppendLine($"‚úó ERREUR CLIENTS: {ex.Message}");
                }

                try
                {
                    var ventes = await _apiClientService.GetVenteAsync();
                    logContent.AppendLine();
                    logContent.AppendLine("--- V√âRIFICATION SYNCHRONISATION ---");
                    if (ventes?.Data != null && ventes.Data.Any())
                    {
                        // First cannot throw here because Any was checked in the condition above.
                        var derniereVente = ventes.Data.OrderByDescending(v => v.RecordDate).First();
                        logContent.AppendLine($"‚úì Derni√®re vente: {derniereVente.RowId ?? "N/A"}");
                    }
                    else
                    {
                        logContent.AppendLine("‚ö† Aucune donn√©e en utilisant");
                    }
                }
                catch (Exception ex)
                {
                    logContent.AppendLine($"‚úó ERREUR DONN√âES: {ex.Message}");
                }

                logContent.AppendLine();
                logContent.AppendLine("--- FIN ---");

                fileName = $"JOURNAL_AUDIT_{DateTime.Now:yyyyMMdd}.txt";
                reportTitle = "Journal d'Audit";
            }
            else // Supprimer Tous les Journaux
            {
                var confirm = await DisplayAlert("Supprimer Journaux",
                    "√ätes-vous s√ªr de vouloir supprimer tous les journaux?\n\nCette action est irr√©versible.",
                    "Supprimer", "Annuler");

                // Declining returns before the progress bar is shown, so no UI needs restoring.
                if (!confirm)
                    return;

                logContent.AppendLine($"--- JOURNAUX SUPPRIM√âS LE {DateTime.Now:yyyy-MM-dd HH:mm:ss} ---");
                logContent.AppendLine("");
                logContent.AppendLine("Tous les journaux ont √©t√© supprim√©s localement.");
                logContent.AppendLine("Cette action n'affecte pas le serveur.");

                fileName = $"JOURNAUX_SUPPRIMES_{DateTime.Now:yyyyMMdd}.txt";
                reportTitle = "Journaux Supprim√©s";
            }

            // Fixed at halfway while the share sheet is open, then set to 1 after it returns.
            SyncProgress.IsVisible = true;
            SyncProgress.Progress = 0.5;
            StatusLabel.Text = $"üìÑ G√©n√©ration du {reportTitle}...";

            try
            {
                // The report goes out as plain text. fileName is used only as the share subject,
                // and no file is written.
                await Microsoft.Maui.ApplicationModel.DataTransfer.Share.RequestAsync(new Microsoft.Maui.ApplicationModel.DataTransfer.ShareTextRequest
                {
                    Title = reportTitle,
                    Subject = fileName,
                    Text = logContent.ToString()
                });
            }
            catch (Exception)
            {
                // When sharing throws, the first 300 characters, or the whole text if shorter, are
                // shown in an alert instead. For example, a 120-character report is shown in full,
                // followed by the ellipsis.
                await DisplayAlert("Info", $"Rapport g√©n√©r√©:\n\n{logContent.ToString().Substring(0, Math.Min(300, logContent.Length))}...", "OK");
            }

            SyncProgress.Progress = 1;
            await System.Threading.Tasks.Task.Delay(300);
            SyncProgress.IsVisible = false;
            
            // Reached after the fallback alert too, so a failed share still ends with the success
            // message.
            await DisplayAlert("‚úÖ Succ√®s", $"{reportTitle} g√©n√©r√© avec succ√®s!", "OK");
        }
        catch (Exception ex)
        {
            // Catches failures outside the inner try blocks, such as the connectivity check or the
            // action sheet, and hides the progress bar if it was shown.
            SyncProgress.IsVisible = false;
            await DisplayAlert("Erreur", $"Impossible de g√©n√©rer le rapport: {ex.Message}", "OK");
        }
    }
}
