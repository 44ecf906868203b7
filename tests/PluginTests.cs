/*
 * Checks the plug-in's lifecycle and the places where it hooks into the host. These are the
 * install defaults, uninstall cleanup, widget links per zone, the admin menu and configure links,
 * the message token and the licence warning. Each test starts a fresh host on which the plug-in is
 * already installed, so the install test only reads state. Configuration changes go through
 * SaveConfigureAsync, where any field left out is saved as unticked.
 */
using System.Net;
using MelveVo.Plugin.Misc.CheckOrderStatus;
using Nop.Core.Domain.Cms;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Localization;

namespace CheckOrderStatus.Tests;

public class PluginTests
{
    private const string SystemName = "MelveVo.Misc.CheckOrderStatus";

    [Fact]
    public async Task Install_SavesDefaultSettingsAddsResourcesAndActivatesWidget()
    {
        // No sign-in is needed because install happens when the host starts.
        using var site = new Site();
        var settings = await site.Resolve<ISettingService>().LoadSettingAsync<CheckOrderStatusSettings>();
        Assert.True(settings.Enabled);
        Assert.True(settings.ShowCaptcha);
        Assert.Equal("productdetails_before_breadcrumb", settings.WidgetZones);
        Assert.Equal("Check order status", await site.Resolve<ILocalizationService>().GetResourceAsync("Order.CheckOrderStatus"));
        // Install also adds the plug-in's system name to the host's active widgets.
        Assert.Contains(SystemName, (await site.Resolve<ISettingService>().LoadSettingAsync<WidgetSettings>()).ActiveWidgetSystemNames);
    }

    [Fact]
    public async Task Uninstall_RemovesResourcesSettingsAndWidgetActivation()
    {
        using var site = new Site("admin@example.com");
        // Uninstall is posted from the admin home form and answers with a redirect on success.
        var response = await site.PostAsync("/Admin", "/Admin/Home/Uninstall");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);

        var data = site.Resolve<NopDataStore>();
        Assert.DoesNotContain(data.Settings, s => s.Name.StartsWith("CheckOrderStatusSettings."));
        // Only the host's own resource key remains, so every resource the plug-in added has been
        // removed.
        Assert.Equal(["Admin.Plugins.Saved"], data.LocaleResources.Keys);
        Assert.DoesNotContain(SystemName, (await site.Resolve<ISettingService>().LoadSettingAsync<WidgetSettings>()).ActiveWidgetSystemNames);
        Assert.DoesNotContain("check-order-status", await site.GetAsync("/"));
    }

    [Fact]
    public async Task Widget_LinksToCheckOrderPageInSavedZones_AndNothingWhenDisabled()
    {
        using var site = new Site("admin@example.com");
        // In the default zone, the widget renders a link to the lookup page inside an element
        // tagged with its zone.
        Assert.Matches("data-zone=\"productdetails_before_breadcrumb\"><a class=\"check-order-status\" href=\"/checkorderstatus\">Check order status</a>", await site.GetAsync("/"));

        // Posting CheckedWidgetZones twice selects two zones, and these replace the default zone
        // rather than adding to it.
        await site.SaveConfigureAsync(("Enabled", "true"), ("CheckedWidgetZones", "home_page_top"), ("CheckedWidgetZones", "footer_info"));
        var page = await site.GetAsync("/");
        Assert.Contains("data-zone=\"home_page_top\"><a class=\"check-order-status\"", page);
        Assert.Contains("data-zone=\"footer_info\"><a class=\"check-order-status\"", page);
        Assert.DoesNotContain("productdetails_before_breadcrumb", page);

        // Without Enabled, the widget renders nothing, even in a saved zone.
        await site.SaveConfigureAsync(("CheckedWidgetZones", "home_page_top"));
        Assert.DoesNotContain("check-order-status", await site.GetAsync("/"));
    }

    [Fact]
    public async Task AdminPage_HasMenuEntryAndConfigureLinkToTheConfigurePage()
    {
        using var site = new Site("admin@example.com");
        var page = await site.GetAsync("/Admin");
        Assert.Contains("<a href=\"/Admin/CheckOrderStatusSettings/Configure\">Check order status</a>", page);
        // The plug-in list shows an absolute configure link, while the menu entry uses a relative
        // one.
        Assert.Contains("class=\"configure\" href=\"http://localhost/Admin/CheckOrderStatusSettings/Configure\"", page);
        Assert.Contains("license-status", await site.GetAsync(Site.Configure));
    }

    [Fact]
    public async Task MessageToken_IsListedAndFilledWithTheStoreLink()
    {
        using var site = new Site("admin@example.com");
        // The admin page lists the message token together with the store link it is filled with.
        Assert.Contains("%ZENDATRACheckOrderStatus.Token%: <a href=\"http://127.0.0.1:5080/\">test API</a>", await site.GetAsync("/Admin"));
    }

    [Fact]
    public async Task SystemWarning_ShownForUnregisteredLicence_OnlyWhenEnabled()
    {
        using var site = new Site("admin@example.com");
        Assert.Contains("<li>MelveVo.Misc.CheckOrderStatus: The plugin is not registered: enter a valid serial number.</li>", await site.GetAsync("/Admin"));

        // Saving with no fields disables the plug-in, and the licence warning disappears with it.
        await site.SaveConfigureAsync();
        Assert.DoesNotContain("MelveVo.Misc.CheckOrderStatus:", await site.GetAsync("/Admin"));
    }
}
