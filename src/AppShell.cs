/*
 * Builds the application shell in code: a flyout of menu items bound to commands on an
 * AppShellViewModel, and a tab bar whose pages are created from their types. ApplyTheme sets the
 * shell colors and tab-bar style, and runs once at setup and again whenever the app's requested
 * theme changes. Menu and tab titles, along with enabled and visible states, are dynamic resources
 * looked up by key, so they follow resource changes at runtime.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using QUAVERIX.MaterialDesign;
using QUAVERIX.Views;
using QUAVERIX.ViewsModels;

namespace QUAVERIX;

public partial class AppShell : Shell
{
    /// <summary>
    /// The balance and PreviewReport menu items take their enabled state from the customer and
    /// transaction tab-visibility keys rather than from keys of their own.
    /// </summary>
    private void InitializeComponent()
    {
        FlyoutBehavior = FlyoutBehavior.Flyout;
        Shell.SetNavBarIsVisible(this, true);
        NavigationPage.SetHasBackButton(this, false);
        Title = "QUAVERIX";

        ApplyTheme();
        if (Application.Current is not null)
        {
            Application.Current.RequestedThemeChanged += (_, _) => ApplyTheme();
        }

        BindingContext = new AppShellViewModel();

        FlyoutHeaderTemplate = new DataTemplate(LoadFlyoutHeaderTemplate);

        Items.Add(CreateMenuItem("MyProfil", "NavigateToMyProfileCommand", "\uE8E8", "ThemeGreenColor"));
        Items.Add(CreateMenuItem("customers", "NavigateToCustomersCommand", "\uE7FB", "ThemeGreenColor"));
        Items.Add(CreateMenuItem("transactions", "NavigateToTransactionsCommand", "\uE8E1", "ThemeGreenColor"));
        Items.Add(CreateMenuItem("balance", "NavigateToCalculateCommand", "\uE25C", "ThemeGreenColor", "IsCustomerTabVisible"));
        Items.Add(CreateMenuItem("PreviewReport", "NavigateToPreviewReportCommand", "\uE06F", "ThemeGreenColor", "IsTransactionTabVisible"));
        Items.Add(CreateMenuItem("reports", "NavigateToReportsCommand", "\uE627", "ThemeGreenColor"));
        Items.Add(CreateMenuItem("CashDeposits", "NavigateToDepositsCommand", "\uE57D", "ThemeGreenColor"));
        Items.Add(CreateMenuItem("transfer", "NavigateToTransfersCommand", "\uE163", "ThemeGreenColor"));
        Items.Add(CreateMenuItem("WithdrawalRequests", "NavigateToWithdrawalsCommand", "\uE5CB", "ThemeGreenColor"));
        Items.Add(CreateMenuItem("signout", "LogOutCommand", "\uE9BA", "ThemeRedColor"));

        var tabBar = new TabBar { Route = "tabbar" };
        tabBar.Items.Add(CreateTab("customers", "Customers", "\uE7FB", typeof(CustomersListPage), "IsCustomerTabVisible", "IsCustomerTabVisible"));
        tabBar.Items.Add(CreateTab("transactions", "Transactions", "\uE8E1", typeof(TransactionsPage), "IsTransactionTabVisible", "IsTransactionTabVisible"));
        tabBar.Items.Add(CreateTab("employees", "Employees", "\uE7FD", typeof(EmployeeListPage), "IsEmployeeTabVisible"));
        tabBar.Items.Add(CreateTab("DataSync", "DataSync", MaterialOutlined.sync, typeof(DataSyncPage), "IsDataSyncTabVisible", "IsDataSyncTabVisible"));
        tabBar.Items.Add(CreateTab("Dashboard", "Dashboard", "\uE6C4", typeof(DashboardPage)));
        tabBar.Items.Add(CreateTab("reports", "Calculator", "\uEA5F", typeof(CalculatorPage)));
        Items.Add(tabBar);
    }

    private void ApplyTheme()
    {
        // With no current application this is false, so the light palette is used.
        bool isDark = Application.Current?.RequestedTheme == AppTheme.Dark;

        // Only the background is a dynamic resource; the setters below copy values found now, so
        // they change only when ApplyTheme runs again.
        SetDynamicResource(Shell.BackgroundColorProperty, isDark ? "Gray950" : "ThemeBgColor");

        var baseStyle = new Style(typeof(Element));
        baseStyle.Setters.Add(new Setter
        {
            Property = Shell.BackgroundColorProperty,
            Value = FindStaticResource(isDark ? "TabBarBackgroundColorDark" : "TabBarBackgroundColorLight")
        });
        baseStyle.Setters.Add(new Setter
        {
            Property = Shell.ForegroundColorProperty,
            Value = FindStaticResource(isDark ? "PrimaryTextColorDark" : "PrimaryTextColorLight")
        });
        baseStyle.Setters.Add(new Setter
        {
            Property = Shell.TitleColorProperty,
            Value = FindStaticResource(isDark ? "PrimaryTextColorDark" : "PrimaryTextColorLight")
        });
        baseStyle.Setters.Add(new Setter
        {
            Property = Shell.TabBarTitleColorProperty,
            Value = FindStaticResource(isDark ? "PrimaryColorDark" : "Magenta")
        });
        baseStyle.Setters.Add(new Setter
        {
            Property = Shell.TabBarUnselectedColorProperty,
            Value = Color.FromArgb(isDark ? "#80FFFFFF" : "#80000000")
        });
        baseStyle.Setters.Add(new Setter
        {
            Property = Shell.TabBarUnselectedColorProperty,
            Value = Color.FromArgb(isDark ? "#80FFFFFF" : "#80000000")
        });
        baseStyle.Setters.Add(new Setter
        {
            Property = Shell.DisabledColorProperty,
            Value = Color.FromArgb(isDark ? "#40FFFFFF" : "#40000000")
        });
        baseStyle.Setters.Add(new Setter
        {
            Property = Shell.TabBarDisabledColorProperty,
            Value = Color.FromArgb(isDark ? "#40FFFFFF" : "#40000000")
        });

        // Each run replaces the previous styles instead of adding new ones.
        Resources["BaseStyle"] = baseStyle;
        // Keying by the TabBar type's full name makes this the implicit style for every TabBar in
        // this shell.
        Resources[typeof(TabBar).FullName!] = new Style(typeof(TabBar)) { BasedOn = baseStyle };
    }

    /// <summary>
    /// Looks in the shell's own resources first, then the application's; a missing key yields null,
    /// which the setter then applies as its value.
    /// </summary>
    private object? FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            return value;
        }
        return null;
    }

    private static MenuItem CreateMenuItem(string textKey, string commandPath, string glyph, string colorKey, string? enabledKey = null)
    {
        var item = new MenuItem();
        // textKey is a resource key, not display text.
        item.SetDynamicResource(MenuItem.TextProperty, textKey);
        // The path resolves against the inherited BindingContext, the AppShellViewModel.
        item.SetBinding(MenuItem.CommandProperty, commandPath);
        if (enabledKey is not null)
        {
            item.SetDynamicResource(MenuItem.IsEnabledProperty, enabledKey);
        }

        var icon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = glyph };
        icon.SetDynamicResource(FontImageSource.ColorProperty, colorKey);
        item.IconImageSource = icon;
        return item;
    }

    /// <summary>
    /// tabVisibleKey hides the tab itself and contentVisibleKey hides its single content. The
    /// DataTemplate builds the page from pageType when the tab is shown, not at startup.
    /// </summary>
    private static Tab CreateTab(string titleKey, string route, string glyph, Type pageType, string? tabVisibleKey = null, string? contentVisibleKey = null)
    {
        var tab = new Tab();
        tab.SetDynamicResource(BaseShellItem.TitleProperty, titleKey);
        tab.Route = route;
        if (tabVisibleKey is not null)
        {
            tab.SetDynamicResource(BaseShellItem.IsVisibleProperty, tabVisibleKey);
        }
        tab.Icon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = glyph };

        var content = new ShellContent { ContentTemplate = new DataTemplate(pageType) };
        if (contentVisibleKey is not null)
        {
            content.SetDynamicResource(BaseShellItem.IsVisibleProperty, contentVisibleKey);
        }
        tab.Items.Add(content);
        return tab;
    }
}
