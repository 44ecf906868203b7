/*
 * Decides whether an order belongs to the person who typed an email or phone number. It loads the
 * order's billing and shipping addresses through the address service from the engine context, then
 * compares the trimmed input, ignoring case, with the email or phone field of each address.
 */
using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Orders;
using Nop.Core.Infrastructure;
using Nop.Services.Common;
using System;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Services;

/// <summary>
/// Extension methods for the <see cref="Order"/> class.
/// </summary>
public static class OrderExtensions
{
    #region Methods

    /// <summary>
    /// Determines whether the order's billing or shipping address matches the specified email or phone number.
    /// </summary>
    public static async Task<bool> IsCustomerOrderAsync(this Order order, string emailPhone)
    {
        if (string.IsNullOrWhiteSpace(emailPhone))
            return false;
        emailPhone = (emailPhone ?? "").Trim().ToLower();
        // Only input that passes the email check is compared with emails; anything else, including
        // a mistyped email, is compared with phone numbers.
        var isEmail = CommonHelper.IsValidEmail(emailPhone);
        var addressService = EngineContext.Current.Resolve<IAddressService>();
        var billingAddress = await addressService.GetAddressByIdAsync(order.BillingAddressId);
        // An order without a shipping address looks up id 0, and the null checks below handle a
        // lookup that finds nothing.
        var shippingAddress = await addressService.GetAddressByIdAsync(order.ShippingAddressId ?? 0);
        if (isEmail)
        {
            if (billingAddress != null
                && (billingAddress.Email ?? "").Trim().Equals(emailPhone, StringComparison.InvariantCultureIgnoreCase))
                return true;
            if (shippingAddress != null
                && (shippingAddress.Email ?? "").Trim().Equals(emailPhone, StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }
        else
        {
            // Phone numbers must match exactly apart from outer spaces, so "555 1234" does not
            // match "5551234".
            if (billingAddress != null
                && (billingAddress.PhoneNumber ?? "").Trim().Equals(emailPhone, StringComparison.InvariantCultureIgnoreCase))
                return true;
            if (shippingAddress != null
                && (shippingAddress.PhoneNumber ?? "").Trim().Equals(emailPhone, StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }
    }

    #endregion
}
