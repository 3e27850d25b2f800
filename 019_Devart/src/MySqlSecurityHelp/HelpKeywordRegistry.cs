/*
 * Registers help keywords for six user-editing pages with the shell's help system when any static
 * field of the type is first read. The static constructor sets each page's keyword string. Then,
 * only when the shell reports a standalone IDE, it adds one table mapping each keyword to a
 * numeric help id and a second mapping the same keywords to web topic names. In any other IDE mode
 * the keyword strings are still set but nothing is registered.
 */
namespace MySqlSecurityHelp
{
    internal sealed class HelpKeywordRegistry
    {
        public static readonly string GeneralPage;
        public static readonly string SslPage;
        public static readonly string SystemPrivilegesPage;
        public static readonly string RolesPage;
        public static readonly string ObjectPrivilegesPage;
        public static readonly string ProxyPrivilegePage;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static HelpKeywordRegistry()
        {
            GeneralPage = "Devart.SytaTor.MySql.UserGeneralPage";
            SslPage = "Devart.SytaTor.MySql.UserSslPage";
            SystemPrivilegesPage = "Devart.SytaTor.MySql.UserSystemPrivilegesPage";
            RolesPage = "Devart.SytaTor.MySql.UserRolesPage";
            ObjectPrivilegesPage = "Devart.SytaTor.MySql.UserObjectPrivilegesPage";
            ProxyPrivilegePage = "Devart.SytaTor.MySql.UserProxyPrivilegePage";
            // The shell is read inside the type initializer, so if this access throws, the
            // exception surfaces as a TypeInitializationException and the type stays unusable for
            // the rest of the process.
            if (Devart.Shell.ServiceManager.Shell.IdeType == Devart.Shell.IdeType.Standalone)
            {
                // Hashtable.Add throws ArgumentException on a duplicate key, so the six keyword
                // strings must stay distinct.
                System.Collections.Hashtable keywordTable = new System.Collections.Hashtable();
                keywordTable.Add(GeneralPage, 0x115);
                keywordTable.Add(SslPage, 0x116);
                keywordTable.Add(SystemPrivilegesPage, 0x117);
                keywordTable.Add(RolesPage, 0x234);
                keywordTable.Add(ObjectPrivilegesPage, 280);
                keywordTable.Add(ProxyPrivilegePage, 0x119);
                Devart.Shell.Common.CommonHelpKeywords.AddKeywordTable(keywordTable);
                // This call must come after the field assignments above, because the web table is
                // keyed by those same fields and a null key would make Dictionary.Add throw.
                RegisterWebKeywords();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void RegisterWebKeywords()
        {
            // Uses the same six keys as the numeric table, so each page resolves in both tables.
            System.Collections.Generic.Dictionary<string, string> webKeywordTable = new System.Collections.Generic.Dictionary<string, string>();
            webKeywordTable.Add(GeneralPage, "General_Security_Manager");
            webKeywordTable.Add(SslPage, "SSL_Security_Manager");
            webKeywordTable.Add(SystemPrivilegesPage, "Global_Privileges_Security_Manager");
            webKeywordTable.Add(RolesPage, "Roles_Security_Manager");
            webKeywordTable.Add(ObjectPrivilegesPage, "Object_Privileges_Security_Manager");
            webKeywordTable.Add(ProxyPrivilegePage, "Proxy_Security_Manager");
            Devart.Shell.Common.CommonHelpKeywords.AddWebKeywordTable(webKeywordTable);
        }
    }
}
