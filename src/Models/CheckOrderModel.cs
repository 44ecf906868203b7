using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Models;

/// <summary>
/// Represents the check order model
/// </summary>
public partial record CheckOrderModel : BaseNopModel
{
    #region Properties

    /// <summary>
    /// Gets or sets the custom order number
    /// </summary>

    [NopResourceDisplayName("MelveVo.Plugin.Misc.CheckOrderStatus.Field.CustomOrderNumber")]
    public string CustomOrderNumber { get; set; }

    /// <summary>
    /// Gets or sets the phone or email
    /// </summary>

    [NopResourceDisplayName("MelveVo.Plugin.Misc.CheckOrderStatus.Field.PhoneOrEmail")]
    public string PhoneOrEmail { get; set; }


    /// <summary>
    /// Gets or sets a value that determines whether display CAPTCHA
    /// </summary>
    public bool DisplayCaptcha { get; set; }


    /// <summary>
    /// Gets or sets a value indicating whether the customer is registered
    /// </summary>
    public bool IsRegisted { get; set; }


    /// <summary>
    /// Gets or sets the result
    /// </summary>

    public string Result { get; set; } 
    #endregion
}
