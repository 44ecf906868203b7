using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Models;

public record CheckOrderModel : BaseNopModel
{
    [NopResourceDisplayName("MelveVo.Plugin.Misc.CheckOrderStatus.Field.CustomOrderNumber")]
    public string? CustomOrderNumber { get; set; }

    [NopResourceDisplayName("MelveVo.Plugin.Misc.CheckOrderStatus.Field.PhoneOrEmail")]
    public string? PhoneOrEmail { get; set; }

    public bool DisplayCaptcha { get; set; }

    public bool SimpleModeForRegisteredCustomers { get; set; }

    public bool IsRegisted { get; set; }

    public string? Result { get; set; }
}
