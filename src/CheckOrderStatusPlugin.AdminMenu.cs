/*
 * Adds the plug-in's configuration item to the admin menu tree under a group node named MelveVo,
 * creating that group when the tree lacks it. The permission and localization services come from
 * EngineContext.Current, and the method returns without touching the tree when the current user
 * may not manage settings. After adding, the group's children are re-sorted by title.
 */
using MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure.Cache;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Web.Framework.Infrastructure;
using Nop.Web.Framework.Menu;


namespace MelveVo.Plugin.Misc.CheckOrderStatus
{
    /// <summary>
    /// CheckOrderStatusPlugin
    /// </summary>
    public partial class CheckOrderStatusPlugin : BasePlugin, IMiscPlugin, IWidgetPlugin, IAdminMenuPlugin
    {
        #region Methods
        /// <summary>
        /// Manage site map
        /// </summary>
        /// <param name="rootNode">Root node of the site map</param>
        public async Task ManageSiteMapAsync(SiteMapNode rootNode)
        {
            var permissionService = EngineContext.Current.Resolve<IPermissionService>();
            if (!await permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return;

            var ls = EngineContext.Current.Resolve<ILocalizationService>();

            // The group is found by system name, so another node already added with that system
            // name is reused instead of a second group being made.
            var companyNode = rootNode.ChildNodes.FirstOrDefault(x => x.SystemName == CheckOrderStatusDefaults.MenuName);
            if (companyNode == null)
            {
                companyNode = new SiteMapNode
                {
                    Title = CheckOrderStatusDefaults.MenuName,
                    ControllerName = "",
                    ActionName = "",
                    Visible = true,
                    RouteValues = new RouteValueDictionary { { "area", null } },
                    SystemName = CheckOrderStatusDefaults.MenuName,
                    IconClass = CheckOrderStatusDefaults.MenuIcon
                };
                rootNode.ChildNodes.Add(companyNode);
            }

            var cpNode = new SiteMapNode()
            {
                Title = await ls.GetResourceAsync(CheckOrderStatusDefaults.LocalesMenuTitle),
                ControllerName = "",
                ActionName = "",
                Url = CheckOrderStatusDefaults.ConfigurationPagePath,
                Visible = true,
                RouteValues = new RouteValueDictionary { { "area", null } },
                SystemName = CheckOrderStatusDefaults.MenuName + ".Configure",
                IconClass = CheckOrderStatusDefaults.ConfigurationMenuIcon
            };
            companyNode.ChildNodes.Add(cpNode);

            // Replaces the child list with a new one sorted by title under the current culture,
            // e.g. "Check order status" lands ahead of a sibling titled "Zones".
            companyNode.ChildNodes = companyNode.ChildNodes.OrderBy(p => p.Title).ToList();
        }

        #endregion
    }
}
