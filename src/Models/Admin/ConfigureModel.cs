/*
 * View model for the plugin's admin configuration page, following nopCommerce's multi-store
 * settings pattern through ISettingsModel. Each setting flag is paired with an _OverrideForStore
 * flag that marks whether the value applies to the store chosen in ActiveStoreScopeConfiguration.
 * Widget zones are offered as a list of choices and read back as the checked selection, and
 * license details and menu item ids are carried alongside.
 */
using System.Collections.Generic;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Models.Admin;

public record ConfigureModel : BaseNopModel, ISettingsModel
{
    public ConfigureModel()
    {
        // Only this collection is created up front, so a view can enumerate the choices without a
        // null check; CheckedWidgetZones stays null until it is assigned or bound.
        AvailableWidgetZones = new List<string>();
    }

    #region Properties
    /// <summary>
    /// Identifies the store scope being edited; the _OverrideForStore flags only make sense
    /// relative to this scope.
    /// </summary>
    public int ActiveStoreScopeConfiguration { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.Enabled")]
    public bool Enabled { get; set; }
    /// <summary>
    /// Every _OverrideForStore property pairs with the setting declared just above it, by name.
    /// </summary>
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

    /// <summary>
    /// A plain string, unlike CheckedWidgetZones, and it has no store-override flag of its own.
    /// </summary>
    public string WidgetZones { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.WidgetZones")]
    public IList<string> AvailableWidgetZones { get; set; }

    /// <summary>
    /// Holds the selected entries out of AvailableWidgetZones, and its override flag covers the
    /// zone selection.
    /// </summary>
    public string[] CheckedWidgetZones { get; set; }
    public bool CheckedWidgetZones_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.SerialNumber")]
    public string SerialNumber { get; set; }
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.showDebugInfo")]
    public bool showDebugInfo { get; set; }
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.StoreUrl")]
    public string StoreUrl { get; set; }
    public bool IsRegisted { get; set; }
    public int MessageTemplateId { get; set; }
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.LicenseStatus")]
    public LicenseStatus LicenseStatus { get; set; }
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.CheckOrderStatus.Settings.TrialPeriodEnd")]
    public DateTime? TrialPeriodEnd { get; set; }
    /// <summary>
    /// One id per menu placement, matching the IncludeInTopMenu and IncludeInFooterColumn1 to 3
    /// flags.
    /// </summary>
    public int TopMenuItemId { get; set; }
    public int FooterColumn1MenuItemId { get; set; }
    public int FooterColumn2MenuItemId { get; set; }
    public int FooterColumn3MenuItemId { get; set; }
    #endregion
}
