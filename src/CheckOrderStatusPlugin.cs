using MelveVo.Plugin.Misc.CheckOrderStatus.Components;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Messages;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Events;
using Nop.Services.Plugins;
using Nop.Services.Stores;
using Nop.Services.Messages;
using Nop.Web.Framework;

namespace MelveVo.Plugin.Misc.CheckOrderStatus;

/// <summary>
/// Represents the plugin implementation
/// </summary>
public partial class CheckOrderStatusPlugin : BasePlugin, IMiscPlugin, IWidgetPlugin
{
    #region Fields

    private readonly IWebHelper _webHelper;
    private readonly CheckOrderStatusSettings _checkOrderStatusSettings;

    #endregion

    #region Ctor

    public CheckOrderStatusPlugin(IWebHelper webHelper,
        CheckOrderStatusSettings checkOrderStatusSettings)
    {
        _webHelper = webHelper;
        _checkOrderStatusSettings = checkOrderStatusSettings;
    }

    #endregion

    /// <summary>
    /// Gets a configuration page URL
    /// </summary>
    public override string GetConfigurationPageUrl()
    {
        return $"{_webHelper.GetStoreLocation()}{CheckOrderStatusDefaults.ConfigurationPagePath}";
    }

    #region IWidgetPlugin


    /// <summary>
    /// Gets a list of available widget zones
    /// </summary>
    /// <returns></returns>
    public Task<IList<string>> GetWidgetZonesAsync()
    {
        var list = new List<string>();

        if (_checkOrderStatusSettings.Enabled && !string.IsNullOrWhiteSpace(_checkOrderStatusSettings.WidgetZones))
        {
            foreach (var item in _checkOrderStatusSettings.WidgetZones.Split(",",
                         StringSplitOptions.RemoveEmptyEntries))
            {
                list.Add(item);
            }
        }

        return Task.FromResult<IList<string>>(list);
    }

    /// <summary>
    /// Gets a type of a view component for displaying widget zone
    /// </summary>
    /// <param name="widgetZone">Widget zone where it's displayed</param>
    /// <returns>View component type</returns>
    public Type GetWidgetViewComponent(string widgetZone)
    {
        return typeof(CheckOrderStatusViewComponent);
    }

    /// <summary>
    ///     Gets a value indicating whether to hide this plugin on the widget list page in the admin area
    /// </summary>
    public bool HideInWidgetList => false;

    #endregion

    #region install and uninstall

    /// <summary>
    /// Install the plugin
    /// </summary>
    /// <returns>A task that represents the asynchronous operation</returns>
    public override async Task InstallAsync()
    {
        await Logger.InstallLocaleResources.InstallAsync();
        var settings = new CheckOrderStatusSettings
        {
            Enabled = true,
            ShowCaptcha = true,
            SerialNumber = "",
            showDebugInfo = false,
            Version = 100,
            WidgetZones = "productdetails_before_breadcrumb"
        };
        var settingService = EngineContext.Current.Resolve<ISettingService>();

        await settingService.SaveSettingAsync(settings);

        //WidgetSettings
        var widgetSettings = EngineContext.Current.Resolve<Nop.Core.Domain.Cms.WidgetSettings>();

        //activeWidgetSystemNames
        if (!widgetSettings.ActiveWidgetSystemNames.Contains(PluginDescriptor.SystemName))
        {
            widgetSettings.ActiveWidgetSystemNames.Add(PluginDescriptor.SystemName);
            await settingService.SaveSettingAsync(widgetSettings);
        }

        await base.InstallAsync();
    }

    /// <summary>
    /// Uninstall the plugin
    /// </summary>
    /// <returns>A task that represents the asynchronous operation</returns>
    public override async Task UninstallAsync()
    {
        await Logger.InstallLocaleResources.UnInstallAsync(PluginLog.SystemName);
        var settingService = EngineContext.Current.Resolve<ISettingService>();
        await settingService.DeleteSettingAsync<CheckOrderStatusSettings>();

        //WidgetSettings
        var widgetSettings = EngineContext.Current.Resolve<Nop.Core.Domain.Cms.WidgetSettings>();

        //activeWidgetSystemNames
        if (widgetSettings.ActiveWidgetSystemNames.Contains(PluginDescriptor.SystemName))
        {
            widgetSettings.ActiveWidgetSystemNames.Remove(PluginDescriptor.SystemName);
            await settingService.SaveSettingAsync(widgetSettings);
        }

        await base.UninstallAsync();
    }

    #endregion
}
