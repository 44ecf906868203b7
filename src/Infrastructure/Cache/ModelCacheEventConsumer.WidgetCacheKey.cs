/*
 * Builds the widget cache key from a fixed pattern and gives the settings pattern key as its
 * prefix, so both travel together in one CacheKey.
 */
using Nop.Core.Caching;
using Nop.Services.Configuration;
using Nop.Services.Events;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Infrastructure.Cache
{
    public partial class ModelCacheEventConsumer
    {
        public const string CHECKORDERSTATUS_PATTERN_KEY = "melvevo.checkorderstatus.widget";
        #region Property

        //pattern Key
        public static CacheKey CHECKORDERSTATUS_WIDGET_PATTERN_KEY_CacheKey => new CacheKey(CHECKORDERSTATUS_PATTERN_KEY, ISettingService.SETTINGS_PATTERN_KEY);

        #endregion
    }
}
