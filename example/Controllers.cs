// Example host: its own pages, the public home page and the admin page that nopCommerce's admin
// area would show for this plug-in (plug-in row, admin menu, system warnings, message tokens).
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Stores;
using Nop.Services.Events;
using Nop.Services.Messages;
using Nop.Services.Plugins;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Models.Common;
using Nop.Web.Framework.Menu;

namespace Example.Controllers
{
    public class HomeController : Controller
    {
        public IActionResult Index() => View();
    }
}

namespace Example.Areas.Admin.Controllers
{
    /// <summary>
    /// Holds what the admin page shows: the descriptor, the plug-in instance, the menu tree the
    /// plug-in built, and the warnings and tokens that event consumers added.
    /// </summary>
    public record AdminPageModel(PluginDescriptor Descriptor, IPlugin Plugin, SiteMapNode SiteMap,
        IList<SystemWarningModel> Warnings, IList<string> AllowedTokens, IList<Token> StoreTokens);

    public class HomeController : BaseAdminController
    {
        private readonly PluginDescriptor _descriptor;
        private readonly IEventPublisher _eventPublisher;
        private readonly IStoreContext _storeContext;

        public HomeController(PluginDescriptor descriptor, IEventPublisher eventPublisher, IStoreContext storeContext)
        {
            _descriptor = descriptor;
            _eventPublisher = eventPublisher;
            _storeContext = storeContext;
        }

        public async Task<IActionResult> Index()
        {
            var plugin = _descriptor.Instance<IPlugin>(HttpContext.RequestServices);
            var siteMap = new SiteMapNode();
            // The menu tree starts empty and goes to the plug-in only while the descriptor is
            // marked installed and the plug-in implements the admin menu interface; otherwise the
            // page shows an empty tree.
            if (_descriptor.Installed && plugin is IAdminMenuPlugin menuPlugin)
                await menuPlugin.ManageSiteMapAsync(siteMap);

            // Each event object carries a collection that the consumers of that event add to while
            // PublishAsync runs, and the model reads these collections only after the awaits.
            var warnings = new SystemWarningCreatedEvent();
            await _eventPublisher.PublishAsync(warnings);
            var allowedTokens = new AdditionalTokensAddedEvent();
            await _eventPublisher.PublishAsync(allowedTokens);
            var storeTokens = new List<Token>();
            await _eventPublisher.PublishAsync(new EntityTokensAddedEvent<Store>(await _storeContext.GetCurrentStoreAsync(), storeTokens));

            return View(new AdminPageModel(_descriptor, plugin, siteMap, warnings.SystemWarnings, allowedTokens.AdditionalTokens, storeTokens));
        }

        [HttpPost]
        public async Task<IActionResult> Install()
        {
            // Installed is set only after InstallAsync completes, so a failed install leaves the
            // flag as it was; the redirect makes a page refresh repeat the GET instead of the
            // install.
            await _descriptor.Instance<IPlugin>(HttpContext.RequestServices).InstallAsync();
            _descriptor.Installed = true;
            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        public async Task<IActionResult> Uninstall()
        {
            // Same order as Install, so a failed uninstall keeps the plug-in marked installed.
            await _descriptor.Instance<IPlugin>(HttpContext.RequestServices).UninstallAsync();
            _descriptor.Installed = false;
            return RedirectToAction(nameof(Index));
        }
    }
}
