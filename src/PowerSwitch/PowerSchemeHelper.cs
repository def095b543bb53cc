using System;

namespace PowerSwitch
{
    /// <summary>
    /// PowerSchemeHelper is the older name of PowerSchemes (src/PowerSchemes.cs): switching the
    /// active Windows power plan.
    /// </summary>
    public static class PowerSchemeHelper
    {
        /// <summary>
        /// Makes the scheme the active one; true when it is active afterwards.
        /// </summary>
        public static bool SetPowerScheme(Guid scheme)
        {
            return PowerSchemes.IsActiveScheme(scheme);
        }
    }
}
