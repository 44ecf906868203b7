using Nop.Core.Configuration;

namespace MelveVo.Plugin.Misc.CheckOrderStatus;

public partial class CheckOrderStatusSettings : ISettings
{
    /// <summary>
    ///     Gets or sets a value determine whether plugin is enabled.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    ///     Widget zone
    /// </summary>
    public string WidgetZones { get; set; }

    /// <summary>
    ///     Gets or sets a value determine whether to show the reCAPTCHA.
    /// </summary>
    public bool ShowCaptcha { get; set; }

    /// <summary>
    /// Gets or sets a value displays additional debug information
    /// </summary>
    public bool showDebugInfo{ get; set; }

    /// <summary>
    /// Serial Number
    /// </summary>
    public string SerialNumber { get; set; }

    /// <summary>
    /// Version
    /// </summary>
    public int Version { get; set; }
}
