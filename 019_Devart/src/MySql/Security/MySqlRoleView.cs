/*
 * Shows one predefined role as a grid row whose check box reflects and changes the principal's
 * privileges. The getter reads the MySqlRoleState, and the setter hands the change to the
 * strategy, which applies it to the principal.
 */
#region #using Directives

using System.Windows.Forms;
using System.Drawing.Design;
using Devart.Shell;
using DevExpress.XtraBars;

using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Security;
using System.Runtime;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using Devart.SytaTor.Interfaces;

#endregion #using Directives

namespace MySql.Security
{
    class MySqlRoleView : PrivilegeView
    {
        private MySqlRoleStrategy strategy;
        private MySqlRoleState role;

        public MySqlRoleView(MySqlRoleState role, MySqlRoleStrategy strategy)
            : base(role, (PrivilegeCollection)null)
        {
            this.role = role;
            this.strategy = strategy;
        }

        public override CheckState CheckState
        {
            get
            {
                // Full takes precedence: Checked when every bundle privilege is held,
                // Indeterminate when only the partly flag is set.
                if (role.IsFullOn())
                    return CheckState.Checked;
                else if (role.IsPartly())
                    return CheckState.Indeterminate;
                else
                    return CheckState.Unchecked;
            }
            set
            {
                // Any value other than Checked, including Indeterminate, revokes the role.
                if (value == CheckState.Checked)
                    strategy.GrantRole(this.role);
                else
                    strategy.RevokeRole(this.role);
            }
        }

        public override bool Enabled
        {
            get
            {
                // The row is disabled when other fully granted roles already cover every one of
                // its privileges.
                return !strategy.GetIsRoleDependent(this.role);
            }
        }
    }
}
