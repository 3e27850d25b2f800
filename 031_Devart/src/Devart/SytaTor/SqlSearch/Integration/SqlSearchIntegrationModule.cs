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
            // Maps command id 4177 to the search command in the SqlSearchAddin group; the name and
            // group must match those used in SqlSearchShell.SetupUI and RegisterCommandHandlers.
            commandMap.Add(CommandIds.PackageGuid, 4177, "SqlSearch", SqlSearchShell.SqlSearchAddin);
            // Help, feedback, update and about commands live in the shared Shell group under ids
            // 353 and 355 to 358.
            commandMap.Add(CommandIds.PackageGuid, 353, "Feedback", "Shell");
            commandMap.Add(CommandIds.PackageGuid, 355, "GetMoreTools", "Shell");
            commandMap.Add(CommandIds.PackageGuid, 356, "Help", "Shell");
            commandMap.Add(CommandIds.PackageGuid, 357, "CheckUpdates", "Shell");
            commandMap.Add(CommandIds.PackageGuid, 358, "About", "Shell");
        }

        #endregion

    }
}
