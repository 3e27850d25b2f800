/*
 * Binds the shared security manager base class to the MySQL tool-window id.
 */
using Devart.SytaTor.Security;
using Devart.Shell;

namespace Devart.SytaTor.SecurityManager.MySql
{
    public class MySqlSecurityManagerWrapper : Security.SecurityManager
    {
        public MySqlSecurityManagerWrapper()
            : base(Constants.MySqlSecurityManagerToolWindowGuid)
        {
        }
    }
}
