using MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure.Cache;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Web.Framework.Infrastructure;
using Nop.Web.Framework.Menu;


namespace MelveVo.Plugin.Misc.CheckOrderStatus
{
    /// <summary>
    /// CheckOrderStatusPlugin
    /// </summary>
    public class CheckOrderStatusPlugin : BasePlugin, IMiscPlugin, IWidgetPlugin, IAdminMenuPlugin
    {
        #region Fields
        private readonly IStoreContext _storeContext;
        private readonly IStaticCacheManager _cacheManager;
        private readonly IWebHelper _webHelper;
        #endregion

        #region Ctor
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="storeContext"></param>
        /// <param name="cacheManager"></param>
        /// <param name="webHelper"></param>
        public CheckOrderStatusPlugin(IStoreContext storeContext, IStaticCacheManager cacheManager, IWebHelper webHelper)
        {
            _storeContext = storeContext;
            _cacheManager = cacheManager;
            _webHelper = webHelper;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets a configuration page URL
        /// </summary>
        public override string GetConfigurationPageUrl()
        {
            return _webHelper.GetStoreLocation() + CheckOrderStatusDefaults.ConfigurationRouteName;
        }
        /// <summary>
        /// Gets widget zones where this widget should be rendered
        /// </summary>
        /// <returns>Widget zones</returns>
        public async Task<IList<string>> GetWidgetZonesAsync()
        {
            var widgetZones = new List<string>();

            var cacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();
            var store = await _storeContext.GetCurrentStoreAsync();
            var cacheKey = _cacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.CHECKORDERSTATUS_WIDGET_PATTERN_KEY_CacheKey, store.Id);
            widgetZones.AddRange( await _cacheManager.GetAsync(cacheKey, async () =>
            {
                var widgetZones = new List<string>();
                var settingService = EngineContext.Current.Resolve<ISettingService>();
                var settings = await settingService.LoadSettingAsync<CheckOrderStatusSettings>(store.Id);

                if (!settings.Enabled)
                {
                    return widgetZones;
                }

                if (settings.IncludeInTopMenu || settings.IncludeInFooterColumn1 ||
                    settings.IncludeInFooterColumn2 || settings.IncludeInFooterColumn3)
                {
                    widgetZones.Add(PublicWidgetZones.ContentAfter);
                }

                if (!string.IsNullOrWhiteSpace(settings.WidgetZones))
                {
                    foreach (var widgetZone in settings.WidgetZones.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        widgetZones.Add(widgetZone);
                    }
                }
                return widgetZones;
            }));

            return widgetZones;
        }

        /// <summary>
        /// Gets a type of a view component for displaying widget
        /// </summary>
        /// <param name="widgetZone">Name of the widget zone</param>
        /// <returns>View component type</returns>
        public Type GetWidgetViewComponent(string widgetZone)
        {
            return typeof(Components.CheckOrderStatusViewComponent);
        }

        /// <summary>
        /// Gets a value indicating whether to hide this plugin on the widget list page in the admin area
        /// </summary>
        public bool HideInWidgetList => false;

        /// <summary>
        /// Manage site map
        /// </summary>
        /// <param name="rootNode">Root node of the site map</param>
        public async Task ManageSiteMapAsync(SiteMapNode rootNode)
        {
            var permissionService = EngineContext.Current.Resolve<IPermissionService>();
            if (!await permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return;

            var ls = EngineContext.Current.Resolve<ILocalizationService>();

            var companyNode = rootNode.ChildNodes.FirstOrDefault(x => x.SystemName == CheckOrderStatusDefaults.MenuName);
            if (companyNode == null)
            {
                companyNode = new SiteMapNode
                {
                    Title = CheckOrderStatusDefaults.MenuName,
                    ControllerName = "",
                    ActionName = "",
                    Visible = true,
                    RouteValues = new RouteValueDictionary { { "area", null } },
                    SystemName = CheckOrderStatusDefaults.MenuName,
                    IconClass = CheckOrderStatusDefaults.MenuIcon
                };
                rootNode.ChildNodes.Add(companyNode);
            }

            var cpNode = new SiteMapNode()
            {
                Title = await ls.GetResourceAsync(CheckOrderStatusDefaults.LocalesMenuTitle),
                ControllerName = "",
                ActionName = "",
                Url = CheckOrderStatusDefaults.ConfigurationRouteName,
                Visible = true,
                RouteValues = new RouteValueDictionary { { "area", null } },
                SystemName = CheckOrderStatusDefaults.MenuName + ".Configure",
                IconClass = CheckOrderStatusDefaults.ConfigurationMenuIcon
            };
            companyNode.ChildNodes.Add(cpNode);

            companyNode.ChildNodes = companyNode.ChildNodes.OrderBy(p => p.Title).ToList();
        }

        /// <summary>
        /// Install plugin
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public async override Task InstallAsync()
        {
            await Logger.InstallLocaleResources.InstallAsync();
            var settingService = EngineContext.Current.Resolve<ISettingService>();

            await settingService.SaveSettingAsync(new CheckOrderStatusSettings
            {
                Enabled = true,
                SerialNumber = "",
                showDebugInfo = false,
                Version = 100,
                WidgetZones = PublicWidgetZones.TopMenuAfter,
                SimpleModeForRegisteredCustomers =true,
            });

            var widgetSettings = EngineContext.Current.Resolve<Nop.Core.Domain.Cms.WidgetSettings>();
            if (!widgetSettings.ActiveWidgetSystemNames.Contains(PluginDescriptor.SystemName))
            {
                widgetSettings.ActiveWidgetSystemNames.Add(PluginDescriptor.SystemName);
                await settingService.SaveSettingAsync(widgetSettings);
            }

            await base.InstallAsync();
        }

        /// <summary>
        /// Uninstall plugin
        /// </summary>
        public async override Task UninstallAsync()
        {
            await Logger.InstallLocaleResources.UnInstallAsync(CheckOrderStatusDefaults.LocalesPrefix);


            var settingService = EngineContext.Current.Resolve<ISettingService>();
            await settingService.DeleteSettingAsync<CheckOrderStatusSettings>();

            //remove widget from the list of active widgets
            var widgetSettings = EngineContext.Current.Resolve<Nop.Core.Domain.Cms.WidgetSettings>();
            if (widgetSettings.ActiveWidgetSystemNames.Contains(PluginDescriptor.SystemName))
            {
                widgetSettings.ActiveWidgetSystemNames.Remove(PluginDescriptor.SystemName);
                await settingService.SaveSettingAsync(widgetSettings);
            }

            await base.UninstallAsync();
        }
        #endregion
    }
}
