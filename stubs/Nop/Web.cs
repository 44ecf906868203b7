// Stand-in for nopCommerce's web framework (Nop.Web.Framework, Nop.Web): base controllers, view
// component, models, filters, routing, validators, mapping, the order-details factory, the admin
// site map and system warnings, as the plug-in, its views and the example host call them.
using System.ComponentModel;
using AutoMapper;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Orders;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.Mapper;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Order;

namespace Nop.Web.Framework
{
    public static class AreaNames
    {
        public const string ADMIN = "Admin";
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BaseController : Controller
    {
    }
}

namespace Nop.Web.Controllers
{
    public abstract class BasePublicController : BaseController
    {
    }
}

namespace Nop.Web.Areas.Admin.Controllers
{
    /// <summary>Admin area controller: only administrators get past it (403 for everyone else)</summary>
    [Area(AreaNames.ADMIN)]
    public abstract class BaseAdminController : BaseController
    {
        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            var services = context.HttpContext.RequestServices;
            var customer = await services.GetRequiredService<IWorkContext>().GetCurrentCustomerAsync();
            if (await services.GetRequiredService<ICustomerService>().IsAdminAsync(customer))
                await next();
            else
                context.Result = StatusCode(StatusCodes.Status403Forbidden);
        }
    }
}

namespace Nop.Web.Framework.Components
{
    public abstract class NopViewComponent : ViewComponent
    {
        protected Task<IViewComponentResult> ViewAsync(string viewName) => Task.FromResult<IViewComponentResult>(View(viewName));
    }
}

namespace Nop.Web.Framework.Models
{
    public record BaseNopModel
    {
        public Dictionary<string, string> CustomProperties { get; set; } = new();
    }

    public interface ISettingsModel
    {
        int ActiveStoreScopeConfiguration { get; set; }
    }
}

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>Display name read from the locale resource of the key</summary>
    public class NopResourceDisplayNameAttribute : DisplayNameAttribute
    {
        public NopResourceDisplayNameAttribute(string resourceKey) => ResourceKey = resourceKey;

        public string ResourceKey { get; }

        public override string DisplayName =>
            EngineContext.Current.Resolve<ILocalizationService>().GetResourceAsync(ResourceKey).GetAwaiter().GetResult();
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>403 unless the current customer holds the permission</summary>
    public class CheckPermissionAttribute : ActionFilterAttribute
    {
        private readonly string _permission;

        public CheckPermissionAttribute(string permission) => _permission = permission;

        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            if (await context.HttpContext.RequestServices.GetRequiredService<IPermissionService>().AuthorizeAsync(_permission))
                await next();
            else
                context.Result = new StatusCodeResult(StatusCodes.Status403Forbidden);
        }
    }

    /// <summary>reCAPTCHA stand-in: the named action argument tells whether a captcha answer was posted (any non-empty "captcha" field)</summary>
    public class ValidateCaptchaAttribute : ActionFilterAttribute
    {
        public const string AnswerField = "captcha";
        private readonly string _actionParameterName;

        public ValidateCaptchaAttribute(string actionParameterName = "captchaValid") => _actionParameterName = actionParameterName;

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var request = context.HttpContext.Request;
            context.ActionArguments[_actionParameterName] = request.HasFormContentType && !string.IsNullOrWhiteSpace(request.Form[AnswerField]);
        }
    }

    /// <summary>Selects the action only for a posted form that holds one of the named fields (the pressed button)</summary>
    public class FormValueRequiredAttribute : ActionMethodSelectorAttribute
    {
        private readonly string[] _submitButtonNames;

        public FormValueRequiredAttribute(params string[] submitButtonNames) => _submitButtonNames = submitButtonNames;

        public override bool IsValidForRequest(RouteContext routeContext, ActionDescriptor action)
        {
            var request = routeContext.HttpContext.Request;
            return HttpMethods.IsPost(request.Method) && request.HasFormContentType && _submitButtonNames.Any(name => request.Form.ContainsKey(name));
        }
    }
}

namespace Nop.Web.Framework.Mvc.Routing
{
    public interface IRouteProvider
    {
        void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder);
        int Priority { get; }
    }

    public abstract class BaseRouteProvider
    {
        /// <summary>The language part of public routes: none, as the host has one language and no language URLs</summary>
        protected string GetLanguageRoutePattern() => string.Empty;
    }

    public interface INopUrlHelper
    {
        string RouteUrl(string routeName, object routeValues = null);
    }

    public class NopUrlHelper : INopUrlHelper
    {
        private readonly LinkGenerator _linkGenerator;
        private readonly IHttpContextAccessor _accessor;

        public NopUrlHelper(LinkGenerator linkGenerator, IHttpContextAccessor accessor)
        {
            _linkGenerator = linkGenerator;
            _accessor = accessor;
        }

        public string RouteUrl(string routeName, object routeValues = null) => _accessor.HttpContext is { } context
            ? _linkGenerator.GetPathByRouteValues(context, routeName, routeValues)
            : _linkGenerator.GetPathByRouteValues(routeName, routeValues);
    }
}

namespace Nop.Web.Framework.Validators
{
    public abstract class BaseNopValidator<TModel> : AbstractValidator<TModel> where TModel : class
    {
    }

    public static class ValidatorExtensions
    {
        public static IRuleBuilderOptions<T, TProperty> WithMessageAwait<T, TProperty>(this IRuleBuilderOptions<T, TProperty> ruleBuilder, Task<string> message) =>
            ruleBuilder.WithMessage(message.GetAwaiter().GetResult());
    }
}

namespace Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions
{
    public static class MappingExtensions
    {
        public static TModel ToSettingsModel<TModel>(this ISettings settings) where TModel : BaseNopModel, ISettingsModel =>
            AutoMapperConfiguration.Mapper.Map<TModel>(settings);

        public static TSettings ToSettings<TSettings, TModel>(this TModel model, TSettings destination) where TSettings : class, ISettings where TModel : BaseNopModel, ISettingsModel =>
            AutoMapperConfiguration.Mapper.Map(model, destination);
    }
}

namespace Nop.Web.Models.Order
{
    public record OrderDetailsModel : BaseNopModel
    {
        public int Id { get; set; }
        public string CustomOrderNumber { get; set; }
        public string OrderStatus { get; set; }
        public string ShippingStatus { get; set; }
        public IList<ShipmentBriefModel> Shipments { get; set; } = new List<ShipmentBriefModel>();

        public record ShipmentBriefModel : BaseNopModel
        {
            public int Id { get; set; }
            public string TrackingNumber { get; set; }
        }
    }
}

namespace Nop.Web.Factories
{
    public interface IOrderModelFactory
    {
        Task<OrderDetailsModel> PrepareOrderDetailsModelAsync(Order order);
    }

    public class OrderModelFactory : IOrderModelFactory
    {
        private readonly IShipmentService _shipmentService;

        public OrderModelFactory(IShipmentService shipmentService) => _shipmentService = shipmentService;

        /// <summary>
        /// Only the id, the number, the two statuses (as raw enum names) and the shipments are
        /// filled here; nopCommerce's factory also fills items, totals, addresses and more, and
        /// gives localized status names.
        /// </summary>
        public async Task<OrderDetailsModel> PrepareOrderDetailsModelAsync(Order order) => new()
        {
            Id = order.Id,
            CustomOrderNumber = order.CustomOrderNumber,
            OrderStatus = order.OrderStatus.ToString(),
            ShippingStatus = order.ShippingStatus.ToString(),
            Shipments = (await _shipmentService.GetShipmentsByOrderIdAsync(order.Id))
                .Select(s => new OrderDetailsModel.ShipmentBriefModel { Id = s.Id, TrackingNumber = s.TrackingNumber }).ToList()
        };
    }
}

namespace Nop.Web.Framework.Menu
{
    public class SiteMapNode
    {
        public string SystemName { get; set; }
        public string Title { get; set; }
        public string ControllerName { get; set; }
        public string ActionName { get; set; }
        public string Url { get; set; }
        public bool Visible { get; set; }
        public RouteValueDictionary RouteValues { get; set; }
        public string IconClass { get; set; }
        public IList<SiteMapNode> ChildNodes { get; set; } = new List<SiteMapNode>();
    }

    public interface IAdminMenuPlugin : Services.Plugins.IPlugin
    {
        Task ManageSiteMapAsync(SiteMapNode rootNode);
    }
}

namespace Nop.Web.Areas.Admin.Models.Common
{
    public enum SystemWarningLevel
    {
        CopyrightRemovalKey
    }

    public class SystemWarningModel
    {
        public SystemWarningLevel Level { get; set; }
        public string Text { get; set; }
        public bool DontEncode { get; set; }
    }

    public class SystemWarningCreatedEvent
    {
        public IList<SystemWarningModel> SystemWarnings { get; } = new List<SystemWarningModel>();
    }
}
