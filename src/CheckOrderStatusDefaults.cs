namespace MelveVo.Plugin.Misc.CheckOrderStatus;

/// <summary>
/// Represents the plugin constants
/// </summary>
public static class CheckOrderStatusDefaults
{
    /// <summary>
    /// Gets the folder of the public views inside the plugin's views folder (they lie at its root)
    /// </summary>
    public static string BaseViewPath => "";

    /// <summary>
    /// Gets the custom property key that marks the signed-in customer's own order
    /// </summary>
    public static string IsCustomerOrderPropertyKey => "CheckOrderStatus.IsCustomerOrder";

    /// <summary>
    /// Gets the value of the custom property that marks the signed-in customer's own order
    /// </summary>
    public static string IsCustomerOrderPropertyValue => "true";

    /// <summary>
    /// Gets the custom property key of a shipment's tracking URL
    /// </summary>
    public static string TrackingUrlPropertyKey => "CheckOrderStatus.TrackingUrl";

    /// <summary>
    /// Gets the locale resource key of the message about an expired licence
    /// </summary>
    public static string LocalesLicenceHasExpiredMessage => "MelveVo.Plugin.Misc.CheckOrderStatus.Info.ExpiredLicense";

    /// <summary>
    /// Gets the locale resource key of the message about a licence that is not registered
    /// </summary>
    public static string LocalesLicenceNotRegistedMessage => "MelveVo.Plugin.Misc.CheckOrderStatus.Info.MissingLicense";

    /// <summary>
    /// Gets the path of the configuration page, relative to the store location
    /// </summary>
    public static string ConfigurationPagePath => "Admin/CheckOrderStatusSettings/Configure";

    /// <summary>
    /// Gets the system name and title of the admin menu node that holds the plugin's pages
    /// </summary>
    public static string MenuName => "MelveVo";

    /// <summary>
    /// Gets the icon of the admin menu node
    /// </summary>
    public static string MenuIcon => "fas fa-cubes";

    /// <summary>
    /// Gets the locale resource key of the configuration menu item's title
    /// </summary>
    public static string LocalesMenuTitle => "MelveVo.Plugin.Misc.CheckOrderStatus.Menu.Configure";

    /// <summary>
    /// Gets the icon of the configuration menu item
    /// </summary>
    public static string ConfigurationMenuIcon => "far fa-dot-circle";
}
