/*
 * Fills the labels of the dashboard period and grouping pickers from the app's string resources.
 * Keys are built as the alias name plus the enum name, for example "PeriodType_CustomPeriod", and
 * a missing resource leaves the key itself as the label.
 */
namespace QUAVERIX.Services;

using System.Collections.ObjectModel;
using QUAVERIX.Resources.Langues;
using PeriodType = QUAVERIX.Models.DataModels.DashboardPeriod;
using GroupByType = QUAVERIX.Models.DataModels.DashboardGroupBy;

public static class PeriodOrGroupByLocalizer
{
    public static void Initialize(ObservableCollection<CustomKeyValuePair<PeriodType, string>> periods, ObservableCollection<CustomKeyValuePair<GroupByType, string>> groups)
    {
        foreach (var p in periods)
        {
            p.Value = GetLocalizedResourceFor($"{nameof(PeriodType)}_{p.Key}");
        }

        foreach (var p in groups)
        {
            p.Value = GetLocalizedResourceFor($"{nameof(GroupByType)}_{p.Key}");
        }
    }
    public static string GetLocalizedResourceFor(string key)
    {
        try
        {
            // GetString returns null for an absent key, so the key is shown instead. The catch
            // also turns any resource lookup failure into the key, so labelling never throws.
            return AppResources.ResourceManager.GetString(key) ?? key;
        }
        catch
        {
            return key;
        }
    }
}
