/*
 * Renders the plugin's storefront widget, picking a Razor view by widget zone. It returns empty
 * content when no zone is given or the plugin is disabled. For the ContentAfter zone it builds a
 * MenuFooterModel from the four placement settings and renders the checkordermenu view. Every
 * other zone gets the checkorder view with no model. View paths come from ResolveViewPathHelper,
 * so a copy of the view in the working theme is used before the plugin's default.
 */
using MelveVo.Plugin.Misc.CheckOrderStatus.Helpers;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models;
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Components;
using Nop.Web.Framework.Infrastructure;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Components
{
    [ViewComponent(Name = "CheckOrderStatus")]
    public class CheckOrderStatusViewComponent : NopViewComponent
    {
        private readonly CheckOrderStatusSettings checkOrderStatusSettings;
        private readonly ZENDATRALogger _logger;
        /// <summary>
        /// Read once in the constructor, and DebugInfo checks this copy, not the live setting, so a
        /// later settings change does not affect an existing instance.
        /// </summary>
        private bool debug;

        public CheckOrderStatusViewComponent(
            CheckOrderStatusSettings checkOrderStatusSettings
            )
        {
            this.checkOrderStatusSettings = checkOrderStatusSettings;
            debug = checkOrderStatusSettings.showDebugInfo;
            // The logger receives the same debug flag, so both the logger and DebugInfo follow the
            // value read at construction.
            _logger = new ZENDATRALogger(debug);
        }

        private async Task DebugInfo(string message)
        {
            if (debug) await _logger.LogMessageAsync($"{message}");
        } 

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData)
        {
            if (string.IsNullOrWhiteSpace(widgetZone))
            {
                return Content("");
            }

            if (!checkOrderStatusSettings.Enabled)
            {
                return Content("");
            }

            await DebugInfo($"InvokeAsync --> widgetZone={widgetZone}");


            if (widgetZone.Equals(PublicWidgetZones.ContentAfter, StringComparison.InvariantCultureIgnoreCase))
            {

                // With no placement switched on, the menu view would have nothing to show, so this
                // zone renders empty.
                if (!checkOrderStatusSettings.IncludeInTopMenu && !checkOrderStatusSettings.IncludeInFooterColumn1 && !checkOrderStatusSettings.IncludeInFooterColumn2 && !checkOrderStatusSettings.IncludeInFooterColumn3)
                {

                    return Content("");
                }
                MenuFooterModel menuModel = new MenuFooterModel()
                {
                    IncludeInTopMenu = checkOrderStatusSettings.IncludeInTopMenu,
                    IncludeInFooterColumn1 = checkOrderStatusSettings.IncludeInFooterColumn1,
                    IncludeInFooterColumn2 = checkOrderStatusSettings.IncludeInFooterColumn2,
                    IncludeInFooterColumn3 = checkOrderStatusSettings.IncludeInFooterColumn3
                };

                var reviewsPath = await ResolveViewPathHelper.GetViewPathAsync("Widget/checkordermenu");
                return View(reviewsPath, menuModel);

            }

            // Any zone other than ContentAfter falls through to here and gets the view without a
            // model.
            var path = await ResolveViewPathHelper.GetViewPathAsync("Widget/checkorder");
            return View(path);

        }
    }
}
