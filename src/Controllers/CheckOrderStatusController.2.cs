/*
 * Lets a visitor look up an order by its custom order number plus an email or phone, and shows the
 * order details view when the order belongs to that contact. CheckOrder builds the empty form,
 * deciding whether to prefill the registered customer's email and whether a captcha is shown. The
 * posted form reaches CheckOrderSend, which validates the captcha and contact input, finds the
 * order and hands it to DetailsOrder. DetailsOrder loads the order again by id and repeats the
 * ownership check before building the details model. Both routed actions redirect to the home page
 * when the plugin's Enabled setting is off.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CheckOrderStatus.Helpers;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models;
using MelveVo.Plugin.Misc.CheckOrderStatus.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Security;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Web.Controllers;
using Nop.Web.Factories;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;

// ReSharper disable CheckNamespace
#pragma warning disable CS1591
namespace MelveVo.Plugin.Misc.CheckOrderStatus.Controllers;

public class CheckOrderStatusController : BasePublicController
{
    #region Fields

    private readonly IOrderModelFactory _orderModelFactory;
    private readonly ICustomerService _customerService;
    private readonly IOrderService _orderService;
    private readonly IWorkContext _workContext;
    private readonly ILocalizationService _localizationService;
    private readonly CaptchaSettings _captchaSettings;
    private readonly CheckOrderStatusSettings _checkOrderStatusSettings;
    /// <summary>
    /// Set from settings in the constructor; gates whether LogMessage writes anything.
    /// </summary>
    private bool _showDebugInfo = false;
    private readonly ZENDATRALogger _zendatraLogger;
    #endregion

    #region Ctor

    public CheckOrderStatusController(IOrderModelFactory orderModelFactory,
        ICustomerService customerService,
        IOrderService orderService,
        IWorkContext workContext,
        ILocalizationService localizationService,
        CaptchaSettings captchaSettings,
        CheckOrderStatusSettings pluginSettings)
    {
        _orderModelFactory = orderModelFactory;
        _customerService = customerService;
        _orderService = orderService;
        _workContext = workContext;
        _localizationService = localizationService;
        _captchaSettings = captchaSettings;
        _checkOrderStatusSettings = pluginSettings;
        _showDebugInfo = _checkOrderStatusSettings.showDebugInfo;
        // The logger receives the same flag, so both it and LogMessage know whether debug output
        // is wanted.
        _zendatraLogger = new ZENDATRALogger(_showDebugInfo);
    }

    #endregion
    private async Task LogMessage(string message)
    {
        if (_showDebugInfo)
        {
            await _zendatraLogger.LogMessageAsync(message);
        }
    }


    public async Task<IActionResult> CheckOrder()
    {
        if (!_checkOrderStatusSettings.Enabled)
        {
            return RedirectToRoute("Homepage");
        }

        var model = new CheckOrderModel();

        var customer = await _workContext.GetCurrentCustomerAsync();
        // Only registered customers get their email prefilled and the simple-mode flag copied; for
        // guests the flag keeps the CheckOrderModel default.
        if (await _customerService.IsRegisteredAsync(customer))
        {
            model.PhoneOrEmail = customer.Email;
            model.SimpleModeForRegisteredCustomers = _checkOrderStatusSettings.SimpleModeForRegisteredCustomers;
        }
        // In simple mode the customer's own account email identifies them, so no captcha is shown.
        if (model.SimpleModeForRegisteredCustomers)
        {
            model.DisplayCaptcha = false;
        }
        else
        {
            model.DisplayCaptcha = _captchaSettings.Enabled && _checkOrderStatusSettings.ShowCaptcha;
        }

        var viewPath = await ResolveViewPathHelper.GetViewPathAsync("CheckOrder");

        return View(viewPath, model);
    }

    [HttpPost]
    [ActionName("CheckOrder")]
    [FormValueRequired("send-order")]
    [ValidateCaptcha]
    public async Task<IActionResult> CheckOrderSend(CheckOrderModel model, bool captchaValid)
    {
        if (!_checkOrderStatusSettings.Enabled)
        {
            return RedirectToRoute("Homepage");
        }

        var customer = await _workContext.GetCurrentCustomerAsync();
        bool isRegistered = await _customerService.IsRegisteredAsync(customer);

        // The captcha result only counts for guests; a registered customer's failed captcha adds
        // no error.
        if (!isRegistered)
        {
            if (_captchaSettings.Enabled && _checkOrderStatusSettings.ShowCaptcha && !captchaValid)
            {
                ModelState.AddModelError("", await _localizationService.GetResourceAsync("MelveVo.CheckOrderStatus.SecurityData.Captcha.Error"));
            }
        }

        var emailOrPhone = (model.PhoneOrEmail ?? "").Trim().ToLower();
        // In simple mode the typed value is ignored and the account email is used as stored,
        // without trimming or lowercasing.
        if (isRegistered && _checkOrderStatusSettings.SimpleModeForRegisteredCustomers)
        {
            emailOrPhone = customer.Email;
        }

        if (string.IsNullOrWhiteSpace(emailOrPhone))
        {
            ModelState.AddModelError("", await _localizationService.GetResourceAsync("MelveVo.CheckOrderStatus.Errors.SpecifyPhoneOrEmail"));
        }

        // The lookup runs only when no captcha, empty-contact or binding error was added, so a
        // failed captcha never reveals whether an order exists.
        if (ModelState.IsValid)
        {
            Order order = await _orderService.GetOrderByCustomOrderNumberAsync(model.CustomOrderNumber);
            if (order is not null)
            {
                // A registered owner matches by customer id; anyone else must match through
                // IsCustomerOrderAsync with the contact string.
                bool isCustomerOrder = isRegistered && (customer.Id == order.CustomerId);
                if (!isCustomerOrder)
                {
                    isCustomerOrder = await order.IsCustomerOrderAsync(emailOrPhone);
                }
                if (isCustomerOrder)
                {
                    // show order details
                    return await DetailsOrder(order.Id, emailOrPhone);
                }
            }
            // A missing order and a contact mismatch give the same message, so the reply does not
            // tell which part was wrong.
            ModelState.AddModelError("", await _localizationService.GetResourceAsync("MelveVo.CheckOrderStatus.OrderNotFound"));
            model.Result = await _localizationService.GetResourceAsync("MelveVo.CheckOrderStatus.OrderNotFound");
        }

        // The view flags are rebuilt with the same rules as CheckOrder so the redisplayed form
        // matches the first render.
        if (isRegistered)
        {
            model.SimpleModeForRegisteredCustomers = _checkOrderStatusSettings.SimpleModeForRegisteredCustomers;
        }

        if (model.SimpleModeForRegisteredCustomers)
        {
            model.DisplayCaptcha = false;
        }
        else
        {
            model.DisplayCaptcha = _captchaSettings.Enabled && _checkOrderStatusSettings.ShowCaptcha;
        }

        var viewPath = await ResolveViewPathHelper.GetViewPathAsync("CheckOrderSend");
        return View(viewPath, model);
    }

    /// <summary>
    /// Marked NonAction so it cannot be reached by a route; CheckOrderSend calls it after its own
    /// checks.
    /// </summary>
    [NonAction]
    [HttpsRequirement(false)]
    public async Task<IActionResult> DetailsOrder(int orderId, string emailPhone = "")
    {
        var order = await _orderService.GetOrderByIdAsync(orderId);
        // Missing or soft-deleted orders yield a challenge instead of details.
        if (order is null || order.Deleted)
        {
            return Challenge();
        }

        var customer = await _workContext.GetCurrentCustomerAsync();
        var isCustomerOrder = await _customerService.IsRegisteredAsync(customer) && customer.Id == order.CustomerId;
        // The ownership check is repeated here; on failure the visitor is sent back to the lookup
        // form.
        if (!isCustomerOrder && !await order.IsCustomerOrderAsync(emailPhone))
        {
            return RedirectToAction("CheckOrder");
        }

        var model = await _orderModelFactory.PrepareOrderDetailsModelAsync(order);
        var viewPath = await ResolveViewPathHelper.GetViewPathAsync("OrderDetails");
        return View(viewPath, model);
    }
}
