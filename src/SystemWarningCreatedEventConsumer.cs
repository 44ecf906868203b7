/*
 * Adds a warning to the admin system warnings when the plugin is enabled and the TestDataPlugin it
 * creates reports being expired or not registered. The text is a localized resource prefixed with
 * the plugin system name. Nothing is added when the plugin is disabled, neither state holds, or
 * the resource lookup returns an empty string.
 */
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Web.Areas.Admin.Models.Common;

namespace MelveVo.Plugin.Misc.CheckOrderStatus
{
    public class SystemWarningCreatedEventConsumer : IConsumer<SystemWarningCreatedEvent>
    {
        private readonly ILocalizationService _locService;
        private readonly CheckOrderStatusSettings _checkOrderStatusSettings;
        /// <param name="localizationService"></param>
        /// <param name="checkOrderStatusSettings"></param>
        public SystemWarningCreatedEventConsumer(ILocalizationService localizationService, CheckOrderStatusSettings checkOrderStatusSettings)
        {
            _locService = localizationService;
           _checkOrderStatusSettings = checkOrderStatusSettings;
        }

        /// <param name="eventMessage"></param>
        public async Task HandleEventAsync(SystemWarningCreatedEvent eventMessage)
        {
            if (!this._checkOrderStatusSettings.Enabled)
                return;

            string message = "";

            var plugin = new TestDataPlugin();

            // Expired is checked first, so an expired and unregistered plugin shows only the
            // expired message.
            if (plugin.IsExpired)
            {
                message = await _locService.GetResourceAsync(CheckOrderStatusDefaults.LocalesLicenceHasExpiredMessage);
            }
            else if (!plugin.IsRegisted)
            {
                message = await _locService.GetResourceAsync(CheckOrderStatusDefaults.LocalesLicenceNotRegistedMessage);
            }
            if (String.IsNullOrEmpty(message))
                return;

 
            // DontEncode true renders the text without HTML encoding, so the resource may carry
            // markup.
            eventMessage.SystemWarnings.Add(new SystemWarningModel
            {
                Level = SystemWarningLevel.CopyrightRemovalKey,
                Text = $"{PluginLog.SystemName}: {message}",
                DontEncode = true
            });

        }
    }
}
