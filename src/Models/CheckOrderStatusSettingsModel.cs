/*
 * Holds the values the plugin's admin settings form shows and posts back, one property per
 * setting. Most boolean settings have a paired _OverrideForStore flag tied to
 * ActiveStoreScopeConfiguration. Widget zones travel three ways: a stored string, the list offered
 * for choice, and the checked array.
 */
using System.Collections.Generic;
using Nop.Web.Framework;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Models
{
    public record CheckOrderStatusSettingsModel : BaseNopModel, ISettingsModel
    {
        public CheckOrderStatusSettingsModel()
        {
            // Starts the zone list empty rather than null, so code that enumerates it works before
            // any zones are added.
            AvailableWidgetZones = new List<string>();
        }

        /// <summary>
        /// Identifies the store whose settings are being edited; the _OverrideForStore flags refer
        /// to this store.
        /// </summary>
        public int ActiveStoreScopeConfiguration { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.Enabled")]
        public bool Enabled { get; set; }
        public bool Enabled_OverrideForStore { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.IncludeInTopMenu")]
        public bool IncludeInTopMenu { get; set; }
        public bool IncludeInTopMenu_OverrideForStore { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.IncludeInFooterColumn1")]
        public bool IncludeInFooterColumn1 { get; set; }
        public bool IncludeInFooterColumn1_OverrideForStore { get; set; }
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.IncludeInFooterColumn2")]
        public bool IncludeInFooterColumn2 { get; set; }
        public bool IncludeInFooterColumn2_OverrideForStore { get; set; }
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.IncludeInFooterColumn3")]
        public bool IncludeInFooterColumn3 { get; set; }
        public bool IncludeInFooterColumn3_OverrideForStore { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.ShowCaptcha")]
        public bool ShowCaptcha { get; set; }
        public bool ShowCaptcha_OverrideForStore { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.SimpleModeForRegisteredCustomers")]
        public bool SimpleModeForRegisteredCustomers { get; set; }
        public bool SimpleModeForRegisteredCustomers_OverrideForStore { get; set; }

        //widget zones
        public string WidgetZones { get; set; }
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.WidgetZones")]
        public IList<string> AvailableWidgetZones { get; set; }
        /// <summary>
        /// Holds the zones ticked on the form; unlike AvailableWidgetZones it is not initialised,
        /// so it can be null.
        /// </summary>
        public string[] CheckedWidgetZones { get; set; }
        /// <summary>
        /// One override flag covers the whole zone selection rather than each zone.
        /// </summary>
        public bool CheckedWidgetZones_OverrideForStore { get; set; }

        /// <summary>
        /// SerialNumber, showDebugInfo and StoreUrl have no _OverrideForStore partner, so the model
        /// offers no per-store override for them.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.SerialNumber")]
        public string SerialNumber { get; set; }
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.showDebugInfo")]
        public bool showDebugInfo { get; set; }
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.StoreUrl")]
        public string StoreUrl { get; set; }
        /// <summary>
        /// IsRegisted and MessageTemplateId carry no display-name attribute, unlike the edited
        /// settings above.
        /// </summary>
        public bool IsRegisted { get; set; }
        public int MessageTemplateId { get; set; }
    }
}
