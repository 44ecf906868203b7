/*
 * Requires both the order number and the phone-or-email field of the check-order form, each with
 * its own localized message.
 */
using FluentValidation;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Validator
{
    /// <summary>
    /// CheckOrderValidator
    /// </summary>
    public class CheckOrderValidator : BaseNopValidator<CheckOrderModel>
    {
        public CheckOrderValidator(ILocalizationService localizationService)
        {

            // For strings NotEmpty also rejects whitespace-only input.
            RuleFor(x => x.CustomOrderNumber)
                .NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("ZENDATRA.CheckOrderStatus.Account.CheckOrder.Fields.CustomOrderNumber.Required"));


            RuleFor(x => x.PhoneOrEmail)
                .NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("ZENDATRA.CheckOrderStatus.Account.CheckOrder.Fields.EmailOrPhone.Required"));

        }

    }
}
