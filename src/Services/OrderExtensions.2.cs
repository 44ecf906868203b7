/*
 * Decides whether an order belongs to whoever typed an email or phone number, by comparing that
 * input with the order's billing and shipping address. The address service is resolved from the
 * engine container on each call and both addresses are loaded before comparing. Input that passes
 * the email check is compared only with address emails, anything else only with phone numbers.
 */
using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Orders;
using Nop.Core.Infrastructure;
using Nop.Services.Common;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Services
{
    public static class OrderExtensions
    {
        /// <param name="order"></param>
        /// <param name="emailPhone"></param>
        /// <returns></returns>

        public static async Task<bool> IsCustomerOrderAsync(this Order order, string emailPhone)
        {
            if (string.IsNullOrWhiteSpace(emailPhone))
                return false;
            // Trimming matters here; comparisons below already ignore case.
            emailPhone = (emailPhone ?? "").Trim().ToLower();


            var addressService = EngineContext.Current.Resolve<IAddressService>();

            Address billingAddress = await addressService.GetAddressByIdAsync(order.BillingAddressId);
            // An order without shipping address gives 0 here, and any null result is checked
            // before use.
            Address shippingAddress = await addressService.GetAddressByIdAsync(order.ShippingAddressId ?? 0);


            if (CommonHelper.IsValidEmail(emailPhone))
            {
                if (billingAddress != null &&
                    (billingAddress.Email ?? "").Trim().Equals(emailPhone, StringComparison.InvariantCultureIgnoreCase))
                    return true;


                if (shippingAddress != null &&
                    (shippingAddress.Email ?? "").Trim().Equals(emailPhone, StringComparison.InvariantCultureIgnoreCase))
                    return true;

                return false;
            }
            else
            {
                // Phone numbers must match exactly after trimming, so "0123 456" does not match
                // "0123456".
                if (billingAddress != null &&
                    (billingAddress.PhoneNumber ?? "").Trim().Equals(emailPhone, StringComparison.InvariantCultureIgnoreCase))
                    return true;


                if (shippingAddress != null &&
                    (shippingAddress.PhoneNumber ?? "").Trim().Equals(emailPhone, StringComparison.InvariantCultureIgnoreCase))
                    return true;


                return false;

            }
        }
    }
}
