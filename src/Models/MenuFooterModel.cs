/*
 * Holds four independent settable flags for placement in the top menu and in each of three footer
 * columns.
 */
namespace MelveVo.Plugin.Misc.CheckOrderStatus.Models;

public record MenuFooterModel
{
    public bool IncludeInTopMenu { get; set; }

    public bool IncludeInFooterColumn1 { get; set; }

    public bool IncludeInFooterColumn2 { get; set; }

    public bool IncludeInFooterColumn3 { get; set; }
}
