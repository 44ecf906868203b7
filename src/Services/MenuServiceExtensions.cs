using Nop.Core;
using Nop.Core.Domain.Menus;
using Nop.Core.Infrastructure;
using Nop.Services.Logging;
using Nop.Services.Menus;
using Nop.Services.Stores;
using Nop.Web.Framework.Mvc.Routing;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Services;

/// <summary>
/// Provides extension methods to the nopCommerce menu service for retrieving and creating top and footer menu items
/// based on URL criteria.
/// </summary>
public static class MenuServiceExtensions
{
    #region Methods

    /// <summary>
    /// Asynchronously retrieves the first top menu item whose URL ends with the plugin page URL.
    /// </summary>
    public static async Task<MenuItem> GetTopMenuItemAsync(this IMenuService menuService, int storeId)
        => await menuService.GetMenuItemByUrlAsync(MenuType.Top, storeId, 1);

    /// <summary>
    /// Asynchronously retrieves the first footer menu item whose URL ends with the plugin page URL.
    /// </summary>
    public static async Task<MenuItem> GetFooterMenuItemAsync(this IMenuService menuService, int storeId, int level)
        => await menuService.GetMenuItemByUrlAsync(MenuType.Footer, storeId, level);

    private static async Task<MenuItem> GetMenuItemByUrlAsync(this IMenuService menuService, MenuType menuType,
        int storeId, int level)
    {
        var url = await GetValidatedUrlAsync(storeId, "CheckOrderStatus");
        if (string.IsNullOrEmpty(url))
            return null;
        var menu = (await menuService.GetAllMenusAsync(menuType: menuType))
            .ElementAtOrDefault(level - 1);
        if (menu == null)
            return null;
        foreach (var menuItem in await menuService.GetAllMenuItemsAsync(menu.Id, storeId: storeId))
        {
            if (menuItem.MenuItemType == MenuItemType.CustomUrl
                && !string.IsNullOrWhiteSpace(menuItem.Url)
                && menuItem.Url.EndsWith(url, StringComparison.InvariantCultureIgnoreCase))
                return menuItem;
        }
        return null;
    }

    /// <summary>
    /// Asynchronously creates a top menu item pointing to the plugin page. Do nothing if menu item is exist.
    /// </summary>
    public static async Task CreateTopMenuItemAsync(this IMenuService menuService, int storeId)
        => await menuService.CreateMenuItemAsync(MenuType.Top, storeId, 1);

    /// <summary>
    /// Asynchronously creates a footer menu item pointing to the plugin page. Do nothing if menu item is exist.
    /// </summary>
    public static async Task CreateFooterMenuItemAsync(this IMenuService menuService, int storeId, int level)
        => await menuService.CreateMenuItemAsync(MenuType.Footer, storeId, level);

    private static async Task CreateMenuItemAsync(this IMenuService menuService, MenuType menuType, int storeId, int level)
    {
        var url = await GetValidatedUrlAsync(storeId, "CheckOrderStatus");
        if (string.IsNullOrEmpty(url))
            return;
        var menu = (await menuService.GetAllMenusAsync(menuType: menuType))
            .ElementAtOrDefault(level - 1);
        if (menu == null)
            return;
        foreach (var menuItem in await menuService.GetAllMenuItemsAsync(menu.Id, storeId: storeId))
        {
            if (menuItem.MenuItemType == MenuItemType.CustomUrl
                && !string.IsNullOrWhiteSpace(menuItem.Url)
                && menuItem.Url.EndsWith(url, StringComparison.InvariantCultureIgnoreCase))
                return;
        }
        var localizationService = EngineContext.Current.Resolve<Nop.Services.Localization.ILocalizationService>();
        await menuService.InsertMenuItemAsync(new MenuItem
        {
            MenuId = menu.Id,
            MenuItemType = MenuItemType.CustomUrl,
            Title = await localizationService.GetResourceAsync("Order.CheckOrderStatus"),
            Url = url,
            Published = true
        });
    }

    private static async Task<string> GetValidatedUrlAsync(int storeId = 0, string routeName = null, object routeValues = null)
    {
        var storeService = EngineContext.Current.Resolve<IStoreService>();
        var storeContext = EngineContext.Current.Resolve<IStoreContext>();
        var urlHelper = EngineContext.Current.Resolve<INopUrlHelper>();
        var logger = EngineContext.Current.Resolve<ILogger>();
        try
        {
            var currentStore = await storeService.GetStoreByIdAsync(storeId)
                ?? await storeContext.GetCurrentStoreAsync()
                ?? throw new Exception("Admin.Catalog.Attributes.ProductAttributes.Values.SystemOperationError");
            if (string.IsNullOrEmpty(currentStore.Url))
                throw new Exception("Plugins.Misc.CheckOrderStatus.Configuration.ErrorUrlWithoutStore");
            var relativeUrl = urlHelper.RouteUrl(routeName, routeValues);
            if (string.IsNullOrEmpty(relativeUrl))
                throw new Exception("Admin.Catalog.Attributes.ProductAttributes.Values.Fields.PredefinedValues.ErrorInvalidValue");
            return new Uri(new Uri(currentStore.Url), relativeUrl).AbsoluteUri;
        }
        catch (Exception ex)
        {
            await logger.WarningAsync($"Error generating URL for '{routeName}' in store {storeId}.", ex);
            return string.Empty;
        }
    }

    #endregion
}
