/*
 * Renders the CheckOrderStatus widget view, but only when a widget zone name is given, the plugin
 * is enabled and the license status lookup succeeds with a status other than Expired or
 * TrialExpired. In every other case it returns empty content, so the widget quietly disappears.
 * Debug messages go to the logger only when the showDebugInfo setting is on. ResolveViewPathHelper
 * supplies the view path, so a theme's copy of the view takes priority.
 */
using MelveVo.Plugin.Misc.CheckOrderStatus.Helpers;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Components;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Components;

/// <summary>
/// Represents the check order status view component
/// </summary>
[ViewComponent(Name = "CheckOrderStatus")]
public class CheckOrderStatusViewComponent : NopViewComponent
{
    private readonly CheckOrderStatusSettings _checkOrderStatusSettings;
    private readonly TestDataPlugin _vsn;
    private readonly ZENDATRALogger _zendatraLogger;

    /// <summary>
    /// The debug flag is read once in the constructor, so a settings change does not affect logging
    /// for an instance that already exists.
    /// </summary>
    private bool _showDebugInfo;

    public CheckOrderStatusViewComponent(CheckOrderStatusSettings checkOrderStatusSettings,
        TestDataPlugin vsn,
        ZENDATRALogger zendatraLogger)
    {
        _checkOrderStatusSettings = checkOrderStatusSettings;
        _vsn = vsn;
        _showDebugInfo = _checkOrderStatusSettings.showDebugInfo;

        _zendatraLogger = zendatraLogger;
    }

    /// <summary>
    /// Does nothing unless debug info is enabled, so the caller can log freely.
    /// </summary>
    private async Task Log(string message)
    {
        if (!_showDebugInfo) return;
        await _zendatraLogger.LogMessageAsync(message);
    }

    /// <inheritdoc />
    /// <param name="widgetZone">Widget zone name</param>
    /// <param name="additionalData">Additional data</param>
    /// <returns>View component result</returns>
    public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData)
    {
        // Returns before any logging or license call when the zone name is null, empty or
        // whitespace.
        if (string.IsNullOrWhiteSpace(widgetZone)) return Content("");

        if (!_checkOrderStatusSettings.Enabled) return Content("");

        await Log($"--CheckOrderStatusViewComponent---Invoke------------{widgetZone}------");

        LicenseStatus result;
        //获得授权状态
        try
        {
            // Any exception from the license lookup is logged and hides the widget rather than
            // propagating.
            result = await _vsn.GetLicenseStatusAsync();
        }
        catch (Exception e)
        {
            await Log("---Error---" + e.Message);
            return Content("");
        }
        //如果受权状态
        if (result == LicenseStatus.Expired || result == LicenseStatus.TrialExpired)
        {
            // Only these two statuses hide the widget; every other status falls through and
            // renders the view.
            await Log($"--检查到过期LicenseStatus---{result}-----------");
            return Content("");
        }

        // The bare name is enough, because the helper appends ".cshtml" when it is missing.
        var viewPath = await ResolveViewPathHelper.GetViewPathAsync("CheckOrderStatus");
        return await ViewAsync(viewPath);
    }
}
