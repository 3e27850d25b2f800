namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL security manager's display strings. The string table was not shipped: each key answers its
  /// own name.
  /// </summary>
  internal static class MySqlSecurityManagerRes
  {
    internal static string MySqlObjectPrivilegeEditorPage_lbUsers_Text
    {
      get { return "MySqlObjectPrivilegeEditorPage_lbUsers_Text"; }
    }

    internal static string MySqlProxyPrivilegesEditorPage_gcGrant_Caption
    {
      get { return "MySqlProxyPrivilegesEditorPage_gcGrant_Caption"; }
    }

    internal static string MySqlProxyPrivilegesEditorPage_gcUser_Caption
    {
      get { return "MySqlProxyPrivilegesEditorPage_gcUser_Caption"; }
    }

    internal static string MySqlRoleGeneralEditorPage_lblHost_Text
    {
      get { return "MySqlRoleGeneralEditorPage_lblHost_Text"; }
    }

    internal static string MySqlRoleGeneralEditorPage_lblName_Text
    {
      get { return "MySqlRoleGeneralEditorPage_lblName_Text"; }
    }

    internal static string MySqlRoleSecurityEditorControl_tpObject_Text
    {
      get { return "MySqlRoleSecurityEditorControl_tpObject_Text"; }
    }

    internal static string MySqlRoleSecurityEditorControl_tpRoles_Text
    {
      get { return "MySqlRoleSecurityEditorControl_tpRoles_Text"; }
    }

    internal static string MySqlRoleSecurityEditorControl_tpSystem_Text
    {
      get { return "MySqlRoleSecurityEditorControl_tpSystem_Text"; }
    }

    internal static string MySqlRoleSecurityEditorControl_tpUsersDb_Text
    {
      get { return "MySqlRoleSecurityEditorControl_tpUsersDb_Text"; }
    }

    internal static string MySqlRolesEditorPage_colDefault_ColumnName
    {
      get { return "MySqlRolesEditorPage_colDefault_ColumnName"; }
    }

    internal static string MySqlRolesEditorPage_lbRoleHelpMessage_Text
    {
      get { return "MySqlRolesEditorPage_lbRoleHelpMessage_Text"; }
    }

    internal static string MySqlSecurityManagerControl_btGroupByHost_Caption
    {
      get { return "MySqlSecurityManagerControl_btGroupByHost_Caption"; }
    }

    internal static string MySqlSecurityManagerControl_btGroupByHost_Hint
    {
      get { return "MySqlSecurityManagerControl_btGroupByHost_Hint"; }
    }

    internal static string MySqlSystemPrivilegeEditorPage_chkWithGrantOptions_Text
    {
      get { return "MySqlSystemPrivilegeEditorPage_chkWithGrantOptions_Text"; }
    }

    internal static string MySqlUserCollectionViewer_colHost_Caption
    {
      get { return "MySqlUserCollectionViewer_colHost_Caption"; }
    }

    internal static string MySqlUserCollectionViewer_colMaxConnections_Caption
    {
      get { return "MySqlUserCollectionViewer_colMaxConnections_Caption"; }
    }

    internal static string MySqlUserCollectionViewer_colMaxQueries_Caption
    {
      get { return "MySqlUserCollectionViewer_colMaxQueries_Caption"; }
    }

    internal static string MySqlUserCollectionViewer_colMaxUpdates_Caption
    {
      get { return "MySqlUserCollectionViewer_colMaxUpdates_Caption"; }
    }

    internal static string MySqlUserCollectionViewer_colWithGrantOptions_Caption
    {
      get { return "MySqlUserCollectionViewer_colWithGrantOptions_Caption"; }
    }

    internal static string MySqlUserEditorPage_gbPasswordExpire_Text
    {
      get { return "MySqlUserEditorPage_gbPasswordExpire_Text"; }
    }

    internal static string MySqlUserEditorPage_lbAccountLock_Text
    {
      get { return "MySqlUserEditorPage_lbAccountLock_Text"; }
    }

    internal static string MySqlUserEditorPage_lbAuthenticatedAs_Text
    {
      get { return "MySqlUserEditorPage_lbAuthenticatedAs_Text"; }
    }

    internal static string MySqlUserEditorPage_lbAuthenticationBy_Text
    {
      get { return "MySqlUserEditorPage_lbAuthenticationBy_Text"; }
    }

    internal static string MySqlUserEditorPage_lbExpireDate_Text
    {
      get { return "MySqlUserEditorPage_lbExpireDate_Text"; }
    }

    internal static string MySqlUserEditorPage_lbHost_Text
    {
      get { return "MySqlUserEditorPage_lbHost_Text"; }
    }

    internal static string MySqlUserEditorPage_lbMaxConnections_Text
    {
      get { return "MySqlUserEditorPage_lbMaxConnections_Text"; }
    }

    internal static string MySqlUserEditorPage_lbMaxQueries_Text
    {
      get { return "MySqlUserEditorPage_lbMaxQueries_Text"; }
    }

    internal static string MySqlUserEditorPage_lbMaxUpdates_Text
    {
      get { return "MySqlUserEditorPage_lbMaxUpdates_Text"; }
    }

    internal static string MySqlUserEditorPage_lbMaxUserConnections_Text
    {
      get { return "MySqlUserEditorPage_lbMaxUserConnections_Text"; }
    }

    internal static string MySqlUserEditorPage_rbInterval_Text
    {
      get { return "MySqlUserEditorPage_rbInterval_Text"; }
    }

    internal static string MySqlUserEditorPage_rbNever_Text
    {
      get { return "MySqlUserEditorPage_rbNever_Text"; }
    }

    internal static string MySqlUserSSLEditorPage_lbAuthentication_Text
    {
      get { return "MySqlUserSSLEditorPage_lbAuthentication_Text"; }
    }

    internal static string MySqlUserSSLEditorPage_lbCipher_Text
    {
      get { return "MySqlUserSSLEditorPage_lbCipher_Text"; }
    }

    internal static string MySqlUserSSLEditorPage_lbIssuer_Text
    {
      get { return "MySqlUserSSLEditorPage_lbIssuer_Text"; }
    }

    internal static string MySqlUserSSLEditorPage_lbSubject_Text
    {
      get { return "MySqlUserSSLEditorPage_lbSubject_Text"; }
    }

    internal static string MySqlUserSecurityEditorControl_tpObject_Text
    {
      get { return "MySqlUserSecurityEditorControl_tpObject_Text"; }
    }

    internal static string MySqlUserSecurityEditorControl_tpProxy_Text
    {
      get { return "MySqlUserSecurityEditorControl_tpProxy_Text"; }
    }

    internal static string MySqlUserSecurityEditorControl_tpRolesDb_Text
    {
      get { return "MySqlUserSecurityEditorControl_tpRolesDb_Text"; }
    }

    internal static string MySqlUserSecurityEditorControl_tpSSL_Text
    {
      get { return "MySqlUserSecurityEditorControl_tpSSL_Text"; }
    }

    internal static string MySqlUserSecurityEditorControl_tpSystem_Text
    {
      get { return "MySqlUserSecurityEditorControl_tpSystem_Text"; }
    }

    internal static string MySqlUserSecurityEditorControl_tpUsersDb_Text
    {
      get { return "MySqlUserSecurityEditorControl_tpUsersDb_Text"; }
    }

    internal static string MySqlUserSecurityEditorControl_tpVirtualRoles_Text
    {
      get { return "MySqlUserSecurityEditorControl_tpVirtualRoles_Text"; }
    }

    internal static string MySqlVirtualRolesEditorPage_lbRoleHelpMessage_Text
    {
      get { return "MySqlVirtualRolesEditorPage_lbRoleHelpMessage_Text"; }
    }
  }
}
