namespace Devart.SytaTor.Security.UI.MySql
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Internal supplement interface.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Roles")]
    internal interface IRoleGrantor
    {
        /// <summary>
        /// For the internal use in "SytaTor MySql Security".
        /// </summary>
        void GrantRole(zIX role);

        /// <summary>
        /// For the internal use in "SytaTor MySql Security".
        /// </summary>
        void RevokeRole(zIX role);

        /// <summary>
        /// For the internal use in "SytaTor MySql Security".
        /// </summary>
        void UpdateRoleStateFromUser(zIX role);

        /// <summary>
        /// For the internal use in "SytaTor MySql Security".
        /// </summary>
        bool GetIsRoleDependent(zIX role);
    }
}
