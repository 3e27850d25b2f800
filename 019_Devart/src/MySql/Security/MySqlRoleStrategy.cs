/*
 * Declares the operations a role check box hands off: grant, revoke, refresh state, and test
 * dependency.
 */
using Wintellect.PowerCollections;
using Devart.SytaTor.Security;
using System.Windows.Forms;

namespace MySql.Security
{
    interface MySqlRoleStrategy
    {
        void GrantRole(MySqlRoleState state);
        void RevokeRole(MySqlRoleState state);
        void UpdateRoleStateFromUser(MySqlRoleState state);
        bool GetIsRoleDependent(MySqlRoleState state);
    }
}
