/*
 * Fixes each license state to an explicit integer; no member has the value 2.
 */
namespace MelveVo.Plugin.Misc.CheckOrderStatus
{
    public enum LicenseStatus
    {
        Unregistered = 0,
        Registered = 1,
        Expired = 3,
        BadProof = 4,
        BadSerialNumber = 5,
        Development = 6,

        ContactToSupport = 7,
        TrialExpired = 8
    }
}
