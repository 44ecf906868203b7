/*
 * Finds the Razor view file to render for a plugin view name, looking first in the working theme
 * and then in the plugin's own folders. GetViewPathAsync adds the .cshtml extension when it is
 * missing and passes the name to GetThemesPathAsync. That method caches the resolved path per
 * theme name and file name in the static cache.
 */
using Nop.Core.Caching;
using Nop.Core.Infrastructure;
using Nop.Web.Framework.Themes;
using MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure.Cache;
using MelveVo.Plugin.Misc.CheckOrderStatus.Logger;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Helpers
{
    public class ResolveViewPathHelper
    {

        public static async Task<string> GetViewPathAsync(string viewname)
        {
            // The check ignores case, so "checkorder" becomes "checkorder.cshtml" while "x.CSHTML"
            // is left unchanged.
            if (!viewname.EndsWith(".cshtml", StringComparison.InvariantCultureIgnoreCase))
                viewname = viewname + ".cshtml";

            return await GetThemesPathAsync(viewname);
        }

        public static async Task<string> GetThemesPathAsync(string file)
        {

            var themeContext = EngineContext.Current.Resolve<IThemeContext>();
            string currentThemeName = await themeContext.GetWorkingThemeNameAsync();
            var staticCacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();
            // The key includes the theme name, so switching themes resolves the path afresh, while
            // repeated calls for the same theme and file reuse the cached path without touching
            // the file system.
            var cacheKey = staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.THEMES_PATH_CacheKey, currentThemeName, file);
            return await staticCacheManager.GetAsync(cacheKey, () =>
            {

                var fileProvider = EngineContext.Current.Resolve<Nop.Core.Infrastructure.INopFileProvider>();

                // Lookup order: the theme's Views folder, then the CheckOrderStatusDefault
                // location, then the plugin folder's Content for this theme, and finally the
                // plugin folder's DefaultClean Content.
                var fileTheme = "Themes/" + currentThemeName + "/Views/" + file;
                if (!fileProvider.FileExists(fileProvider.MapPath(fileTheme)))
                {
                    fileTheme = PluginLog.CheckOrderStatusDefault + file;
                }

                if (!fileProvider.FileExists(fileProvider.MapPath(fileTheme)))
                {
                    fileTheme = PluginLog.Folder + "/Themes/" + currentThemeName + "/Content/" + file;
                    if (!fileProvider.FileExists(fileProvider.MapPath(fileTheme)))
                    {
                        // This last fallback is returned without checking that the file exists.
                        fileTheme = PluginLog.Folder + "/Themes/DefaultClean/Content/" + file;
                    }
                }
                return fileTheme;
            });
        }
    }
}
