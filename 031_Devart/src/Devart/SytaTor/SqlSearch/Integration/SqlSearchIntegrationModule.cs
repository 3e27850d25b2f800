using System.Runtime.CompilerServices;
using Devart.SytaTor.Integration;
using Devart.Shell;
using EnvDTE80;
using ProductDetails;

namespace Devart.SytaTor.SqlSearch.Integration
{
    /// <summary>
    /// SqlSearch integration module provider.
    /// </summary>
    public class SqlSearchIntegrationModule : IntegrationModuleBase
    {
        #region Overrides

        protected override bool MonitorConnections
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

        /// <summary>
        /// Builds the shell from the hosting environment's DTE2 object and a fresh ProductInfo, so
        /// links and titles come from that class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ShellBase CreateShell(IIntegratedServiceProvider serviceProvider)
        {
            DTE2 dte = serviceProvider.GetService<DTE2>();
            return new SqlSearchShell(new AddInInitParameters(new ProductInfo(), dte), serviceProvider);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void FillCommandMap(CommandMap commandMap)
        {
            // Maps the object search command id to the search command in the SqlSearchAddin group;
            // the name and group must match those used in SqlSearchShell.SetupUI and
            // RegisterCommandHandlers.
            commandMap.Add(CommandIds.PackageGuid, SqlSearchCmdId.ObjectSearch, "SqlSearch", SqlSearchShell.SqlSearchAddin);
            // Help, feedback, update and about commands live in the shared Shell group.
            commandMap.Add(CommandIds.PackageGuid, SqlSearchCmdId.LeaveFeedback, "Feedback", "Shell");
            commandMap.Add(CommandIds.PackageGuid, SqlSearchCmdId.MoreTools, "GetMoreTools", "Shell");
            commandMap.Add(CommandIds.PackageGuid, SqlSearchCmdId.Help, "Help", "Shell");
            commandMap.Add(CommandIds.PackageGuid, SqlSearchCmdId.CheckUpdates, "CheckUpdates", "Shell");
            commandMap.Add(CommandIds.PackageGuid, SqlSearchCmdId.About, "About", "Shell");
        }

        #endregion

    }
}
