/*
 * Exercises the admin configure page of the check-order-status plug-in against a fresh test host
 * in each test, with the client signed in by e-mail. Each test builds a Site, reads the page or
 * posts it through SaveConfigureAsync, then checks the rendered HTML and the state reached through
 * Resolve: the data store, the setting service or the logger. SaveConfigureAsync posts only the
 * fields it is given, so an omitted checkbox such as Enabled is saved as unticked. Tests that need
 * the plug-in on therefore pass ("Enabled", "true") on every save. No state carries over between
 * tests, because each one disposes its own host.
 */
using System.Net;
using MelveVo.Plugin.Misc.CheckOrderStatus;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using Nop.Data;
using Nop.Services.Configuration;

namespace CheckOrderStatus.Tests;

public class AdminTests
{
    [Fact]
    public async Task Configure_ShowsSettingsLicenceZonesAndNotice_OnlyToAdmin()
    {
        // The markup checks rely on the state right after install: the licence is unregistered,
        // the product-details zone is ticked, footer_info is unticked and Enabled is on.
        using var site = new Site("admin@example.com");
        var page = await site.GetAsync(Site.Configure);
        Assert.Contains("<span class=\"license-status\">Unregistered</span>", page);
        Assert.Contains("<span class=\"store-url\">localhost</span>", page);
        Assert.Contains("value=\"productdetails_before_breadcrumb\" checked=\"checked\"", page);
        Assert.Contains("value=\"footer_info\" />", page);
        Assert.Contains("<input checked=\"checked\" data-val=\"true\" data-val-required=\"The Enabled field is required.\" id=\"Enabled\"", page);
        // With no serial number saved, the page reports the missing registration as an error
        // notification as well as in the licence status.
        Assert.Contains("class=\"notification error\">The plugin is not registered: enter a valid serial number.", page);

        // A second host signed in as a non-admin gets 403 for the same URL; the client follows no
        // redirects, so the status is seen as returned.
        using var customer = new Site("jane@example.com");
        Assert.Equal(HttpStatusCode.Forbidden, (await customer.Client.GetAsync(Site.Configure)).StatusCode);
    }

    [Fact]
    public async Task Save_StoresSettingsAndCreatesThenDeletesMenuItems()
    {
        using var site = new Site("admin@example.com");
        // Ticks both menu placements and one widget zone; ShowCaptcha is left out, so it is stored
        // as false.
        var page = await site.SaveConfigureAsync(("Enabled", "true"), ("IncludeInTopMenu", "true"), ("IncludeInFooterColumn2", "true"), ("CheckedWidgetZones", "footer_info"));
        Assert.Contains("class=\"notification success\">The plugin has been saved.", page);
        // Stripping the checked attributes lets one string match the checkbox whether or not it is
        // ticked, so this only proves the field is rendered after saving.
        Assert.Contains("id=\"IncludeInTopMenu\" name=\"IncludeInTopMenu\" type=\"checkbox\" value=\"true\" />", page.Replace("checked=\"checked\" ", ""));
        var data = site.Resolve<NopDataStore>();
        // Pairs each menu item with the name of its owning menu, so the assertion covers both
        // where the item was placed and the URL it points to.
        var items = data.MenuItems.Select(i => (data.Menus.Single(m => m.Id == i.MenuId).Name, i.Url)).ToList();
        Assert.Equal([("Top menu", "http://127.0.0.1:5080/checkorderstatus"), ("Footer column 2", "http://127.0.0.1:5080/checkorderstatus")], items);
        var settings = await site.Resolve<ISettingService>().LoadSettingAsync<CheckOrderStatusSettings>();
        // The zones are stored as comma-joined text with a trailing comma, so the single zone
        // footer_info is saved as "footer_info,".
        Assert.Equal("footer_info,", settings.WidgetZones);
        Assert.False(settings.ShowCaptcha);

        // Saving again without IncludeInTopMenu deletes that item, leaving the footer column 2
        // entry only, which the home page then renders as a list link.
        await site.SaveConfigureAsync(("Enabled", "true"), ("IncludeInFooterColumn2", "true"));
        Assert.Equal("Footer column 2", data.Menus.Single(m => m.Id == data.MenuItems.Single().MenuId).Name);
        Assert.Contains("<li><a href=\"http://127.0.0.1:5080/checkorderstatus\">Check order status</a></li>", await site.GetAsync("/"));
    }

    [Fact]
    public async Task Save_ForChosenStore_OverridesOnlyThatStore()
    {
        using var site = new Site("admin@example.com");
        // Sets the admin's configuration scope to store 2 before saving, so the save applies to
        // that store.
        await site.Client.GetAsync("/storescope?storeId=2");
        // Enabled is marked for override but its box is left unticked, so store 2 gets false while
        // store 1 keeps the installed true. ShowCaptcha has no override flag, so no store-2 value
        // is written for it.
        await site.SaveConfigureAsync(("Enabled_OverrideForStore", "true"), ("ShowCaptcha", "true"));
        var settingService = site.Resolve<ISettingService>();
        Assert.False((await settingService.LoadSettingAsync<CheckOrderStatusSettings>(2)).Enabled);
        Assert.True((await settingService.LoadSettingAsync<CheckOrderStatusSettings>(1)).Enabled);
        Assert.False(await settingService.SettingExistsAsync(new CheckOrderStatusSettings(), s => s.ShowCaptcha, 2));
        // The override checkbox still renders afterwards because the scope remains store 2.
        Assert.Contains("id=\"Enabled_OverrideForStore\"", await site.GetAsync(Site.Configure));
    }

    [Fact]
    public async Task Save_WrongSerialNumber_IsCheckedAndReportedUnregisteredWithError()
    {
        using var site = new Site("admin@example.com");
        // The serial is padded with spaces, and the stored value checked below has them trimmed.
        var page = await site.SaveConfigureAsync(("Enabled", "true"), ("SerialNumber", " ZENDATRA00XX1234 "));
        Assert.Contains("<span class=\"license-status\">Unregistered</span>", page);
        // This serial-shaped but wrong value adds an error notification with exactly this text.
        Assert.Contains("class=\"notification error\">1:CheckOrderStatus</div>", page);
        Assert.Equal("ZENDATRA00XX1234", await site.Resolve<ISettingService>().GetSettingByKeyAsync<string>("CheckOrderStatusSettings.SerialNumber"));

        // A value that is not in serial form also leaves the licence unregistered, but it does not
        // raise that error.
        page = await site.SaveConfigureAsync(("Enabled", "true"), ("SerialNumber", "not-a-key"));
        Assert.Contains("<span class=\"license-status\">Unregistered</span>", page);
        Assert.DoesNotContain("1:CheckOrderStatus", page);
    }

    [Fact]
    public async Task Log_IsWrittenDownloadedAndCleared()
    {
        using var site = new Site("admin@example.com");
        // Deletes the log folder first, so the download holds only lines written during this test.
        var folder = Path.GetDirectoryName(site.Resolve<ZENDATRALogger>().GetLogFilePath());
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        // Saving with showDebugInfo on and then loading the page writes the registration state
        // into the log.
        await site.SaveConfigureAsync(("Enabled", "true"), ("showDebugInfo", "true"));
        await site.GetAsync(Site.Configure);
        var log = await site.Client.GetAsync("/Admin/CheckOrderStatusSettings/GetLogFile");
        Assert.Equal("text/plain", log.Content.Headers.ContentType?.MediaType);
        Assert.Contains("TestDataPlugin: IsRegisted=False", await log.Content.ReadAsStringAsync());

        // Once the log is cleared, the download redirects instead of returning a file.
        await site.Client.GetAsync("/Admin/CheckOrderStatusSettings/ClearLogFile");
        Assert.Equal(HttpStatusCode.Redirect, (await site.Client.GetAsync("/Admin/CheckOrderStatusSettings/GetLogFile")).StatusCode);
    }

    [Fact]
    public async Task ExtendTrial_IsRefusedAndTheRefusalShown()
    {
        using var site = new Site("admin@example.com");
        // The trial request redirects back to the configure page, which then shows the refusal as
        // an error.
        var response = await site.Client.GetAsync("/Admin/CheckOrderStatusSettings/ExtendTrial");
        Assert.Equal(Site.Configure, response.Headers.Location?.OriginalString);
        Assert.Contains("class=\"notification error\">The trial period was not extended: there is no licence server to renew it.", await site.GetAsync(Site.Configure));
    }
}
