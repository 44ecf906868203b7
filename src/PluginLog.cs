/*
 * Holds name constants shared across the plugin. Each property has an expression body, so
 * interpolated values are rebuilt on every read.
 */
namespace MelveVo.Plugin.Misc.CheckOrderStatus
{
    public static class PluginLog
    {
        public static string SystemName => "MelveVo.Misc.CheckOrderStatus";
        /// <summary>
        /// Both handlers in EntityTokensAddedEventConsumer use this as the message-token key, so
        /// templates refer to it by this name.
        /// </summary>
        public static string SystemName2 => "ZENDATRACheckOrderStatus.Token";
        public static string SystemName2All => $"CompanyEmployees.Get_all_available_{SystemName2}";
        public static string SystemName3 => "MelveVo.CheckOrderStatus - servicecode-";
        public static string Folder => "CheckOrderStatus";
        public static string ThemePath => $"{Infrastructure.PluginDefaults.PluginPath}Views/";
        public static DateTime NopCommerceReleaseDate => new DateTime(2026, 10, 27);
    }
}
