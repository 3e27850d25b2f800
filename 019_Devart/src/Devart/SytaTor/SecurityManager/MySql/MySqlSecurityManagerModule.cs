/*
 * Shell module that ties the MySQL security manager into the IDE. It supplies the tool-window id,
 * the command-context prefix, the tool-window control and the MySQL option group.
 */
using System;
using System.Runtime.InteropServices;
using Devart.SytaTor.Security;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.SecurityManager.MySql
{
    [Module("EC421EAB-104B-4CDD-A2A9-D1C9BF5981B5", false, Feature = "SecurityManager")]
    [Guid("EC421EAB-104B-4CDD-A2A9-D1C9BF5981B5")]
    internal class MySqlSecurityManagerModule : SecurityManagerModule, IOptionProvider
    {
        protected override Guid ToolWindowId => Constants.MySqlSecurityManagerToolWindowGuid;
        /// <summary>
        /// Only the VS IDE type uses the "MySql" prefix; every other IDE type keeps the base class
        /// prefix.
        /// </summary>
        protected override string ContextPrefix => ServiceManager.Shell.IdeType == IdeType.VS ? "MySql" : base.ContextPrefix;

        /// <summary>
        /// Any other window id yields null, so a control is created only for this module's own tool
        /// window.
        /// </summary>
        public override IToolWindowControl CreateToolWindowControl(Guid windowId) => windowId == ToolWindowId ? new Devart.SytaTor.Security.MySql.MySqlSecurityManagerControl() : null;

        /// <summary>The "MySqlOptions" group its control reads (Studio/registry: options/groups/MySqlOptions names this module).</summary>
        public IOptionGroup CreateOptionGroup(string id) => id == "MySqlOptions" ? new Devart.SytaTor.MySql.MySqlOptionGroup() : null;

        /// <summary>
        /// No option pages are supplied: every id yields null.
        /// </summary>
        public IOptionPage CreateOptionPage(string id) => null;
    }
}
