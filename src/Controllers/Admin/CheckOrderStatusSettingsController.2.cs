/*
 * Serves the plugin's admin configuration page. The GET Configure action loads the settings for
 * the active store scope and builds the form model from them. The model also gets per-store
 * override flags, widget zone choices read from an XML file, a message template id and license
 * warnings. The POST Configure action maps the submitted form onto the loaded settings, saves two
 * values for all stores and the rest per store, clears the setting cache and a static cache
 * prefix, refreshes the license state, then re-renders the page through the GET action. Two more
 * actions clear or download the plugin's own log file, and every action first checks the
 * ManageSettings permission.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Xml;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models.Admin;
using Nop.Core.Caching;
using Nop.Services.Messages;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Controllers.Admin;

/// <summary>
/// Only admins reach this controller under the Admin area, and antiforgery tokens are validated on
/// unsafe requests such as the POST Configure; each action still checks ManageSettings itself.
/// </summary>
[AuthorizeAdmin]
[Area(AreaNames.Admin)]
[AutoValidateAntiforgeryToken]
public class CheckOrderStatusSettingsController : BasePluginController
{
    #region Fields

    private readonly ISettingService _settingService;
    private readonly ILocalizationService _localizationService;
    private readonly INotificationService _notificationService;
    private readonly IPermissionService _permissionService;
    private readonly IMessageTemplateService _messageTemplateService;

    private readonly IStoreContext _storeContext;
    private readonly IStaticCacheManager _cacheManager;
    /// <summary>
    /// Created with new in the constructor rather than injected, so each controller instance has
    /// its own; it supplies IsExpired, IsRegisted and StoreUrl, and RefreshRegisterAsync is called
    /// on it after each save.
    /// </summary>
    private readonly TestDataPlugin _testData;
    /// <summary>
    /// Also built in the constructor; ClearLogFile and GetLogFile use it to empty or read the log
    /// file.
    /// </summary>
    private readonly ZENDATRALogger _zendatraLogger;

    #endregion

    #region Ctor

    public CheckOrderStatusSettingsController(ISettingService settingService,
        ILocalizationService localizationService,
        INotificationService notificationService,
        IPermissionService permissionService,
        IMessageTemplateService messageTemplateService,
        IStoreContext storeContext, IStaticCacheManager cacheManager)
    {
            _settingService = settingService;
            _localizationService = localizationService;
            _notificationService = notificationService;
            _permissionService = permissionService;
            _messageTemplateService = messageTemplateService;

            _storeContext = storeContext;
            _cacheManager = cacheManager;
            _testData = new TestDataPlugin();
            _zendatraLogger =new ZENDATRALogger(false);
        }

    #endregion

        #region Utilities

    /// <summary>
    /// Thin wrapper that passes the encode flag through unchanged; every caller in this controller
    /// uses the default true.
    /// </summary>
    private void ErrorNotification(string message, bool encode = true)
    {
        _notificationService.ErrorNotification(message, encode);
    }

    private void SuccessNotification(string message, bool encode = true)
    {
        _notificationService.SuccessNotification(message, encode);
    }

    /// <summary>
    /// Builds the path by plain concatenation, e.g.
    /// "Areas/Admin/Models/ConfigurePluginSettingsModel" becomes PluginLog.Folder followed by that
    /// name and ".cshtml"; no separator is inserted, so any separator has to come from the folder
    /// value.
    /// </summary>
    private string GetViewPath(string viewName)
    {
        return PluginLog.Folder + viewName + ".cshtml";
    }

    private async Task<IList<string>> ReadLogFileAsync()
    {
        var list = new List<string>();
        // The path is mapped through the file provider, and the file is then read as XML even
        // though its name ends in .txt.
        var path = EngineContext.Current.Resolve<INopFileProvider>().MapPath(PluginLog.Folder + @"\NopLog.txt");

        try
        {
            // DTDs are skipped, and with a null resolver no external entities or schemas are
            // fetched while reading.
            using var reader = new XmlTextReader(path);
            reader.DtdProcessing = DtdProcessing.Ignore;
            reader.XmlResolver = null;
            // Collects the value of every text node in document order, while start and end tags
            // add nothing, e.g. <zones><z>A</z><z>B</z></zones> yields ["A", "B"].
            while (reader.Read()) // Ridiamo le informazioni dal file di log
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Text:
                        list.Add(reader.Value);
                        break;
                    case XmlNodeType.Element:
                        break;
                    case XmlNodeType.EndElement:
                        break;
                }
            }

        }

        catch (Exception e)
        {
            // Any open or parse failure is logged, and the values read before it are still
            // returned, so a missing or malformed file gives an empty or partial list rather than
            // an error page.
            var logger = EngineContext.Current.Resolve<Nop.Services.Logging.ILogger>();
            if (logger != null) await logger.ErrorAsync(e.Message, e);
        }

        return list;
    }

    /// <summary>
    /// Raises at most one error notification: an expired license takes precedence, and the
    /// not-registered message is shown only when the license is not expired.
    /// </summary>
    private async Task LicenseNotificationAsync()
    {
        if (_testData.IsExpired)  // Licenza scaduta
        {
            var txtContactUs = await _localizationService.GetResourceAsync("MelveVo.Plugin.Misc.CheckOrderStatus.Info.ExpiredLicense");
            ErrorNotification(txtContactUs);
        }
        else  // Licenza NON registrata
        {
            if (!_testData.IsRegisted)
            {
                var txtLicense = await _localizationService.GetResourceAsync("MelveVo.Plugin.Misc.CheckOrderStatus.Info.MissingLicense");
                ErrorNotification(txtLicense);
            }
        }
    }

    #endregion

    #region Methods

    [HttpPost]
    public async Task<IActionResult> Configure(ConfigureModel model)
    {
        // Checked before validation or any settings access, so an unauthorised user gets the
        // access denied view and nothing is saved.
        if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
            return AccessDeniedView();

        // Invalid input is not saved; the page is rebuilt by the GET action from the stored
        // settings.
        if (!ModelState.IsValid)
            return await Configure();

        var activeStoreScopeConfiguration = await _storeContext.GetActiveStoreScopeConfigurationAsync();
        // The posted model is mapped onto this loaded instance rather than onto a new one.
        var checkOrderStatusSettings = await _settingService.LoadSettingAsync<CheckOrderStatusSettings>(activeStoreScopeConfiguration);

        //save settings
        checkOrderStatusSettings = model.ToSettings(checkOrderStatusSettings);

        // A null or empty serial is stored as "", anything else is trimmed, e.g. "  AB12 " becomes
        // "AB12".
        checkOrderStatusSettings.SerialNumber = string.IsNullOrEmpty(model.SerialNumber) ? "" : model.SerialNumber.Trim();

        var widgetZones = ""; //widgetZones
        if (model.CheckedWidgetZones != null)
        {
            widgetZones = string.Join(", ", model.CheckedWidgetZones);
        }

        // Every selected zone ends up followed by ", ", e.g. ["a", "b"] becomes "a, b, ", while no
        // selection stays "".
        checkOrderStatusSettings.WidgetZones = widgetZones + (!string.IsNullOrWhiteSpace(widgetZones) ? ", " : ""); //Ci mettiamo la virgola finale


        // Store id 0 saves these two values for all stores whatever scope is chosen; clearCache is
        // false on every save here so the cache is cleared once by ClearCacheAsync below.
        await _settingService.SaveSettingAsync(checkOrderStatusSettings, x => x.showDebugInfo, 0, false);
        await _settingService.SaveSettingAsync(checkOrderStatusSettings, x => x.SerialNumber, 0, false);

        //Sovrascritte x Store

        await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.Enabled, model.Enabled_OverrideForStore, activeStoreScopeConfiguration, false);
        // Each of these saves the value for the active scope when its override box is ticked, or
        // when the scope is 0, and otherwise removes the store-specific value so the store falls
        // back to the shared one.
        await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.IncludeInTopMenu, model.IncludeInTopMenu_OverrideForStore, activeStoreScopeConfiguration, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.IncludeInFooterColumn1, model.IncludeInFooterColumn1_OverrideForStore, activeStoreScopeConfiguration, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.IncludeInFooterColumn2, model.IncludeInFooterColumn2_OverrideForStore, activeStoreScopeConfiguration, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.IncludeInFooterColumn3, model.IncludeInFooterColumn3_OverrideForStore, activeStoreScopeConfiguration, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.ShowCaptcha, model.ShowCaptcha_OverrideForStore, activeStoreScopeConfiguration, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.SimpleModeForRegisteredCustomers, model.SimpleModeForRegisteredCustomers_OverrideForStore, activeStoreScopeConfiguration, false);
        // The widget zones value is paired with the CheckedWidgetZones_OverrideForStore flag, the
        // same pairing GET Configure uses when it fills that flag.
        await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.WidgetZones, model.CheckedWidgetZones_OverrideForStore, activeStoreScopeConfiguration, false);


        //On save clear cache
        await _settingService.ClearCacheAsync();

        //Clear static cache
        await _cacheManager.RemoveByPrefixAsync(PluginLog.Folder);

        //Ricontrolliamo la licenza
        await _testData.RefreshRegisterAsync();

        //Aggiorniamo il messaggio
        var txtSavedSucessfully = await _localizationService.GetResourceAsync("MelveVo.Plugin.Misc.CheckOrderStatus.Info.Saved");

        // The page is then rendered by GET Configure, so it shows freshly loaded settings and a
        // license notice based on the refresh just done.
        SuccessNotification(txtSavedSucessfully);

        return await Configure();
    }

    public async Task<IActionResult> Configure()
    {
        if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
            return AccessDeniedView();

        // Runs on every page load, before the settings are read.
        await InstallLocaleResources.UpdateAsync(); //Aggiorniamo le risorse

        var activeStoreScopeConfiguration = await _storeContext.GetActiveStoreScopeConfigurationAsync();
        var checkOrderStatusSettings = await _settingService.LoadSettingAsync<CheckOrderStatusSettings>(activeStoreScopeConfiguration);

        //prepare model

        var model = checkOrderStatusSettings.ToSettingsModel<ConfigureModel>();
        model.ActiveStoreScopeConfiguration = activeStoreScopeConfiguration;
        model.IsRegisted = _testData.IsRegisted;
        model.StoreUrl = _testData.StoreUrl;

        // Scope 0 means all stores, so override flags are looked up only for a specific store and
        // otherwise keep their default values.
        if( activeStoreScopeConfiguration > 0)
        {
            model.Enabled_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.Enabled, activeStoreScopeConfiguration);
            model.IncludeInTopMenu_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.IncludeInTopMenu, activeStoreScopeConfiguration);
            model.IncludeInFooterColumn1_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.IncludeInFooterColumn1, activeStoreScopeConfiguration);
            model.IncludeInFooterColumn2_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.IncludeInFooterColumn2, activeStoreScopeConfiguration);
            model.IncludeInFooterColumn3_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.IncludeInFooterColumn3, activeStoreScopeConfiguration);
            model.CheckedWidgetZones_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.WidgetZones, activeStoreScopeConfiguration);
            model.ShowCaptcha_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.ShowCaptcha, activeStoreScopeConfiguration);
            model.SimpleModeForRegisteredCustomers_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.SimpleModeForRegisteredCustomers, activeStoreScopeConfiguration);
        }

        //Widgetzones
        foreach (var widgetZones in await ReadLogFileAsync())
            model.AvailableWidgetZones.Add(widgetZones);

        // Recuperiamo il template per la mail
        var messageTemplates = await _messageTemplateService.GetMessageTemplatesByNameAsync("AssicuratiOrderPlaced.StoreOwnerNotification", 0);
        // Only the first matching template is used; when none exists, MessageTemplateId keeps its
        // default.
        var messageTemplate = messageTemplates.FirstOrDefault();
        if (messageTemplate != null)
        {
            model.MessageTemplateId = messageTemplate.Id;
        }

        // Called after the model is built so its notifications accompany this view.
        await LicenseNotificationAsync();

        return View(GetViewPath(@"Areas/Admin/Models/ConfigurePluginSettingsModel"), model);
    }

    public async Task<IActionResult> ClearLogFile()
    {
        if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
            return AccessDeniedView();

        // Afterwards the request is redirected to GET Configure in the Admin area, which rebuilds
        // the page.
        _zendatraLogger.ClearLogFile();

        return RedirectToAction("Configure", "CheckOrderStatusSettings", new {area = "Admin"});
    }

    public async Task<IActionResult> GetLogFile()
    {
        if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
            return AccessDeniedView();

        var result = await _zendatraLogger.ReadAllBytesAsync();
        // A null byte array falls through to the redirect instead of sending a file; otherwise the
        // download is named after the log file with its folder stripped.
        if (result != null)
        {
            return File(result, "text/xml", Path.GetFileName(_zendatraLogger.GetLogFilePath()));
        }

        return RedirectToAction("Configure", "CheckOrderStatusSettings", new { area = "Admin" });
    }

    #endregion
}
