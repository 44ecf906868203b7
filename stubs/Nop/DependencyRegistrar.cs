// Stand-in for nopCommerce's own dependency registrar: registers the stand-in's services, every
// settings class (loaded for the current store) and every event consumer found in the loaded assemblies.
using Autofac;
using Autofac.Builder;
using Microsoft.AspNetCore.Hosting;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Menus;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Services.Stores;
using Nop.Services.Themes;
using Nop.Web.Factories;
using Nop.Web.Framework.Mvc.Routing;

namespace Nop.Web.Framework.Infrastructure
{
    public class DependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder, NopConfig config)
        {
            // This stub registers only the services that the plug-in, its views and the host call,
            // unlike nopCommerce, which also registers the rest of the platform's services, data
            // access and plug-in support.
            builder.RegisterType<MemoryCacheManager>().As<IStaticCacheManager>().SingleInstance();
            builder.Register(c => new NopFileProvider(c.Resolve<IWebHostEnvironment>().ContentRootPath)).As<INopFileProvider>().SingleInstance();
            builder.RegisterType<WebHelper>().As<IWebHelper>().InstancePerLifetimeScope();
            builder.RegisterType<StoreContext>().As<IStoreContext>().InstancePerLifetimeScope();
            builder.RegisterType<WorkContext>().As<IWorkContext>().InstancePerLifetimeScope();
            builder.RegisterType<SettingService>().As<ISettingService>().InstancePerLifetimeScope();
            builder.RegisterType<LocalizationService>().As<ILocalizationService>().InstancePerLifetimeScope();
            builder.RegisterType<DefaultLogger>().As<ILogger>().InstancePerLifetimeScope();
            builder.RegisterType<MenuService>().As<IMenuService>().InstancePerLifetimeScope();
            builder.RegisterType<MessageTemplateService>().As<IMessageTemplateService>().InstancePerLifetimeScope();
            builder.RegisterType<NotificationService>().As<INotificationService>().InstancePerLifetimeScope();
            builder.RegisterType<OrderService>().As<IOrderService>().InstancePerLifetimeScope();
            builder.RegisterType<AddressService>().As<IAddressService>().InstancePerLifetimeScope();
            builder.RegisterType<CustomerService>().As<ICustomerService>().InstancePerLifetimeScope();
            builder.RegisterType<ShipmentService>().As<IShipmentService>().InstancePerLifetimeScope();
            builder.RegisterType<StoreService>().As<IStoreService>().InstancePerLifetimeScope();
            builder.RegisterType<ThemeContext>().As<IThemeContext>().InstancePerLifetimeScope();
            builder.RegisterType<PermissionService>().As<IPermissionService>().InstancePerLifetimeScope();
            builder.RegisterType<EventPublisher>().As<IEventPublisher>().InstancePerLifetimeScope();
            builder.RegisterType<NopUrlHelper>().As<INopUrlHelper>().InstancePerLifetimeScope();
            builder.RegisterType<OrderModelFactory>().As<IOrderModelFactory>().InstancePerLifetimeScope();

            foreach (var type in typeFinder.FindClassesOfType<ISettings>())
                builder.RegisterComponent(RegistrationBuilder.ForDelegate(type, (c, _) =>
                        c.Resolve<ISettingService>().LoadSettingAsync(type, c.Resolve<IStoreContext>().GetCurrentStoreAsync().Result.Id).Result)
                    .InstancePerLifetimeScope().CreateRegistration());

            foreach (var consumer in typeFinder.FindClassesOfType(typeof(IConsumer<>)))
                builder.RegisterType(consumer).InstancePerLifetimeScope()
                    .As(consumer.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConsumer<>)).ToArray());
        }

        public int Order => 0;
    }
}
