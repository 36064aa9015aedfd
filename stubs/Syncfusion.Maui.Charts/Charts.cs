// Stand-in for the Syncfusion.Maui.Charts package (not served here): the controls DashboardPage.xaml
// names, with their bindable properties and no drawing.
using System.Collections;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Syncfusion.Maui.Charts
{
    public class ChartLegend : BindableObject
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ChartLegend), true);
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries));
        public IEnumerable? ItemsSource { get => (IEnumerable?)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string? XBindingPath { get; set; }
        public string? YBindingPath { get; set; }
        public bool ShowDataLabels { get; set; }
        public bool EnableTooltip { get; set; }
    }

    public class PieSeries : ChartSeries { }

    public class ColumnSeries : ChartSeries
    {
        public bool ShowTrackballLabel { get; set; }
    }

    public abstract class ChartAxis : BindableObject { }
    public class CategoryAxis : ChartAxis { }
    public class NumericalAxis : ChartAxis { }

    public abstract class ChartBase : View
    {
        public ChartLegend? Legend { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series)
                SetInheritedBindingContext(series, BindingContext);
        }
        public IList<ChartSeries> Series { get; } = new List<ChartSeries>();
    }

    [ContentProperty(nameof(Series))]
    public class SfCircularChart : ChartBase { }

    [ContentProperty(nameof(Series))]
    public class SfCartesianChart : ChartBase
    {
        public bool IsTransposed { get; set; }
        public IList<ChartAxis> XAxes { get; } = new List<ChartAxis>();
        public IList<ChartAxis> YAxes { get; } = new List<ChartAxis>();
    }
}

namespace Syncfusion.Maui.Core.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged; the real extension also registers Syncfusion's control
        /// handlers, which this stub has none of.
        /// </summary>
        public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
    }
}

namespace Syncfusion.Maui.Toolkit.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Also returns the builder unchanged, registering nothing, unlike the real toolkit
        /// extension.
        /// </summary>
        public static MauiAppBuilder ConfigureSyncfusionToolkit(this MauiAppBuilder builder) => builder;
    }
}
