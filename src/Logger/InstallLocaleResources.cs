/*
 * Keeps the plug-in's English locale resources in the localization service: install writes the
 * whole table, update writes only the keys the service does not know yet, and uninstall deletes
 * the table's keys plus everything under a given prefix. Every method resolves the localization
 * service through EngineContext.Current, so the engine must be set before any call. The table is
 * an expression-bodied property, so each read builds a new dictionary.
 */
using Nop.Core.Infrastructure;
using Nop.Services.Localization;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Logger
{
    /// <summary>
    /// Installs, updates and removes the plugin's locale resources
    /// </summary>
    public static class InstallLocaleResources
    {
        /// <summary>
        /// The plugin's English resources
        /// </summary>
        private static Dictionary<string, string> Resources => new()
        {
            ["ZENDATRA.CheckOrderStatus.CaptchaError"] = "The captcha answer is not valid.",
            ["ZENDATRA.CheckOrderStatus.WarningFill"] = "Please enter the e-mail or phone number of the order.",
            ["ZENDATRA.CheckOrderStatus.NotFound"] = "No order was found for this order number and e-mail or phone number.",
            ["ZENDATRA.CheckOrderStatus.Account.CheckOrder.Fields.CustomOrderNumber.Required"] = "Please enter the order number.",
            ["ZENDATRA.CheckOrderStatus.Account.CheckOrder.Fields.EmailOrPhone.Required"] = "Please enter the e-mail or phone number.",
            ["MelveVo.Plugin.Misc.CheckOrderStatus.Field.CustomOrderNumber"] = "Order number",
            ["MelveVo.Plugin.Misc.CheckOrderStatus.Field.PhoneOrEmail"] = "E-mail or phone number",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.Enabled"] = "Enabled",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.IncludeInTopMenu"] = "Include in top menu",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.IncludeInFooterColumn1"] = "Include in footer column 1",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.IncludeInFooterColumn2"] = "Include in footer column 2",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.IncludeInFooterColumn3"] = "Include in footer column 3",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.ShowCaptcha"] = "Show captcha to guests",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.WidgetZones"] = "Widget zones",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.SerialNumber"] = "Serial number",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.showDebugInfo"] = "Show debug information",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.StoreUrl"] = "Store URL",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.LicenseStatus"] = "Licence status",
            ["Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.TrialPeriodEnd"] = "Licence period ends",
            ["Order.CheckOrderStatus"] = "Check order status",
            [CheckOrderStatusDefaults.LocalesLicenceHasExpiredMessage] = "The licence has expired.",
            [CheckOrderStatusDefaults.LocalesLicenceNotRegistedMessage] = "The plugin is not registered: enter a valid serial number.",
            [CheckOrderStatusDefaults.LocalesMenuTitle] = "Check order status"
        };

        /// <summary>
        /// Adds the plugin's resources
        /// </summary>
        public static async Task InstallAsync()
        {
            // Writes the whole table in one call; UpdateAsync writes only the missing entries
            // instead.
            await EngineContext.Current.Resolve<ILocalizationService>().AddOrUpdateLocaleResourceAsync(Resources);
        }

        /// <summary>
        /// Adds the plugin's resources that are missing
        /// </summary>
        public static async Task UpdateAsync()
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
            var missing = new Dictionary<string, string>();
            foreach (var resource in Resources)
            {
                // A lookup that returns the key unchanged counts as missing: a lookup of
                // "Order.CheckOrderStatus" that gives back "Order.CheckOrderStatus" adds the
                // entry, while one that gives "Check order status" or any edited text leaves the
                // stored text alone.
                if (await localizationService.GetResourceAsync(resource.Key) == resource.Key)
                    missing.Add(resource.Key, resource.Value);
            }

            // With nothing missing no write is made, so running update on a current install
            // changes nothing.
            if (missing.Count > 0)
                await localizationService.AddOrUpdateLocaleResourceAsync(missing);
        }

        /// <summary>
        /// Deletes the plugin's resources and every resource under the prefix
        /// </summary>
        /// <param name="resourceNamePrefix">Prefix of further resources to delete</param>
        public static async Task UnInstallAsync(string resourceNamePrefix)
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
            // The key list covers names that share no single prefix, such as
            // "ZENDATRA.CheckOrderStatus.NotFound" and "Order.CheckOrderStatus"; the prefix call
            // then removes further resources that the table does not list.
            await localizationService.DeleteLocaleResourcesAsync(Resources.Keys.ToList());
            await localizationService.DeleteLocaleResourcesAsync(resourceNamePrefix);
        }
    }
}
