/*
 * Serves a storefront page where a visitor looks up one order by its custom order number together
 * with an email or phone value, and shows that order's details once it is matched to them. The GET
 * action builds the form, prefilling the email and hiding the captcha for registered customers.
 * The POST action checks the captcha and contact input, loads the order and accepts it either by
 * customer id or through IsCustomerOrderAsync. On a match, ShowOrderResultAsync builds the
 * standard order details model and adds an ownership flag and tracking links. Both actions
 * redirect to the homepage while the plugin is disabled.
 */
using Microsoft.AspNetCore.Mvc;

using MelveVo.Plugin.Misc.CheckOrderStatus.Helpers;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models;
using MelveVo.Plugin.Misc.CheckOrderStatus.Services;

using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Shipping;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Shipping;
using Nop.Services.Shipping.Tracking;
using Nop.Web.Controllers;
using Nop.Web.Factories;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Web.Models.Order;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Controllers;

public class CheckOrderStatusController : BasePublicController
{
    private readonly IOrderModelFactory _orderModelFactory;
    private readonly ICustomerService _customerService;
    private readonly IOrderService _orderService;
    private readonly IShipmentService _shipmentService;
    private readonly IWorkContext _workContext;
    private readonly ILocalizationService _localizationService;
    private readonly CaptchaSettings _captchaSettings;
    private readonly CheckOrderStatusSettings _pluginSettings;
    /// <summary>
    /// Copied from the settings once per controller instance and read only by LogIfDebugAsync.
    /// </summary>
    private bool _showDebugInfo;
    private readonly ZENDATRALogger _zendatraLogger;

    public CheckOrderStatusController(
        IOrderModelFactory orderModelFactory,
        ICustomerService customerService,
        IOrderService orderService,
        IShipmentService shipmentService,
        IWorkContext workContext,
        ILocalizationService localizationService,
        CaptchaSettings captchaSettings,
        CheckOrderStatusSettings pluginSettings,
        ZENDATRALogger zendatraLogger)
    {
        _orderModelFactory = orderModelFactory;
        _customerService = customerService;
        _orderService = orderService;
        _shipmentService = shipmentService;
        _workContext = workContext;
        _localizationService = localizationService;
        _captchaSettings = captchaSettings;
        _pluginSettings = pluginSettings;
        _showDebugInfo = _pluginSettings.showDebugInfo;
        _zendatraLogger = zendatraLogger;
    }

    private async Task LogIfDebugAsync(string message)
    {
        if (_showDebugInfo)
            await _zendatraLogger.LogMessageAsync(message);
    }

    public async Task<IActionResult> CheckOrder()
    {
        if (!_pluginSettings.Enabled)
            return RedirectToRoute("Homepage");

        var customer = await _workContext.GetCurrentCustomerAsync();

        var model = new CheckOrderModel
        {
            IsRegisted = await _customerService.IsRegisteredAsync(customer, true)
        };

        if (model.IsRegisted)
        {
            model.PhoneOrEmail = customer.Email;
            model.DisplayCaptcha = false;
        }
        else
        {
            // The captcha appears only when both the store-wide captcha setting and the plugin's
            // own ShowCaptcha switch are on.
            model.DisplayCaptcha = _captchaSettings.Enabled && _pluginSettings.ShowCaptcha;
        }

        var viewPath = await ResolveViewPathHelper.GetViewPathAsync(CheckOrderStatusDefaults.BaseViewPath + "CheckOrder.cshtml");


        return View(viewPath, model);
    }

    /// <summary>
    /// Runs only when the posted form contains the send-order button value; the ValidateCaptcha
    /// filter supplies captchaValid.
    /// </summary>
    [HttpPost, ActionName("CheckOrder")]
    [FormValueRequired("send-order")]
    [ValidateCaptcha("captchaValid")]
    public async Task<IActionResult> CheckOrderSend(CheckOrderModel model, bool captchaValid)
    {
        if (!_pluginSettings.Enabled)
            return RedirectToRoute("Homepage");

        var customer = await _workContext.GetCurrentCustomerAsync();

        // Recomputed from the current customer, so any IsRegisted value posted with the form is
        // overwritten.
        model.IsRegisted = await _customerService.IsRegisteredAsync(customer, true);

        // A failed captcha only records an error and processing continues, so the empty-contact
        // error can be added too; the ModelState.IsValid check below then skips the lookup.
        if (!model.IsRegisted && _captchaSettings.Enabled && _pluginSettings.ShowCaptcha && !captchaValid)
        {
            ModelState.AddModelError(string.Empty, await _localizationService.GetResourceAsync("ZENDATRA.CheckOrderStatus.CaptchaError"));
        }

        var emailOrPhone = (model.PhoneOrEmail ?? "").Trim().ToLower();
        // In simple mode the account email replaces whatever a registered customer typed.
        if (model.IsRegisted && _pluginSettings.SimpleModeForRegisteredCustomers)
        {
            emailOrPhone = customer.Email;
        }

        if (string.IsNullOrWhiteSpace(emailOrPhone))
        {
            ModelState.AddModelError(string.Empty, await _localizationService.GetResourceAsync("ZENDATRA.CheckOrderStatus.WarningFill"));
        }

        if (ModelState.IsValid)
        {
            // A null order number stays null after the null-conditional Trim and is passed on as
            // null.
            var order = await _orderService.GetOrderByCustomOrderNumberAsync(model.CustomOrderNumber?.Trim());
            if (order is not null && !order.Deleted)
            {
                // A registered customer who owns the order is accepted by id alone; anyone else
                // must match the order through the normalised contact value.
                var isAuthorized = model.IsRegisted && order.CustomerId == customer.Id;
                if (!isAuthorized)
                    isAuthorized = await order.IsCustomerOrderAsync(emailOrPhone);

                if (isAuthorized)
                    return await ShowOrderResultAsync(order, customer);
            }

            // Missing, deleted and unmatched orders all get the same message, so the reply does
            // not tell them apart.
            ModelState.AddModelError(string.Empty, await _localizationService.GetResourceAsync("ZENDATRA.CheckOrderStatus.NotFound"));

            model.Result = await _localizationService.GetResourceAsync("ZENDATRA.CheckOrderStatus.NotFound");
        }

        // Recomputed because the form is shown again after a failed or invalid post.
        if (model.IsRegisted)
        {
            model.DisplayCaptcha = false;
        }
        else
        {
            model.DisplayCaptcha = _captchaSettings.Enabled && _pluginSettings.ShowCaptcha;
        }

        var viewPath = await ResolveViewPathHelper.GetViewPathAsync(CheckOrderStatusDefaults.BaseViewPath + "CheckOrder.cshtml");

        return View(viewPath, model);
    }

    private async Task<IActionResult> ShowOrderResultAsync(Order order, Customer customer)
    {
        var orderModel = await _orderModelFactory.PrepareOrderDetailsModelAsync(order);

        // The ownership flag is added only when the order's customer id equals the current
        // customer's id, so an order reached through the contact value alone does not get it.
        if (order.CustomerId == customer.Id)
            orderModel.CustomProperties.Add(CheckOrderStatusDefaults.IsCustomerOrderPropertyKey, CheckOrderStatusDefaults.IsCustomerOrderPropertyValue);

        foreach (var shipment in orderModel.Shipments)
        {
            // Shipments without a tracking number are skipped; for the rest the shipment entity is
            // reloaded to find its tracker, and a missing tracker or a blank URL leaves that
            // shipment without a tracking link.
            if (string.IsNullOrEmpty(shipment.TrackingNumber))
                continue;

            var tmpShipment = await _shipmentService.GetShipmentByIdAsync(shipment.Id);
            var shipmentTracker = await _shipmentService.GetShipmentTrackerAsync(tmpShipment);

            if (shipmentTracker is null)
                continue;

            var trackingUrl = await shipmentTracker.GetUrlAsync(tmpShipment.TrackingNumber, tmpShipment);
            if (!string.IsNullOrWhiteSpace(trackingUrl))
                shipment.CustomProperties.Add(CheckOrderStatusDefaults.TrackingUrlPropertyKey, trackingUrl);
        }

        // The details view is resolved the same way as the form view.
        var viewPath = await ResolveViewPathHelper.GetViewPathAsync(CheckOrderStatusDefaults.BaseViewPath + "OrderDetails.cshtml");
        return View(viewPath, orderModel);
    }
}
