/*
 * Builds the help lookup tables for the MySQL user editor pages once, when the type is first used,
 * and registers them. Each page key maps to a numeric help id and to a web topic name. Because the
 * class has an explicit static constructor, the first read of any page-key field triggers the
 * registration.
 */
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;

namespace MySqlSecurityManagerInternals
{
    internal sealed class MySqlSecurityHelpKeywords
    {
        /// <summary>
        /// Static field initializers run before this body, so the page keys below are already set
        /// here although they are declared later. The tables are registered in every IDE type
        /// except Remote; in the Remote IDE nothing is registered.
        /// </summary>
        static MySqlSecurityHelpKeywords()
        {
            if (ServiceManager.Shell.IdeType == IdeType.Remote) return;
            // Hashtable.Add throws on a repeated key, so each page key may appear only once. An
            // exception here surfaces as a TypeInitializationException on first use of the class.
            Hashtable keywordTable = new Hashtable();
            
            keywordTable.Add(UserGeneralPage, 277);
            keywordTable.Add(UserSslPage, 278);
            keywordTable.Add(UserSystemPrivilegesPage, 279);
            keywordTable.Add(UserRolesPage, 564);
            keywordTable.Add(UserObjectPrivilegesPage, 280);
            keywordTable.Add(UserProxyPrivilegePage, 281);
            
            CommonHelpKeywords.AddKeywordTable(keywordTable);

            // The Remote early return comes before both steps, so the web table is skipped there
            // as well.
            AddWebKeywords();
        }

        private static void AddWebKeywords()
        {
            // UserRolePage has no numeric id in the first table and maps to the shared
            // TopicNotFound keyword here. A duplicate key in this initializer also throws.
            Dictionary<string, string> keywords = new Dictionary<string, string>
            {
                {UserGeneralPage, "General_Security_Manager"},
                {UserSslPage, "SSL_Security_Manager"},
                {UserSystemPrivilegesPage, "Global_Privileges_Security_Manager"},
                {UserRolePage, CommonHelpKeywords.TopicNotFound},
                {UserRolesPage, "Roles_Security_Manager"},
                {UserObjectPrivilegesPage, "Object_Privileges_Security_Manager"},
                {UserProxyPrivilegePage, "Proxy_Security_Manager"}
            };

            CommonHelpKeywords.AddWebKeywordTable(keywords);
        }

        /// <summary>
        /// These strings are the keys by which both help tables are indexed.
        /// </summary>
        public static readonly string UserGeneralPage = "Devart.SytaTor.MySql.UserGeneralPage";
        public static readonly string UserSslPage = "Devart.SytaTor.MySql.UserSslPage";
        public static readonly string UserSystemPrivilegesPage = "Devart.SytaTor.MySql.UserSystemPrivilegesPage";
        public static readonly string UserRolePage = "Devart.SytaTor.MySql.UserRolePage";
        public static readonly string UserRolesPage = "Devart.SytaTor.MySql.UserRolesPage";
        public static readonly string UserUsersPage = "Devart.SytaTor.MySql.UserUsersPage";
        public static readonly string UserObjectPrivilegesPage = "Devart.SytaTor.MySql.UserObjectPrivilegesPage";
        public static readonly string UserProxyPrivilegePage = "Devart.SytaTor.MySql.UserProxyPrivilegePage";
    }
}
