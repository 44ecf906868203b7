/*
 * Adds the simple-mode flag for registered customers to the order check model.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Models;

public partial record CheckOrderModel : BaseNopModel
{
    public bool SimpleModeForRegisteredCustomers { get; set; }
}
