using Nop.Core.Caching;
using Nop.Services.Configuration;
using Nop.Services.Events;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure.Cache
{
    public class ModelCacheEventConsumer
    {
        //models
        public const string THEMES_PATH = "MelveVo.Themes_Path-{0}-{1}";




        public const string CHECKORDERSTATUS_PATTERN_KEY = "melvevo.checkorderstatus.widget";
        #region Property

        public static CacheKey THEMES_PATH_CacheKey => new CacheKey(THEMES_PATH);
        //pattern Key
        public static CacheKey CHECKORDERSTATUS_WIDGET_PATTERN_KEY_CacheKey => new CacheKey(CHECKORDERSTATUS_PATTERN_KEY, ISettingService.SETTINGS_PATTERN_KEY);

        #endregion
    }
}
