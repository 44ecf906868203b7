// Stand-in for nopCommerce's Nop.Services library: the services that the plug-in, its views and the
// example host call, working on the in-memory NopDataStore.
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Menus;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Customers;
using Nop.Services.Shipping.Tracking;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        const string SETTINGS_PATTERN_KEY = "Nop.setting.";

        Task<ISettings> LoadSettingAsync(Type type, int storeId = 0);
        Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new();
        Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new();
        Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new();
        Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new();
        Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
        Task DeleteSettingAsync<T>() where T : ISettings, new();
        Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false);
        Task ClearCacheAsync();
    }

    public static class NopSettingsDefaults
    {
        public static CacheKey SettingsAllAsDictionaryCacheKey => new("Nop.setting.all.dictionary.", ISettingService.SETTINGS_PATTERN_KEY);
    }

    /// <summary>Settings kept as "TypeName.PropertyName" per store (0 = all stores); a store's own value wins over the shared one</summary>
    public class SettingService : ISettingService
    {
        private readonly NopDataStore _data;

        public SettingService(NopDataStore data) => _data = data;

        private static string Key<T, TPropType>(Expression<Func<T, TPropType>> keySelector) =>
            $"{typeof(T).Name}.{((MemberExpression)keySelector.Body).Member.Name}";

        private Setting Find(string key, int storeId) =>
            _data.Settings.FirstOrDefault(s => s.StoreId == storeId && s.Name.Equals(key, StringComparison.OrdinalIgnoreCase));

        private void Set(string key, object value, int storeId)
        {
            lock (_data)
            {
                var setting = Find(key, storeId);
                if (setting == null)
                    _data.Settings.Add(setting = new Setting { Name = key, StoreId = storeId });
                setting.Value = CommonHelper.ToText(value);
            }
        }

        private void Delete(string key, int? storeId) => _data.Settings.RemoveAll(s =>
            s.Name.Equals(key, StringComparison.OrdinalIgnoreCase) && (storeId == null || s.StoreId == storeId));

        public Task<ISettings> LoadSettingAsync(Type type, int storeId = 0)
        {
            var settings = (ISettings)Activator.CreateInstance(type);
            foreach (var prop in type.GetProperties().Where(p => p.CanRead && p.CanWrite))
            {
                var setting = Find($"{type.Name}.{prop.Name}", storeId) ?? Find($"{type.Name}.{prop.Name}", 0);
                if (setting != null)
                    prop.SetValue(settings, CommonHelper.To(setting.Value, prop.PropertyType));
            }
            return Task.FromResult(settings);
        }

        public async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new() =>
            (T)await LoadSettingAsync(typeof(T), storeId);

        public Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
        {
            foreach (var prop in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite))
                Set($"{typeof(T).Name}.{prop.Name}", prop.GetValue(settings), storeId);
            return Task.CompletedTask;
        }

        public Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new()
        {
            Set(Key(keySelector), keySelector.Compile()(settings), storeId);
            return Task.CompletedTask;
        }

        /// <summary>Saves for the store when it overrides the shared value (or for all stores); else drops the store's own value</summary>
        public async Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new()
        {
            if (overrideForStore || storeId == 0)
                await SaveSettingAsync(settings, keySelector, storeId, clearCache);
            else
                lock (_data)
                    Delete(Key(keySelector), storeId);
        }

        public Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new() =>
            Task.FromResult(Find(Key(keySelector), storeId) != null);

        public Task DeleteSettingAsync<T>() where T : ISettings, new()
        {
            lock (_data)
                foreach (var prop in typeof(T).GetProperties())
                    Delete($"{typeof(T).Name}.{prop.Name}", null);
            return Task.CompletedTask;
        }

        public Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false)
        {
            var setting = Find(key, storeId) ?? (loadSharedValueIfNotFound && storeId > 0 ? Find(key, 0) : null);
            return Task.FromResult(setting == null ? defaultValue : (T)CommonHelper.To(setting.Value, typeof(T)));
        }

        /// <summary>Settings are read from the store every time, so there is no settings cache to clear</summary>
        public Task ClearCacheAsync() => Task.CompletedTask;
    }
}

namespace Nop.Services.Localization
{
    public interface ILocalizationService
    {
        /// <summary>The resource's text, or its key where there is none</summary>
        Task<string> GetResourceAsync(string resourceKey);
        Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources);
        Task DeleteLocaleResourcesAsync(IList<string> resourceNames);
        Task DeleteLocaleResourcesAsync(string resourceNamePrefix);
    }

    public class LocalizationService : ILocalizationService
    {
        private readonly NopDataStore _data;

        public LocalizationService(NopDataStore data) => _data = data;

        public Task<string> GetResourceAsync(string resourceKey)
        {
            lock (_data)
                return Task.FromResult(_data.LocaleResources.TryGetValue(resourceKey, out var value) ? value : resourceKey);
        }

        public Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources)
        {
            lock (_data)
                foreach (var (key, value) in resources)
                    _data.LocaleResources[key] = value;
            return Task.CompletedTask;
        }

        public Task DeleteLocaleResourcesAsync(IList<string> resourceNames)
        {
            lock (_data)
                foreach (var key in resourceNames)
                    _data.LocaleResources.Remove(key);
            return Task.CompletedTask;
        }

        public Task DeleteLocaleResourcesAsync(string resourceNamePrefix)
        {
            lock (_data)
                return DeleteLocaleResourcesAsync(_data.LocaleResources.Keys.Where(k => k.StartsWith(resourceNamePrefix, StringComparison.OrdinalIgnoreCase)).ToList());
        }
    }
}

namespace Nop.Services.Logging
{
    public interface ILogger
    {
        Task WarningAsync(string message, Exception exception = null);
        Task ErrorAsync(string message, Exception exception = null);
    }

    /// <summary>Writes to the host's logging</summary>
    public class DefaultLogger : ILogger
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        public DefaultLogger(ILoggerFactory factory) => _logger = factory.CreateLogger("Nop");

        public Task WarningAsync(string message, Exception exception = null)
        {
            _logger.LogWarning(exception, message);
            return Task.CompletedTask;
        }

        public Task ErrorAsync(string message, Exception exception = null)
        {
            _logger.LogError(exception, message);
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Services.Menus
{
    public interface IMenuService
    {
        Task<IList<Menu>> GetAllMenusAsync(MenuType? menuType = null);
        Task<IList<MenuItem>> GetAllMenuItemsAsync(int menuId, int storeId = 0);
        Task InsertMenuItemAsync(MenuItem menuItem);
        Task DeleteMenuItemAsync(MenuItem menuItem);
    }

    public class MenuService : IMenuService
    {
        private readonly NopDataStore _data;

        public MenuService(NopDataStore data) => _data = data;

        public Task<IList<Menu>> GetAllMenusAsync(MenuType? menuType = null)
        {
            lock (_data)
                return Task.FromResult<IList<Menu>>(_data.Menus.Where(m => menuType == null || m.MenuType == menuType)
                    .OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id).ToList());
        }

        /// <summary>The menu's items; none is limited to stores here, so each store sees them all</summary>
        public Task<IList<MenuItem>> GetAllMenuItemsAsync(int menuId, int storeId = 0)
        {
            lock (_data)
                return Task.FromResult<IList<MenuItem>>(_data.MenuItems.Where(i => i.MenuId == menuId).ToList());
        }

        public Task InsertMenuItemAsync(MenuItem menuItem)
        {
            lock (_data)
            {
                menuItem.Id = _data.MenuItems.Select(i => i.Id).DefaultIfEmpty().Max() + 1;
                _data.MenuItems.Add(menuItem);
            }
            return Task.CompletedTask;
        }

        public Task DeleteMenuItemAsync(MenuItem menuItem)
        {
            lock (_data)
                _data.MenuItems.RemoveAll(i => i.Id == menuItem.Id);
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Services.Messages
{
    public interface IMessageTemplateService
    {
        Task<IList<MessageTemplate>> GetMessageTemplatesByNameAsync(string messageTemplateName, int? storeId = null);
    }

    public class MessageTemplateService : IMessageTemplateService
    {
        private readonly NopDataStore _data;

        public MessageTemplateService(NopDataStore data) => _data = data;

        /// <summary>
        /// The storeId argument is ignored here, so every template with the name comes back; in
        /// nopCommerce, a store id keeps only the templates mapped to that store.
        /// </summary>
        public Task<IList<MessageTemplate>> GetMessageTemplatesByNameAsync(string messageTemplateName, int? storeId = null) =>
            Task.FromResult<IList<MessageTemplate>>(_data.MessageTemplates.Where(t => t.Name == messageTemplateName).ToList());
    }

    public interface INotificationService
    {
        void SuccessNotification(string message, bool persistForTheNextRequest = true);
        void ErrorNotification(string message, bool persistForTheNextRequest = true);
    }

    /// <summary>Notifications, one line each under "nop.notifications.success" or "...error": in TempData when
    /// kept for the next request (shown by the page this request or the next one renders), else in the request's items</summary>
    public class NotificationService : INotificationService
    {
        public const string Key = "nop.notifications.";
        private readonly IHttpContextAccessor _accessor;
        private readonly ITempDataDictionaryFactory _tempDataFactory;

        public NotificationService(IHttpContextAccessor accessor, ITempDataDictionaryFactory tempDataFactory)
        {
            _accessor = accessor;
            _tempDataFactory = tempDataFactory;
        }

        private void Add(string type, string message, bool persist)
        {
            var context = _accessor.HttpContext;
            if (persist)
            {
                var tempData = _tempDataFactory.GetTempData(context);
                tempData[Key + type] = (tempData.TryGetValue(Key + type, out var kept) ? kept + "\n" : "") + message;
            }
            else
                context.Items[Key + type] = (context.Items.TryGetValue(Key + type, out var shown) ? shown + "\n" : "") + message;
        }

        public void SuccessNotification(string message, bool persistForTheNextRequest = true) => Add("success", message, persistForTheNextRequest);
        public void ErrorNotification(string message, bool persistForTheNextRequest = true) => Add("error", message, persistForTheNextRequest);
    }

    public class EntityTokensAddedEvent<T>
    {
        public EntityTokensAddedEvent(T entity, IList<Token> tokens)
        {
            Entity = entity;
            Tokens = tokens;
        }

        public T Entity { get; }
        public IList<Token> Tokens { get; }
    }

    public class AdditionalTokensAddedEvent
    {
        public IList<string> AdditionalTokens { get; } = new List<string>();

        public void AddTokens(params string[] additionalTokens)
        {
            foreach (var token in additionalTokens)
                AdditionalTokens.Add(token);
        }
    }
}

namespace Nop.Services.Orders
{
    public interface IOrderService
    {
        Task<Order> GetOrderByCustomOrderNumberAsync(string customOrderNumber);
    }

    public class OrderService : IOrderService
    {
        private readonly NopDataStore _data;

        public OrderService(NopDataStore data) => _data = data;

        public Task<Order> GetOrderByCustomOrderNumberAsync(string customOrderNumber) =>
            Task.FromResult(string.IsNullOrEmpty(customOrderNumber) ? null : _data.Orders.FirstOrDefault(o => o.CustomOrderNumber == customOrderNumber));
    }
}

namespace Nop.Services.Common
{
    public interface IAddressService
    {
        Task<Address> GetAddressByIdAsync(int addressId);
    }

    public class AddressService : IAddressService
    {
        private readonly NopDataStore _data;

        public AddressService(NopDataStore data) => _data = data;

        public Task<Address> GetAddressByIdAsync(int addressId) => Task.FromResult(_data.Addresses.FirstOrDefault(a => a.Id == addressId));
    }

    public interface IMiscPlugin : Plugins.IPlugin
    {
    }
}

namespace Nop.Services.Customers
{
    public interface ICustomerService
    {
        Task<bool> IsRegisteredAsync(Customer customer, bool onlyActiveCustomerRoles = true);
        Task<bool> IsAdminAsync(Customer customer, bool onlyActiveCustomerRoles = true);
    }

    public class CustomerService : ICustomerService
    {
        /// <summary>
        /// The onlyActiveCustomerRoles argument is ignored here, and a role counts by its name
        /// alone; in nopCommerce, true leaves inactive roles out of the check.
        /// </summary>
        public Task<bool> IsRegisteredAsync(Customer customer, bool onlyActiveCustomerRoles = true) =>
            Task.FromResult(customer.Roles.Contains(NopCustomerDefaults.RegisteredRoleName));

        public Task<bool> IsAdminAsync(Customer customer, bool onlyActiveCustomerRoles = true) =>
            Task.FromResult(customer.Roles.Contains(NopCustomerDefaults.AdministratorsRoleName));
    }
}

namespace Nop.Services.Shipping.Tracking
{
    public interface IShipmentTracker
    {
        Task<string> GetUrlAsync(string trackingNumber, Shipment shipment = null);
    }

    /// <summary>Stand-in for a carrier's tracker: the carrier's tracking page address for the number</summary>
    public class UrlFormatShipmentTracker : IShipmentTracker
    {
        private readonly string _urlFormat;

        public UrlFormatShipmentTracker(string urlFormat) => _urlFormat = urlFormat;

        public Task<string> GetUrlAsync(string trackingNumber, Shipment shipment = null) =>
            Task.FromResult(string.Format(_urlFormat, Uri.EscapeDataString(trackingNumber)));
    }
}

namespace Nop.Services.Shipping
{
    public interface IShipmentService
    {
        Task<Shipment> GetShipmentByIdAsync(int shipmentId);
        Task<IList<Shipment>> GetShipmentsByOrderIdAsync(int orderId);
        Task<IShipmentTracker> GetShipmentTrackerAsync(Shipment shipment);
    }

    public class ShipmentService : IShipmentService
    {
        private readonly NopDataStore _data;

        public ShipmentService(NopDataStore data) => _data = data;

        public Task<Shipment> GetShipmentByIdAsync(int shipmentId) => Task.FromResult(_data.Shipments.FirstOrDefault(s => s.Id == shipmentId));

        public Task<IList<Shipment>> GetShipmentsByOrderIdAsync(int orderId) =>
            Task.FromResult<IList<Shipment>>(_data.Shipments.Where(s => s.OrderId == orderId).ToList());

        /// <summary>The carrier's tracker; none when no tracking address is configured</summary>
        public Task<IShipmentTracker> GetShipmentTrackerAsync(Shipment shipment) => Task.FromResult<IShipmentTracker>(
            string.IsNullOrEmpty(_data.TrackingUrlFormat) ? null : new UrlFormatShipmentTracker(_data.TrackingUrlFormat));
    }
}

namespace Nop.Services.Stores
{
    public interface IStoreService
    {
        Task<IList<Store>> GetAllStoresAsync();
        Task<Store> GetStoreByIdAsync(int storeId);
    }

    public class StoreService : IStoreService
    {
        private readonly NopDataStore _data;

        public StoreService(NopDataStore data) => _data = data;

        /// <summary>
        /// The stores come back in the order the data store holds them, while nopCommerce sorts
        /// them by display order and then by id.
        /// </summary>
        public Task<IList<Store>> GetAllStoresAsync() => Task.FromResult<IList<Store>>(_data.Stores.ToList());
        public Task<Store> GetStoreByIdAsync(int storeId) => Task.FromResult(_data.Stores.FirstOrDefault(s => s.Id == storeId));
    }
}

namespace Nop.Services.Themes
{
    public interface IThemeContext
    {
        Task<string> GetWorkingThemeNameAsync();
    }

    public class ThemeContext : IThemeContext
    {
        private readonly NopDataStore _data;

        public ThemeContext(NopDataStore data) => _data = data;

        public Task<string> GetWorkingThemeNameAsync() => Task.FromResult(_data.Theme);
    }
}

namespace Nop.Services.Security
{
    public static class StandardPermission
    {
        public static class Configuration
        {
            public const string MANAGE_SETTINGS = "Configuration.ManageSettings";
        }
    }

    public static class StandardPermissionProvider
    {
        public const string ManageSettings = StandardPermission.Configuration.MANAGE_SETTINGS;
    }

    public interface IPermissionService
    {
        Task<bool> AuthorizeAsync(string permissionSystemName);
    }

    /// <summary>Administrators hold every permission; no other role holds one</summary>
    public class PermissionService : IPermissionService
    {
        private readonly IWorkContext _workContext;
        private readonly ICustomerService _customerService;

        public PermissionService(IWorkContext workContext, ICustomerService customerService)
        {
            _workContext = workContext;
            _customerService = customerService;
        }

        public async Task<bool> AuthorizeAsync(string permissionSystemName) =>
            await _customerService.IsAdminAsync(await _workContext.GetCurrentCustomerAsync());
    }
}

namespace Nop.Services.Plugins
{
    public interface IPlugin
    {
        PluginDescriptor PluginDescriptor { get; set; }
        string GetConfigurationPageUrl();
        Task InstallAsync();
        Task UninstallAsync();
    }

    public abstract class BasePlugin : IPlugin
    {
        public PluginDescriptor PluginDescriptor { get; set; }
        public virtual string GetConfigurationPageUrl() => null;
        public virtual Task InstallAsync() => Task.CompletedTask;
        public virtual Task UninstallAsync() => Task.CompletedTask;
    }

    /// <summary>What the host reads from the plug-in's plugin.json</summary>
    public class PluginDescriptor
    {
        public string Group { get; set; }
        public string FriendlyName { get; set; }
        public string SystemName { get; set; }
        public string Version { get; set; }
        public string FileName { get; set; }
        public bool Installed { get; set; }
        public Type PluginType { get; set; }

        /// <summary>The plug-in, made by the container with the descriptor set</summary>
        public T Instance<T>(IServiceProvider services) where T : class, IPlugin
        {
            var plugin = (IPlugin)services.GetRequiredService(PluginType);
            plugin.PluginDescriptor = this;
            return plugin as T;
        }
    }
}

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin : Plugins.IPlugin
    {
        Task<IList<string>> GetWidgetZonesAsync();
        Type GetWidgetViewComponent(string widgetZone);
    }
}

namespace Nop.Services.Events
{
    public interface IConsumer<T>
    {
        Task HandleEventAsync(T eventMessage);
    }

    public interface IEventPublisher
    {
        Task PublishAsync<TEvent>(TEvent @event);
    }

    /// <summary>Calls every registered consumer of the event</summary>
    public class EventPublisher : IEventPublisher
    {
        private readonly IServiceProvider _services;

        public EventPublisher(IServiceProvider services) => _services = services;

        /// <summary>
        /// A consumer that throws here stops the loop, so the later consumers are not called and
        /// the exception reaches the publisher's caller; nopCommerce logs each consumer's exception
        /// and goes on to the next consumer.
        /// </summary>
        public async Task PublishAsync<TEvent>(TEvent @event)
        {
            foreach (var consumer in _services.GetServices<IConsumer<TEvent>>())
                await consumer.HandleEventAsync(@event);
        }
    }
}
