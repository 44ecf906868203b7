/*
 * Runs the admin pages for the order status plugin's settings: it shows and saves the settings for
 * the active store scope, and it lets an admin download or clear the plugin's debug log. The GET
 * Configure action loads the settings and maps them to a model. When a single store is chosen, it
 * also fills the per-store override flags. It then adds the widget zone names read from an XML
 * file and the message template id, and it warns about trial or registration state. The POST
 * action writes the values back, clears the caches once at the end, refreshes registration and
 * re-renders through the GET action. The debug flag is read once in the constructor and passed to
 * the logger.
 */
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Messages;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Controllers
{
    /// <summary>
    /// Each action still checks the ManageSettings permission itself, so admin-area access alone is
    /// not enough to view or change these settings.
    /// </summary>
    [AuthorizeAdmin]
    [Area(AreaNames.Admin)]
    public class CheckOrderStatusSettingsController : BasePluginController
    {
        #region Fields

        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly ISettingService _settingService;
        private readonly IStoreService _storeService;        
        private readonly ILocalizationService _localizationService;
        private readonly INotificationService _notificationService;        
        private readonly IStaticCacheManager _cacheManager;
        private readonly IPermissionService _permissionService;
        private readonly IMessageTemplateService _messageTemplateService;

        /// <summary>
        /// Supplies the registration and trial state shown on the page, and is refreshed after each
        /// save.
        /// </summary>
        private readonly TestDataPlugin _testDataPlugin;

        /// <summary>
        /// Fixed for the lifetime of this controller instance, so a debug flag saved by the POST
        /// action only takes effect in a controller built later.
        /// </summary>
        private bool _showDebugInfo;

        private readonly ZENDATRALogger _zendatraLogger;
        #endregion Fields

        #region Ctor

        public CheckOrderStatusSettingsController(ISettingService settingService,
            IStoreService storeService, 
            ILocalizationService localizationService,
            INotificationService notificationService,
            IPermissionService permissionService,
            IMessageTemplateService messageTemplateService,
            IWorkContext workContext, 
            IStoreContext storeContext, 
            IStaticCacheManager cacheManager,
            TestDataPlugin testDataPlugin)
        {
            _settingService = settingService;
            _storeService = storeService;
            _localizationService = localizationService;
            _notificationService = notificationService;            
            _permissionService = permissionService;
            _messageTemplateService = messageTemplateService;

            _workContext = workContext;
            _storeContext = storeContext;
            _cacheManager = cacheManager;
            _testDataPlugin = testDataPlugin;

            // Loaded without a store id, so the debug flag matches the scope-0 value that the POST
            // action writes.
            var generalSettings = _settingService.LoadSetting<CheckOrderStatusSettings>();
            _showDebugInfo = generalSettings.showDebugInfo;

            _zendatraLogger = new ZENDATRALogger(_showDebugInfo);
        }
        /// <summary>
        /// Writes nothing unless the debug flag was set when the controller was built.
        /// </summary>
        private void LogMessage(string text)
        {
            if (_showDebugInfo)
                _zendatraLogger.LogMessage(text);
        }
        /// <summary>
        /// Persisting by default keeps the message for the next request, so it still shows after a
        /// redirect or re-render.
        /// </summary>
        private void ErrorNotification(string message, bool persistForTheNextRequest = true)
        {
            _notificationService.ErrorNotification(message, persistForTheNextRequest);
        }
        private void SuccessNotification(string message, bool persistForTheNextRequest = true)
        {
            _notificationService.SuccessNotification(message, persistForTheNextRequest);
        }

        private string GetName(string input)
        {
            return "Plugins." + input + ".";
        }

        /// <summary>
        /// Collects the value of every text node in widgets.xml, in document order and whatever
        /// element holds it. Element and end-element nodes add nothing. If reading fails part way,
        /// the error is logged and the entries gathered so far are returned, possibly none.
        /// </summary>
        private IList<string> AvailableWidgetZones()
        {
            IList<string> result = new List<string>();

            var file = EngineContext.Current.Resolve<INopFileProvider>().MapPath("~/Plugins/MelveVo.Misc.CheckOrderStatus/widgets.xml");
            try
            {
                using (XmlTextReader reader = new XmlTextReader(file))
                {
                    // With no resolver, no external resources referenced by the XML are fetched
                    // while reading.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                break;
                            case XmlNodeType.Text:
                                result.Add(reader.Value);
                                break;
                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The logger is resolved only when an error occurs, and the null check keeps the
                // catch block itself from throwing.
                var logger = EngineContext.Current.Resolve<Nop.Services.Logging.ILogger>();
                if (logger != null)
                    logger.Error(exc.Message, exc);
            }

            return result;
        }
        /// <summary>
        /// An expired trial takes precedence and shows only the expiry message. The trial-mode
        /// message appears only when the trial is not expired and the plugin is unregistered. A
        /// registered, unexpired plugin shows neither.
        /// </summary>
        private void CheckTestData()
        {
            if (_testDataPlugin.IsExpired)
            {
                ErrorNotification(_localizationService.GetResource("Plugins.Misc.MelveVo.CheckOrderStatus.Params.TrialExpired"));
            }
            else if (!_testDataPlugin.IsRegisted)
            {
                ErrorNotification(_localizationService.GetResource("Plugins.Misc.MelveVo.CheckOrderStatus.Params.TrialModeInfo"));
            }
        }
        #endregion Ctor

        #region Methods

        public IActionResult Configure()
        {
            if (!_permissionService.Authorize(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // Updates the Russian locale resources each time the page opens, before any
            // GetResource lookup in this request.
            new InstallLocaleResources("ru", false).Update();

            var storeScope = _storeContext.ActiveStoreScopeConfiguration;
            var checkOrderStatusSettings = _settingService.LoadSetting<CheckOrderStatusSettings>(storeScope);
            var model = checkOrderStatusSettings.ToSettingsModel<CheckOrderStatusSettingsModel>();
            
            model.ActiveStoreScopeConfiguration = storeScope;

            model.IsRegisted = _testDataPlugin.IsRegisted;
            model.StoreUrl = _testDataPlugin.StoreUrl;

            // A scope of 0 means all stores; override flags only matter when one specific store is
            // being edited, so they stay at their defaults otherwise.
            if (storeScope > 0)
            {
                model.Enabled_OverrideForStore = _settingService.SettingExists(checkOrderStatusSettings, x => x.Enabled, storeScope);
                model.IncludeInTopMenu_OverrideForStore = _settingService.SettingExists(checkOrderStatusSettings, x => x.IncludeInTopMenu, storeScope);
                model.IncludeInFooterColumn1_OverrideForStore = _settingService.SettingExists(checkOrderStatusSettings, x => x.IncludeInFooterColumn1, storeScope);
                model.IncludeInFooterColumn2_OverrideForStore = _settingService.SettingExists(checkOrderStatusSettings, x => x.IncludeInFooterColumn2, storeScope);
                model.IncludeInFooterColumn3_OverrideForStore = _settingService.SettingExists(checkOrderStatusSettings, x => x.IncludeInFooterColumn3, storeScope);
                // The stored property is WidgetZones, but its flag goes to the model's
                // CheckedWidgetZones override.
                model.CheckedWidgetZones_OverrideForStore = _settingService.SettingExists(checkOrderStatusSettings, x => x.WidgetZones, storeScope);
                model.ShowCaptcha_OverrideForStore = _settingService.SettingExists(checkOrderStatusSettings, x => x.ShowCaptcha, storeScope);
                model.SimpleModeForRegisteredCustomers_OverrideForStore = _settingService.SettingExists(checkOrderStatusSettings, x => x.SimpleModeForRegisteredCustomers, storeScope);
            }

            foreach (var item in AvailableWidgetZones())
            {
                model.AvailableWidgetZones.Add(item);
            }

            // Looks up the template by name for store 0 and takes the first match; when none
            // exists, MessageTemplateId keeps the model's default.
            var messageTemplate = _messageTemplateService.GetMessageTemplatesByName("zendatra.check-order-status.plugin.message", 0).FirstOrDefault();
            if (messageTemplate != null)
            {
                model.MessageTemplateId = messageTemplate.Id;
            }

            // Trial notices are raised after the model is built, so they appear both on a plain
            // visit and after a save.
            CheckTestData();

            return View(GetName("CheckOrderStatusSettings.cshtml"), model);
        }

        [HttpPost]
        public IActionResult Configure(CheckOrderStatusSettingsModel model)
        {
            if (!_permissionService.Authorize(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // An invalid post falls back to the GET action, which reloads stored values instead of
            // redisplaying what was posted.
            if (!ModelState.IsValid)
                return Configure();

            var storeScope = _storeContext.ActiveStoreScopeConfiguration;
            var checkOrderStatusSettings = _settingService.LoadSetting<CheckOrderStatusSettings>(storeScope);

            // The model is copied onto the settings just loaded for this scope, so properties the
            // model does not carry keep their stored values.
            checkOrderStatusSettings = model.ToSettings(checkOrderStatusSettings);

            // Null or empty becomes ""; otherwise the value is trimmed, so " AB12 " is stored as
            // "AB12".
            checkOrderStatusSettings.SerialNumber = string.IsNullOrEmpty(model.SerialNumber) ? "" : model.SerialNumber.Trim();

            string zones = "";
            if (model.CheckedWidgetZones != null)
            {
                zones = String.Join(",", model.CheckedWidgetZones);
            }

            // A non-blank list gets a trailing comma: ["home_page_top","footer"] becomes
            // "home_page_top,footer,". No selection stores "".
            checkOrderStatusSettings.WidgetZones = zones + (!string.IsNullOrWhiteSpace(zones) ? "," : "");
            
            // These two values are always stored with store id 0, whatever scope is active.
            _settingService.SaveSetting(checkOrderStatusSettings, x => x.showDebugInfo, 0, false);
            _settingService.SaveSetting(checkOrderStatusSettings, x => x.SerialNumber, 0, false);

            /* We do not clear cache after each setting update.
             * This behavior can increase performance because cached settings will not be cleared 
             * and loaded from database after each update */
            _settingService.SaveSettingOverridablePerStore(checkOrderStatusSettings, x => x.Enabled, model.Enabled_OverrideForStore, storeScope, false);
            // Each of these saves for the active scope when the scope is 0 or its override flag is
            // set; otherwise the store-specific value is deleted, and the store falls back to the
            // all-stores value.
            _settingService.SaveSettingOverridablePerStore(checkOrderStatusSettings, x => x.IncludeInTopMenu, model.IncludeInTopMenu_OverrideForStore, storeScope, false);
            _settingService.SaveSettingOverridablePerStore(checkOrderStatusSettings, x => x.IncludeInFooterColumn1, model.IncludeInFooterColumn1_OverrideForStore, storeScope, false);
            _settingService.SaveSettingOverridablePerStore(checkOrderStatusSettings, x => x.IncludeInFooterColumn2, model.IncludeInFooterColumn2_OverrideForStore, storeScope, false);
            _settingService.SaveSettingOverridablePerStore(checkOrderStatusSettings, x => x.IncludeInFooterColumn3, model.IncludeInFooterColumn3_OverrideForStore, storeScope, false);

            _settingService.SaveSettingOverridablePerStore(checkOrderStatusSettings, x => x.ShowCaptcha, model.ShowCaptcha_OverrideForStore, storeScope, false);
            _settingService.SaveSettingOverridablePerStore(checkOrderStatusSettings, x => x.SimpleModeForRegisteredCustomers, model.SimpleModeForRegisteredCustomers_OverrideForStore, storeScope, false);

            _settingService.SaveSettingOverridablePerStore(checkOrderStatusSettings, x => x.WidgetZones, model.CheckedWidgetZones_OverrideForStore, storeScope, false);

            //now clear settings cache
            _settingService.ClearCache();
            // Cached entries under this prefix are dropped so the next build of that model uses
            // the new settings.
            _cacheManager.RemoveByPrefix(CheckOrderStatusDefaults.Cache_CheckOrderStatus_PublicInfomodel);

            // TestData
            _testDataPlugin.RefreshRegister();

            // The GET logic runs directly rather than through a redirect, so the permission check,
            // locale update and trial notices run again in this request.
            SuccessNotification(_localizationService.GetResource("Admin.Plugins.Saved"));
            return Configure();
        }

        /// <summary>
        /// Clears the log file, then sends the admin back to the plugin's configuration route with
        /// this system name.
        /// </summary>
        public IActionResult ClearLogFile()
        {
            if (!_permissionService.Authorize(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            _zendatraLogger.ClearLogFile();

            return RedirectToAction("Configure", "Plugin", new { systemName = "CheckOrderStatusSettings" });
        }

        /// <summary>
        /// Reads the whole log file into memory and returns it as a plain-text download under its
        /// own file name. If the file does not exist, it redirects to the log list.
        /// </summary>
        public IActionResult GetLogFile()
        {
            if (!_permissionService.Authorize(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            var filePath = _zendatraLogger.GetLogFilePath();

            if (System.IO.File.Exists(filePath))
            {
                byte[] filebytes = System.IO.File.ReadAllBytes(filePath);
                return File(filebytes, MimeTypes.TextPlain, Path.GetFileName(filePath));
            }
            return RedirectToAction("List", "Log", new { systemName = "CheckOrderStatusSettings" });
        }

        #endregion Methods
    }
}
