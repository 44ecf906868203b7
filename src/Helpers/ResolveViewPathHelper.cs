/*
 * Turns a view name into the path of the view file to render, appending ".cshtml" when needed. The
 * result is cached under a key built from the working theme name and the file name. On a cache
 * miss it checks four locations in order and returns the first file that exists. The last location
 * is returned even if no file exists there. Services come from EngineContext because these are
 * static methods.
 */
using MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure.Cache;
using Nop.Core.Caching;
using Nop.Core.Infrastructure;
using Nop.Services.Themes;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Helpers;

/// <summary>
/// Resolve view path
/// </summary>
public class ResolveViewPathHelper
{
    /// <summary>
    /// 获得试图路径
    /// </summary>
    /// <param name="viewname"></param>
    /// <returns></returns>
    public static async Task<string> GetViewPathAsync(string viewname)
    {
        //如果不是.cshtml后缀则补全
        if(!viewname.EndsWith(".cshtml", StringComparison.InvariantCultureIgnoreCase))
            viewname += ".cshtml";
         
        return await GetThemesPathAsync(viewname);
    }

    /// <summary>
    /// 获得当前模板路径,无则返回当前插件文件路径
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static async Task<string> GetThemesPathAsync(string file)
    {
        //注入
        var themeContext = EngineContext.Current.Resolve<IThemeContext>();
        var currentThemeName = await themeContext.GetWorkingThemeNameAsync();
        var cacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();

        // For example, theme "Blue" and "CheckOrderStatus.cshtml" fill the template as
        // "MelveVo.Themes_Path-Blue-CheckOrderStatus.cshtml".
        var cacheKey = cacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.THEMES_PATH_CacheKey, currentThemeName, file);

        // The probing runs only on a cache miss, so a view file added later is not picked up until
        // this entry leaves the cache.
        return await cacheManager.GetAsync(cacheKey, () =>
        {
            //注入
            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();

            // The first candidate is the site's theme folder, which lets a theme override the
            // plugin's own view.
            var resultViewpath = $"Themes/{currentThemeName}/{file}";
            //replace-themes-to-show-a-specific-page-if-one-exists
            if (!fileProvider.FileExists(fileProvider.MapPath(resultViewpath)))
            {
                resultViewpath = PluginLog.ThemePath + file;
                if (!fileProvider.FileExists(fileProvider.MapPath(resultViewpath)))
                {
                    // If the file is missing here as well, the plugin's plain Views folder is used
                    // without checking that the file exists.
                    resultViewpath = PluginLog.Folder + $"/Themes/{currentThemeName}/Views/{file}";
                    if (!fileProvider.FileExists(fileProvider.MapPath(resultViewpath)))
                         resultViewpath = PluginLog.Folder + $"/Views/{file}";
                }
            }
            return resultViewpath;
        });

        
    }
}
