namespace MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure;

/// <summary>
/// Represents the constants of the plugin's admin pages
/// </summary>
public static class PluginDefaults
{
    /// <summary>
    /// Gets the plugin's folder, where its views live
    /// </summary>
    public static string PluginPath => "~/Plugins/MelveVo.Misc.CheckOrderStatus/";

    /// <summary>
    /// Gets the name of the configuration view
    /// </summary>
    public static string ConfigurationViewName => "Configure";

    /// <summary>
    /// Gets the name of the plugin's message template
    /// </summary>
    public static string MessageTemplateName => "zendatra.check-order-status.plugin.message";

    /// <summary>
    /// Gets the name of the settings controller that the admin pages redirect to
    /// </summary>
    public static string ConfigurationControllerName => "CheckOrderStatusSettings";
}
