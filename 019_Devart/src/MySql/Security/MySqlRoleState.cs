/*
 * Tracks how much of one fixed privilege bundle a principal holds. The bundle is given at
 * construction. Refresh recomputes the assigned subset and the isOn flag, either from a single
 * user's SystemPrivileges or from the members of a group. IsFullOn compares the subset's size with
 * the bundle's size, and IsPartly returns the flag; a view turns the two into a three-state check
 * box.
 */
#region #using Directives

using Wintellect.PowerCollections;
using Devart.SytaTor.Security;
using System.Windows.Forms;

#endregion #using Directives

namespace MySql.Security
{
    public class MySqlRoleState : PrivilegeBase
    {
        private Set<string> allPrivilegesAssigned = new Set<string>();
        private bool isOn = false;
        private Set<string> allPrivileges;

        public MySqlRoleState(string name, Set<string> allPrivileges)
            : base(name)
        {
            this.allPrivileges = allPrivileges;
        }

        public bool IsPartly()
        {
            return isOn;
        }

        public bool IsFullOn()
        {
            return this.allPrivilegesAssigned.Count == allPrivileges.Count;
        }

        public Set<string> AssignedPrivileges
        {
            get { return this.allPrivilegesAssigned; }
        }

        public Set<string> AllPrivileges
        {
            get { return this.allPrivileges; }
        }

        public void Refresh(IDbPrincipal user)
        {
            allPrivilegesAssigned.Clear();
            allPrivilegesAssigned.AddMany(allPrivileges);
            DbPrincipalGroup group = user as DbPrincipalGroup;
            if (group != null)
            {
                isOn = false;
                // Assigned shrinks only at the first member who lacks part of the bundle. For
                // example, take the bundle {RELOAD, SUPER}, member A holding both and member B
                // holding only RELOAD. A sets isOn. B cuts assigned to {RELOAD}, and the loop
                // breaks with IsPartly true and IsFullOn false. With no members, assigned stays
                // full, so IsFullOn is true.
                foreach (IDbPrincipal obj in group.Users)
                {
                    DbPrincipal groupUser = (DbPrincipal)obj;
                    var groupUserPrivilegesAssigned = GetPrivilegesSet(groupUser.SystemPrivileges);
                    var userPrivileges = groupUserPrivilegesAssigned.Intersection(this.allPrivileges);
                    this.isOn |= userPrivileges.Count == allPrivileges.Count;
                    if (IsFullOn())
                        allPrivilegesAssigned.IntersectionWith(userPrivileges);
                    if (IsPartly() && !IsFullOn())
                        break;
                }
            }
            else
            {
                // For a single user isOn equals IsFullOn, so such a user never yields the partly
                // state.
                allPrivilegesAssigned.IntersectionWith(GetPrivilegesSet(user.SystemPrivileges));
                this.isOn = IsFullOn();
            }
        }

        private Set<string> GetPrivilegesSet(PrivilegeCollection privileges)
        {
            Set<string> result = new Set<string>();

            foreach (PrivilegeBase privilege in privileges)
                result.Add(privilege.Name);

            return result;
        }

    }
}
