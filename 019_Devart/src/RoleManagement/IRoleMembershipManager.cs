/*
 * Grants, revokes, syncs and dependency-checks role memberships described by RoleGrantInfo.
 */
namespace RoleManagement
{
	interface IRoleMembershipManager
	{
		void GrantRole(RoleGrantInfo items);
		void RevokeRole(RoleGrantInfo items);
		void UpdateRoleStateFromUser(RoleGrantInfo items);
		bool GetIsRoleDependent(RoleGrantInfo items);
	}
}
