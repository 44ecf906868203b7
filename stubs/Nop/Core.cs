// Stand-in for nopCommerce's Nop.Core library: only the types and members that the plug-in, its
// views and the example host call. Data lives in memory (NopDataStore), seeded by the host.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Net.Mail;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Caching;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Core
{
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public static class CommonHelper
    {
        public static bool IsValidEmail(string email) =>
            !string.IsNullOrWhiteSpace(email) && MailAddress.TryCreate(email.Trim(), out var address) && address.Address == email.Trim();

        /// <summary>Converts a stored setting value to the property's type (lists as comma-separated text)</summary>
        public static object To(string value, Type type) => type == typeof(List<string>)
            ? value.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList()
            : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);

        public static string ToText(object value) => value is List<string> list
            ? string.Join(",", list)
            : value == null ? "" : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
    }

    public static class MimeTypes
    {
        public const string TextPlain = "text/plain";
    }

    public interface IWebHelper
    {
        string GetStoreLocation(bool? useSsl = null);
        string GetStoreHost(bool useSsl);
    }

    public class WebHelper : IWebHelper
    {
        private readonly IHttpContextAccessor _accessor;
        private readonly IStoreContext _storeContext;

        public WebHelper(IHttpContextAccessor accessor, IStoreContext storeContext)
        {
            _accessor = accessor;
            _storeContext = storeContext;
        }

        /// <summary>The request's scheme and host; the current store's URL when there is no request or no host</summary>
        public string GetStoreHost(bool useSsl)
        {
            var request = _accessor.HttpContext?.Request;
            if (request == null || !request.Host.HasValue)
                return _storeContext.GetCurrentStoreAsync().GetAwaiter().GetResult().Url;
            return $"{(useSsl ? "https" : request.Scheme)}://{request.Host}/";
        }

        public string GetStoreLocation(bool? useSsl = null)
        {
            var host = GetStoreHost(useSsl ?? _accessor.HttpContext?.Request.IsHttps ?? false).TrimEnd('/');
            return $"{host}{_accessor.HttpContext?.Request.PathBase}/";
        }
    }

    public interface IStoreContext
    {
        Task<Store> GetCurrentStoreAsync();
        Task<int> GetActiveStoreScopeConfigurationAsync();
    }

    public class StoreContext : IStoreContext
    {
        /// <summary>Cookie that holds the store an admin chose to configure (the host's scope link sets it)</summary>
        public const string StoreScopeCookie = "Nop.StoreScope";
        private readonly IHttpContextAccessor _accessor;
        private readonly NopDataStore _data;

        public StoreContext(IHttpContextAccessor accessor, NopDataStore data)
        {
            _accessor = accessor;
            _data = data;
        }

        /// <summary>The store whose URL has the request's host, else the first store</summary>
        public Task<Store> GetCurrentStoreAsync()
        {
            var host = _accessor.HttpContext?.Request.Host.Value;
            var store = _data.Stores.FirstOrDefault(s => host != null && new Uri(s.Url).Authority.Equals(host, StringComparison.OrdinalIgnoreCase))
                ?? _data.Stores.First();
            return Task.FromResult(store);
        }

        /// <summary>The chosen store's identifier; 0 (all stores) when none is chosen</summary>
        public Task<int> GetActiveStoreScopeConfigurationAsync()
        {
            var cookie = _accessor.HttpContext?.Request.Cookies[StoreScopeCookie];
            var id = int.TryParse(cookie, out var storeId) && _data.Stores.Any(s => s.Id == storeId) ? storeId : 0;
            return Task.FromResult(id);
        }
    }

    public interface IWorkContext
    {
        Task<Customer> GetCurrentCustomerAsync();
    }

    /// <summary>Sign-in stand-in: the customer whose e-mail a cookie names, else the guest</summary>
    public class WorkContext : IWorkContext
    {
        public const string CustomerCookie = "Nop.Customer";
        private readonly IHttpContextAccessor _accessor;
        private readonly NopDataStore _data;

        public WorkContext(IHttpContextAccessor accessor, NopDataStore data)
        {
            _accessor = accessor;
            _data = data;
        }

        public Task<Customer> GetCurrentCustomerAsync()
        {
            var email = _accessor.HttpContext?.Request.Cookies[CustomerCookie];
            var customer = _data.Customers.FirstOrDefault(c => !string.IsNullOrEmpty(email) && email.Equals(c.Email, StringComparison.OrdinalIgnoreCase))
                ?? _data.Customers.First(c => c.Roles.Contains(NopCustomerDefaults.GuestsRoleName));
            return Task.FromResult(customer);
        }
    }
}

namespace Nop.Core.Caching
{
    public class CacheKey
    {
        public CacheKey(string key, params string[] prefixes)
        {
            Key = key;
            Prefixes = prefixes.ToList();
        }

        public string Key { get; }
        public List<string> Prefixes { get; }
    }

    public interface IStaticCacheManager
    {
        CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters);
        Task<T> GetAsync<T>(CacheKey key, Func<T> acquire);
        Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters);
    }

    /// <summary>An in-memory cache for the life of the host</summary>
    public class MemoryCacheManager : IStaticCacheManager
    {
        private readonly ConcurrentDictionary<string, object> _items = new(StringComparer.OrdinalIgnoreCase);

        public CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters) =>
            new(string.Format(cacheKey.Key, cacheKeyParameters), cacheKey.Prefixes.ToArray());

        public Task<T> GetAsync<T>(CacheKey key, Func<T> acquire) =>
            Task.FromResult((T)_items.GetOrAdd(key.Key, _ => acquire()));

        public Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters)
        {
            _items.TryRemove(PrepareKeyForDefaultCache(cacheKey, cacheKeyParameters).Key, out _);
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Core.Configuration
{
    /// <summary>Marks a class whose properties are stored as settings "TypeName.PropertyName"</summary>
    public interface ISettings
    {
    }

    /// <summary>The host's configuration handed to dependency registrars (nothing here reads it)</summary>
    public class NopConfig
    {
    }
}
