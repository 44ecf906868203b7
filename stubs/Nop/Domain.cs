// Stand-in for nopCommerce's domain entities and its data layer: the entities with the members that
// the plug-in, its views and the example host use, kept in memory by NopDataStore.
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Menus;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Stores;

namespace Nop.Core.Domain.Stores
{
    public class Store : BaseEntity
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}

namespace Nop.Core.Domain.Customers
{
    public class Customer : BaseEntity
    {
        public string Email { get; set; }
        /// <summary>
        /// This stub keeps roles on the customer as a list of role names, unlike nopCommerce, where
        /// customers are linked to role entities through a separate mapping table.
        /// </summary>
        public List<string> Roles { get; set; } = new();
    }

    public static class NopCustomerDefaults
    {
        public const string AdministratorsRoleName = "Administrators";
        public const string RegisteredRoleName = "Registered";
        public const string GuestsRoleName = "Guests";
    }
}

namespace Nop.Core.Domain.Common
{
    public class Address : BaseEntity
    {
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
    }
}

namespace Nop.Core.Domain.Orders
{
    /// <summary>
    /// This stub has no Complete (30), a value that nopCommerce's order status also has.
    /// </summary>
    public enum OrderStatus
    {
        Pending = 10,
        Processing = 20,
        Cancelled = 40
    }

    public class Order : BaseEntity
    {
        public string CustomOrderNumber { get; set; }
        public int CustomerId { get; set; }
        public int BillingAddressId { get; set; }
        public int? ShippingAddressId { get; set; }
        public OrderStatus OrderStatus { get; set; }
        public Shipping.ShippingStatus ShippingStatus { get; set; }
        public bool Deleted { get; set; }
    }
}

namespace Nop.Core.Domain.Shipping
{
    /// <summary>
    /// This stub has two values only; nopCommerce also has ShippingNotRequired (10),
    /// PartiallyShipped (25) and Delivered (40).
    /// </summary>
    public enum ShippingStatus
    {
        NotYetShipped = 20,
        Shipped = 30
    }

    public class Shipment : BaseEntity
    {
        public int OrderId { get; set; }
        public string TrackingNumber { get; set; }
    }
}

namespace Nop.Core.Domain.Menus
{
    public enum MenuType
    {
        Top = 1,
        Footer = 2
    }

    public enum MenuItemType
    {
        CustomUrl = 1
    }

    public class Menu : BaseEntity
    {
        public string Name { get; set; }
        public MenuType MenuType { get; set; }
        public int DisplayOrder { get; set; }
    }

    /// <summary>A menu item; there are no store mappings here, so every item shows in every store</summary>
    public class MenuItem : BaseEntity
    {
        public int MenuId { get; set; }
        public MenuItemType MenuItemType { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public bool Published { get; set; }
    }
}

namespace Nop.Core.Domain.Messages
{
    public class MessageTemplate : BaseEntity
    {
        public string Name { get; set; }
    }

    public class Token
    {
        public Token(string key, object value, bool neverHtmlEncoded = false)
        {
            Key = key;
            Value = value;
            NeverHtmlEncoded = neverHtmlEncoded;
        }

        public string Key { get; }
        public object Value { get; }
        public bool NeverHtmlEncoded { get; }
    }
}

namespace Nop.Core.Domain.Cms
{
    public class WidgetSettings : ISettings
    {
        public List<string> ActiveWidgetSystemNames { get; set; } = new();
    }
}

namespace Nop.Core.Domain.Security
{
    public class CaptchaSettings : ISettings
    {
        public bool Enabled { get; set; }
    }
}

namespace Nop.Data
{
    public class Setting
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public int StoreId { get; set; }
    }

    /// <summary>The in-memory tables of the stand-in; the host fills them from its store.json</summary>
    public class NopDataStore
    {
        public List<Store> Stores { get; set; } = new();
        public List<Customer> Customers { get; set; } = new();
        public List<Address> Addresses { get; set; } = new();
        public List<Order> Orders { get; set; } = new();
        public List<Shipment> Shipments { get; set; } = new();
        public List<Menu> Menus { get; set; } = new();
        public List<MenuItem> MenuItems { get; set; } = new();
        public List<MessageTemplate> MessageTemplates { get; set; } = new();
        public List<Setting> Settings { get; set; } = new();
        public Dictionary<string, string> LocaleResources { get; set; } = new();

        /// <summary>Tracking page address of the shipping carrier, with {0} for the tracking number</summary>
        public string TrackingUrlFormat { get; set; }

        public string Theme { get; set; }
    }
}
