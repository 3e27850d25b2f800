using Devart.SytaTor.Security;

namespace Devart.SytaTor.SecurityManager.MySql
{
    /// <summary>
    /// Binds the shared security manager to the MySQL tool window id.
    /// </summary>
    public class MySqlSecurityManagerWrapper : Security.SecurityManager
    {
        public MySqlSecurityManagerWrapper()
            : base(Constants.MySqlSecurityManagerToolWindowGuid)
        {
        }
    }
}
