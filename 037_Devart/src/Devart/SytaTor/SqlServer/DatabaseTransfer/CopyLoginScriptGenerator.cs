/*
 * Builds one SQL script that recreates selected source-server logins under their destination
 * names. It uses the SQL provider's schema comparison service, with server objects compared and
 * dependency analysis switched off. It loads every login of the source connection and skips those
 * not listed in info.Logins. For each listed login it asks the service for an alter script that
 * compares the renamed login against a type-shifted clone, or against nothing. A disabled login
 * then gets a second script comparing it with an enabled clone.
 */
using System.Collections.Generic;
using System.Text;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    internal static class CopyLoginScriptGenerator
    {
        public static string GetScript(TransferDatabasesInfo info)
        {
            var container = ServiceManager.GetContainer(Constants.SqlProviderId);

            var compareService = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IComparisonService>();

            var compareOptions = compareService.Container.Resolve<ISchemaComparisonOptions>();
            compareOptions.SetValue("CompareServerObjects", true);
            compareOptions.SetValue("DisableDependencyAnalysis", true);
            compareOptions.SetValue("ExcludeDependencies", true);
            compareOptions.SetValue("PureScript", true);
            compareOptions.SetValue("ExecuteAsSingleTransaction", false);
            compareOptions.SetValue("UseSchemaNamePrefix", true);
            compareOptions.SetValue("GenerateScriptHeader", false);
            compareOptions.SetValue("CheckInconsistency", false);
            compareOptions.SetValue("IgnoreQuotedIdentifierAndANSINulls", true);

            // Loads the full login list of the source server; CreateChildren must run before the
            // loop, or there is nothing to enumerate.
            var logins = new SqlSecurity(container, info.SourceConnection, info.SourceConnection.ServerInformation).ServerSecurity.Logins;
            logins.CreateChildren(null, null, true, SchemaType.Actual, null);

            StringBuilder builder = new StringBuilder();

            var currentList = new List<IDbObject>();
            var alterList = new List<IDbObject>();

            foreach (SqlLogin login in logins)
            {
                // Find returns the first entry with a matching source name, so a duplicate entry
                // in info.Logins is ignored; a null result skips the login.
                var li = info.Logins.Find(tli => tli.SourceName == login.Name);
                if (li != null)
                {
                    // The clone is taken before the rename on the next lines, so it keeps the
                    // source name.
                    var loginClone = login.Clone() as SqlLogin;
                    login.Describe(new[] { "ServerPrivileges" }, true, null);

                    if (li.IsDestNameExistsInTarget)
                    {
                        // The clone's type is set to the previous enum value, or to WindowsUser
                        // when that would go below zero, so it differs from the current login in
                        // type.
                        int i = (int)loginClone.LoginType;
                        i--;
                        if (i < 0)
                        {
                            i = (int)SqlLoginType.WindowsUser;
                        }

                        loginClone.LoginType = (SqlLoginType)i;
                        alterList.Add(loginClone);
                    }

                    login.Name = li.DestinationName;
                    currentList.Add(login);

                    // When alterList is empty the renamed login has no counterpart in the
                    // comparison.
                    builder.AppendLine(compareService.GetAlterScript(currentList, alterList, compareOptions, true, false, true));

                    if (!login.IsEnabled)
                    {
                        // This clone carries the destination name and IsEnabled set to true, so
                        // the two objects differ only in the enabled state.
                        loginClone = login.Clone() as SqlLogin;
                        loginClone.IsEnabled = true;
                        builder.AppendLine(compareService.GetAlterScript(new List<IDbObject> { login }, new List<IDbObject> { loginClone }, compareOptions, true, false, true));
                    }

                    // Both lists are cleared so the next login's script covers only that login.
                    alterList.Clear();
                    currentList.Clear();
                }
            }

            return builder.ToString();
        }
    }
}
