using Nop.Core.Configuration;

namespace MelveVo.Plugin.Misc.CheckOrderStatus
{
    /// <summary>
    /// Settings
    /// </summary>
    public partial class CheckOrderStatusSettings : ISettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether to 'Include in top menu'?
        /// </summary>
        public bool IncludeInTopMenu { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to 'Include in footer column 1'?
        /// </summary>
        public bool IncludeInFooterColumn1 { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to 'Include in footer column 2'?
        /// </summary>
        public bool IncludeInFooterColumn2 { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to 'Include in footer column 3'?
        /// </summary>
        public bool IncludeInFooterColumn3 { get; set; }

        public bool SimpleModeForRegisteredCustomers { get; set; }
    }
}
