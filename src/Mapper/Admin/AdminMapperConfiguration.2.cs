/*
 * Registers two AutoMapper maps between the plugin settings and the admin configuration model, one
 * for each direction. Mapping settings to the model skips the store URL, registration flag,
 * message template id, per-store override flags and active store scope, so those keep their
 * defaults and must be set after mapping. Mapping the model back to settings skips Version, so a
 * mapped settings object keeps its own Version. Order returns 0 to place this profile among
 * ordered mapper profiles.
 */
using AutoMapper;
using MelveVo.Plugin.Misc.CheckOrderStatus.Models.Admin;
using Nop.Core.Infrastructure.Mapper;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Mapper.Admin;

/// <summary>
/// AutoMapper configuration for admin models
/// </summary>
public class AdminMapperConfiguration : Profile, IOrderedMapperProfile
{
    #region Ctor
    public AdminMapperConfiguration()
    {
        //settings to model
        CreateMap<CheckOrderStatusSettings, ConfigureModel>()
            .ForMember(dest => dest.StoreUrl, mo => mo.Ignore())
            .ForMember(dest => dest.IsRegisted, mo => mo.Ignore())
            .ForMember(dest => dest.MessageTemplateId, mo => mo.Ignore())
            .ForMember(dest => dest.Enabled_OverrideForStore, mo => mo.Ignore())
            .ForMember(dest => dest.IncludeInTopMenu_OverrideForStore, mo => mo.Ignore())
            .ForMember(dest => dest.IncludeInFooterColumn1_OverrideForStore, mo => mo.Ignore())
            .ForMember(dest => dest.IncludeInFooterColumn2_OverrideForStore, mo => mo.Ignore())
            .ForMember(dest => dest.IncludeInFooterColumn3_OverrideForStore, mo => mo.Ignore())
            .ForMember(dest => dest.ShowCaptcha_OverrideForStore, mo => mo.Ignore())
            .ForMember(dest => dest.SimpleModeForRegisteredCustomers_OverrideForStore, mo => mo.Ignore())
            .ForMember(dest => dest.CheckedWidgetZones_OverrideForStore, mo => mo.Ignore())
            .ForMember(dest => dest.ActiveStoreScopeConfiguration, mo => mo.Ignore());
        //model to settings
        CreateMap<ConfigureModel, CheckOrderStatusSettings>()
            .ForMember(dest => dest.Version, mo => mo.Ignore());
    }
    #endregion

    #region Properties

    /// <summary>
    /// Order of this mapper implementation
    /// </summary>
    public int Order => 0;

    #endregion
}
