/*
 * Backs the plugin's admin configuration page. The GET Configure action loads the settings for the
 * active store scope and builds a model from several sources: licence data from _serviceApiClient,
 * per-store override flags, menu item ids, widget zones read from an XML file, and the message
 * template id. It then turns client errors and any licence message into notifications. The POST
 * Configure action writes the settings, clears the setting caches and creates or deletes menu
 * items to match the checkboxes. It then calls RefreshRegisterAsync and re-renders by calling GET
 * Configure. The log and trial actions each redirect back to Configure, and debug logging depends
 * on showDebugInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models.Admin;
using MelveVo.Plugin.Misc.CheckOrderStatus.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Menus;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc.Filters;
using System.Xml;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Controllers.Admin
{
    /// <summary>
    /// Validates the antiforgery token on unsafe HTTP methods, such as the POST Configure action.
    /// </summary>
    [AutoValidateAntiforgeryToken]
    public class CheckOrderStatusSettingsController : BaseAdminController
    {
        #region Fields
        private readonly ISettingService _settingService;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IMenuService _menuService;
        private readonly ILocalizationService _localizationService;
        private readonly INotificationService _notificationService;
        private readonly IMessageTemplateService _messageTemplateService;
        private readonly IStoreContext _storeContext;
        private readonly INopFileProvider _fileProvider;
        private readonly TestDataPlugin _serviceApiClient;
        private readonly ZENDATRALogger _logger; 
        /// <summary>
        /// Copied once from the injected settings in the constructor, so a showDebugInfo value
        /// saved by the POST action does not affect logging for the rest of that request, including
        /// the Configure() call that renders its response.
        /// </summary>
        private bool _debug;
        #endregion Fields

        #region Ctor
        public CheckOrderStatusSettingsController(
            ISettingService settingService,
            IStaticCacheManager staticCacheManager,
            IMenuService menuService,
            ILocalizationService localizationService,
            INotificationService notificationService,
            IMessageTemplateService messageTemplateService,
            IStoreContext storeContext,
            INopFileProvider fileProvider,
            CheckOrderStatusSettings checkOrderStatusSettings,
            TestDataPlugin vsn,
            ZENDATRALogger zendatraLogger)
        {
            _settingService = settingService;
            _staticCacheManager = staticCacheManager;
            _menuService = menuService;
            _localizationService = localizationService;
            _notificationService = notificationService;
            _messageTemplateService = messageTemplateService;
            _storeContext = storeContext;
            _fileProvider = fileProvider;
            _serviceApiClient = vsn;
            _debug = checkOrderStatusSettings.showDebugInfo;
            _logger = zendatraLogger;
        }
        #endregion Ctor

        #region Utilities
        /// <summary>
        /// Does nothing unless debug info was enabled when the controller was built, so client
        /// debug output is only written to the log file on demand.
        /// </summary>
        private async Task LogAsync(string message)
        {
            if (!_debug)
                return;
            await _logger.LogMessageAsync(message);
        }
        /// <summary>
        /// A null argument becomes true, so by default the error is kept for the next request and
        /// still shows after a RedirectToAction.
        /// </summary>
        private void ErrorNotification(string message, bool? persistForTheNextRequest = null)
        {
            _notificationService.ErrorNotification(message, persistForTheNextRequest: persistForTheNextRequest ?? true);
        }
        /// <summary>
        /// Same default as ErrorNotification: null means the message persists, which lets
        /// ExtendTrial's success message survive its redirect.
        /// </summary>
        private void SuccessNotification(string message, bool? persistForTheNextRequest = null)
        {
            _notificationService.SuccessNotification(message, persistForTheNextRequest: persistForTheNextRequest ?? true);
        }
        private string GetView(string name)
        {
            // Builds the view path by plain concatenation, e.g. name "Configure" gives
            // PluginLog.ThemePath followed by "Configure.cshtml", so ThemePath must end with a
            // separator.
            return $"{PluginLog.ThemePath}{name}.cshtml";
        }
        /// <summary>
        /// Returns the text content of every text node in widgets.xml, whatever element it sits in.
        /// The result is a flat list of zone names shown as checkboxes on the page.
        /// </summary>
        private async Task<IList<string>> GetWidgetZonesAsync()
        {
            var result = new List<string>();

            var fileName = _fileProvider.MapPath(PluginDefaults.PluginPath + "widgets.xml");
            try
            {
                using (var reader = new XmlTextReader(fileName))
                {
                    // With no resolver, external entities and DTD references in the file are not
                    // fetched.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            // Whitespace between elements comes back as Whitespace node types, not
                            // Text, so indentation in the file does not add empty zones.
                            case XmlNodeType.Text:
                                result.Add(reader.Value);
                                break;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Errors are only logged, and zones read before the failure stay in the result. A
                // missing or malformed file therefore leaves the list empty or partial rather than
                // failing the page.
                var logger = EngineContext.Current.Resolve<ILogger>();
                if (logger != null)
                    await logger.ErrorAsync(error.Message, error);
            }

            return result;
        }
        #endregion Utilities

        #region Methods

        #region Configure
        [CheckPermission(StandardPermission.Configuration.MANAGE_SETTINGS)]
        public async Task<IActionResult> Configure()
        {
            // Runs on every page load, before settings are read.
            await InstallLocaleResources.UpdateAsync();

            //load settings for a chosen store scope
            var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
            // A scope of 0 loads the shared values for all stores; a positive id loads that
            // store's values, falling back to shared ones.
            var checkOrderStatusSettings = await _settingService.LoadSettingAsync<CheckOrderStatusSettings>(storeScope);
            var model = checkOrderStatusSettings.ToSettingsModel<ConfigureModel>();
            model.ActiveStoreScopeConfiguration = storeScope;

            model.LicenseStatus = await _serviceApiClient.GetLicenseStatusAsync();
            model.StoreUrl = await _serviceApiClient.GetStoreUrlAsync();
            model.TrialPeriodEnd = _serviceApiClient.GetTrialPeriodEnd();

            // Override flags only mean something for a specific store, so with scope 0 they keep
            // their model defaults.
            if (storeScope > 0)
            {
                model.Enabled_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.Enabled, storeScope);
                model.CheckedWidgetZones_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.WidgetZones, storeScope);
                model.ShowCaptcha_OverrideForStore = await _settingService.SettingExistsAsync(checkOrderStatusSettings, x => x.ShowCaptcha, storeScope);
            }

            // Each menu id stays 0 when no item exists, and the Include flags below rely on that.
            var topMenuItem = await _menuService.GetTopMenuItemAsync(storeScope);
            if (topMenuItem != null)
                model.TopMenuItemId = topMenuItem.Id;

            var footerColumn1MenuItem = await _menuService.GetFooterMenuItemAsync(storeScope, 1);
            if (footerColumn1MenuItem != null)
                model.FooterColumn1MenuItemId = footerColumn1MenuItem.Id;

            var footerColumn2MenuItem = await _menuService.GetFooterMenuItemAsync(storeScope, 2);
            if (footerColumn2MenuItem != null)
                model.FooterColumn2MenuItemId = footerColumn2MenuItem.Id;

            var footerColumn3MenuItem = await _menuService.GetFooterMenuItemAsync(storeScope, 3);
            if (footerColumn3MenuItem != null)
                model.FooterColumn3MenuItemId = footerColumn3MenuItem.Id;

            // A checkbox is shown ticked exactly when a matching menu item was found, e.g. no
            // footer column 2 item gives FooterColumn2MenuItemId 0 and IncludeInFooterColumn2
            // false.
            model.IncludeInTopMenu = model.TopMenuItemId != 0;
            model.IncludeInFooterColumn1 = model.FooterColumn1MenuItemId != 0;
            model.IncludeInFooterColumn2 = model.FooterColumn2MenuItemId != 0;
            model.IncludeInFooterColumn3 = model.FooterColumn3MenuItemId != 0;

            //prepare available widget zones
            foreach (var widgetZone in (await GetWidgetZonesAsync()))
                model.AvailableWidgetZones.Add(widgetZone);

            // Looks the template up by name with store id 0 and takes the first match; with none
            // found MessageTemplateId keeps its default.
            var emailTemplate = (await _messageTemplateService.GetMessageTemplatesByNameAsync(PluginDefaults.MessageTemplateName, 0))?.FirstOrDefault();
            if (emailTemplate != null)
                model.MessageTemplateId = emailTemplate.Id;

            // Client debug text is logged first, then each client error becomes its own error
            // notification before the licence message is added.
            await LogAsync(_serviceApiClient.GetDebug());
            if (_serviceApiClient.HasErrors())
            {
                foreach (var error in _serviceApiClient.GetErrors())
                    ErrorNotification(error);
            }
            await ShowMessageAboutLicenceAsync();

            return View(GetView(PluginDefaults.ConfigurationViewName), model);
        }

        [HttpPost]
        [CheckPermission(StandardPermission.Configuration.MANAGE_SETTINGS)]
        public async Task<IActionResult> Configure(ConfigureModel model)
        {
            // On validation failure nothing is saved, and the page is rebuilt through the GET
            // action.
            if (!ModelState.IsValid)
                return await Configure();

            //load settings for a chosen store scope
            var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
            var checkOrderStatusSettings = await _settingService.LoadSettingAsync<CheckOrderStatusSettings>(storeScope);
            checkOrderStatusSettings = model.ToSettings(checkOrderStatusSettings);
            // Null or empty becomes an empty string; otherwise surrounding whitespace is removed,
            // e.g. " AB12 " is stored as "AB12".
            checkOrderStatusSettings.SerialNumber = string.IsNullOrEmpty(model.SerialNumber) ? string.Empty : model.SerialNumber.Trim();

            var widgetZones = "";
            if (model.CheckedWidgetZones != null)
                widgetZones = string.Join(",", model.CheckedWidgetZones);

            // A trailing comma is appended when any zone is selected, e.g. ["a","b"] becomes
            // "a,b," and no selection stays "".
            checkOrderStatusSettings.WidgetZones = string.Concat(widgetZones, !string.IsNullOrWhiteSpace(widgetZones) ? "," : "");

            /* We do not clear cache after each setting update.
             * This behavior can increase performance because cached settings will not be cleared 
             * and loaded from database after each update */
            await _settingService.SaveSettingAsync(checkOrderStatusSettings, x => x.showDebugInfo, clearCache: false);
            // These two are saved without a store id or override flag, unlike the three per-store
            // saves below which follow the model's override checkboxes.
            await _settingService.SaveSettingAsync(checkOrderStatusSettings, x => x.SerialNumber, clearCache: false);

            // Each call receives the store scope and its override flag, so a store-level value is
            // written or dropped depending on the checkbox. clearCache is false because the cache
            // is cleared once afterwards.
            await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.Enabled, model.Enabled_OverrideForStore, storeScope, false);
            await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.ShowCaptcha, model.ShowCaptcha_OverrideForStore, storeScope, false);
            await _settingService.SaveSettingOverridablePerStoreAsync(checkOrderStatusSettings, x => x.WidgetZones, model.CheckedWidgetZones_OverrideForStore, storeScope, false);

            // Required because every save above skipped clearing; without it later reads could
            // return the old cached settings.
            await _settingService.ClearCacheAsync();

            // Also removes the dictionary of all settings held in the static cache, which the
            // settings service clear above does not name.
            await _staticCacheManager.RemoveAsync(NopSettingsDefaults.SettingsAllAsDictionaryCacheKey);

            // Brings the top menu item in line with the checkbox: unchecked deletes an existing
            // item, checked creates one only if missing, so repeated saves never add duplicates.
            var topMenuItem = await _menuService.GetTopMenuItemAsync(storeScope);
            if (!model.IncludeInTopMenu)
            {
                if (topMenuItem != null)
                {
                    await _menuService.DeleteMenuItemAsync(topMenuItem);
                }
            }
            else
            {
                if (topMenuItem == null)
                {
                    await _menuService.CreateTopMenuItemAsync(storeScope);
                }
            }

            // Columns are numbered 1 to 3 for the menu service while the array is zero-based,
            // hence index i - 1.
            var footerColumnsInclude = new[] { model.IncludeInFooterColumn1, model.IncludeInFooterColumn2, model.IncludeInFooterColumn3 };
            for (var i = 1; i <= footerColumnsInclude.Length; i++)
            {
                // Same delete-or-create rule as the top menu, applied to each footer column in
                // turn.
                var footerMenuItem = await _menuService.GetFooterMenuItemAsync(storeScope, i);
                if (!footerColumnsInclude[i - 1])
                {
                    if (footerMenuItem != null)
                    {
                        await _menuService.DeleteMenuItemAsync(footerMenuItem);
                    }
                }
                else
                {
                    if (footerMenuItem == null)
                    {
                        await _menuService.CreateFooterMenuItemAsync(storeScope, i);
                    }
                }
            }

            // Called only after settings and menus are stored.
            await _serviceApiClient.RefreshRegisterAsync();

            var updated = await _localizationService.GetResourceAsync("Admin.Plugins.Saved");
            SuccessNotification(updated);

            // Renders the page directly instead of redirecting, so the response shows freshly
            // loaded settings together with the success notification.
            return await Configure();
        }

        [CheckPermission(StandardPermission.Configuration.MANAGE_SETTINGS)]
        public IActionResult ClearLogFile()
        {
            // The log is cleared, then the admin is sent back to the configuration page.
            _logger.ClearLogFile();
            return RedirectToAction("Configure", PluginDefaults.ConfigurationControllerName, new { area = AreaNames.ADMIN });
        }

        [CheckPermission(StandardPermission.Configuration.MANAGE_SETTINGS)]
        public async Task<IActionResult> GetLogFile()
        {
            var fileBytes = await _logger.ReadAllBytesAsync();
            // When ReadAllBytesAsync returns bytes, they are sent as plain text named after the
            // log file's path; null falls through to the redirect.
            if (fileBytes is not null)
                return File(fileBytes, MimeTypes.TextPlain, _fileProvider.GetFileName(_logger.GetLogFilePath()));

            return RedirectToAction("Configure", PluginDefaults.ConfigurationControllerName, new { area = AreaNames.ADMIN });
        }

        [CheckPermission(StandardPermission.Configuration.MANAGE_SETTINGS)]
        public async Task<IActionResult> ExtendTrial()
        {
            // On failure the debug text is logged and each client error is queued. The
            // notifications persist, so they appear after the redirect to Configure.
            var isSuccess = await _serviceApiClient.RenewTrialPeriodAsync();
            if (!isSuccess)
            {
                await LogAsync(_serviceApiClient.GetDebug());
                if (_serviceApiClient.HasErrors())
                {
                    foreach(var error in _serviceApiClient.GetErrors())
                        ErrorNotification(error);
                }
            }
            else
            {
                SuccessNotification("Successful!");
            }

            return RedirectToAction("Configure", PluginDefaults.ConfigurationControllerName, new { area = AreaNames.ADMIN });
        }

        /// <summary>
        /// Any non-empty message from the client is shown as an error notification; null or empty
        /// adds nothing.
        /// </summary>
        private async Task ShowMessageAboutLicenceAsync()
        {
            var message = await _serviceApiClient.GetMessageAboutLicenceAsync();
            if (!string.IsNullOrEmpty(message))
                ErrorNotification(message);
        }
        #endregion Configure

        #endregion Methods
    }
}
