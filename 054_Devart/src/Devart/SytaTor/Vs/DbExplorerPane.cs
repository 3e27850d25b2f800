/*
 * A tool-window pane, captioned with CommonServicesSR.ExplorerCaption, that intercepts one
 * keyboard message and uses it to refresh the single node selected in the data connection
 * hierarchy window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("FCED07FC-A915-41fc-921C-1CF036D5098E")]
    public class DbExplorerPane : VsToolWindowPane
    {
        public DbExplorerPane() : base()
        {
            BitmapIndex = 0;
            BitmapResourceID = 210;
            Caption = CommonServicesSR.ExplorerCaption;
        }

        protected override bool PreProcessMessage(ref Message m)
        {
            // Only the message with Msg 0x100 and WParam 0x74 is handled here. It is reported as
            // consumed even when nothing refreshes, for example when zero nodes, or two or more,
            // are selected, or the node has no parent hierarchy. Every other message goes to the
            // base class.
            if (m.Msg == 0x100 && (int)m.WParam == 0x74)
            {
                var nodes = ((IHierarchy)ServiceManager.GetService<IDataConnectionService>()).HierarchyWindow.SelectedNodes;
                if (nodes != null && nodes.Count == 1 && nodes[0] != null && nodes[0].ParentHierarchy != null)
                    nodes[0].ParentHierarchy.StartRefresh(nodes[0]);

                return true;
            }
            return base.PreProcessMessage(ref m);
        }
    }
}
