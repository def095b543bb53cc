/*
 * Holds one power scheme's name and GUID; Set asks PowerSchemeHelper to activate that GUID and
 * stores the success flag in IsActive.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace PowerSwitch
{
    public class PowerPlanInfo
    {
        public string FriendlyName;
        public Guid SchemeGuid;
        public bool IsActive;
        public object Tag;

        public bool Set()
        {
            IsActive = PowerSchemeHelper.SetPowerScheme(SchemeGuid);
            return IsActive;
        }
    };
}
