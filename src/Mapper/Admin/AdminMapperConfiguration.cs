/*
 * Defines the AutoMapper profile that converts the plugin's settings into the admin configuration
 * model and back, with each direction registered as its own map. Members not copied from the
 * settings object are marked as ignored.
 */
using MelveVo.Plugin.Misc.CheckOrderStatus.Models.Admin;
using Nop.Core.Infrastructure.Mapper;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Mapper.Admin
{
    /// <summary>
    /// AdminMapperConfiguration
    /// </summary>
    public class AdminMapperConfiguration : BaseMapperProfile
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public AdminMapperConfiguration()
        {
            // Each ignored model member, such as the store URL, license status, menu item ids and
            // per-store override flags, is left at its default by this map and passes AutoMapper's
            // unmapped-member validation.
            CreateMap<CheckOrderStatusSettings, ConfigureModel>()
                .ForMember(dest => dest.StoreUrl, mo => mo.Ignore())
                .ForMember(dest => dest.LicenseStatus, mo => mo.Ignore())
                .ForMember(dest => dest.MessageTemplateId, mo => mo.Ignore())
                .ForMember(dest => dest.Enabled_OverrideForStore, mo => mo.Ignore())
                .ForMember(dest => dest.IncludeInTopMenu, mo => mo.Ignore())
                .ForMember(dest => dest.IncludeInFooterColumn1, mo => mo.Ignore())
                .ForMember(dest => dest.IncludeInFooterColumn2, mo => mo.Ignore())
                .ForMember(dest => dest.IncludeInFooterColumn3, mo => mo.Ignore())
                .ForMember(dest => dest.TopMenuItemId, mo => mo.Ignore())
                .ForMember(dest => dest.FooterColumn1MenuItemId, mo => mo.Ignore())
                .ForMember(dest => dest.FooterColumn2MenuItemId, mo => mo.Ignore())
                .ForMember(dest => dest.FooterColumn3MenuItemId, mo => mo.Ignore())
                .ForMember(dest => dest.ShowCaptcha_OverrideForStore, mo => mo.Ignore())
                .ForMember(dest => dest.CheckedWidgetZones_OverrideForStore, mo => mo.Ignore())
                .ForMember(dest => dest.ActiveStoreScopeConfiguration, mo => mo.Ignore());

            // Version is ignored, so mapping a model onto an existing settings instance keeps that
            // instance's Version unchanged.
            CreateMap<ConfigureModel, CheckOrderStatusSettings>()
                .ForMember(dest => dest.Version, mo => mo.Ignore());
        }
    }
}
