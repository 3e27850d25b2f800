/*
 * A tool-window pane with icon index 2 of bitmap resource 210 and blockContextMenu set to false.
 * Once its window exists, it gives the window frame the text editor factory's Guid as its
 * command-UI Guid.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using VSShell = Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Utils;
using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("66042C70-062A-4297-A321-E86F94885B00")]
    public class DataViewerPane : VsToolWindowPane
    {
        public DataViewerPane() : base()
        {
            BitmapIndex = 2;
            BitmapResourceID = 210;
            blockContextMenu = false;
        }

        public override void OnToolWindowCreated()
        {
            base.OnToolWindowCreated();
            // This runs after base.OnToolWindowCreated. The frame comes from the pane's own
            // GetService.
            VSShell.IVsWindowFrame shell = GetService(typeof(VSShell.IVsWindowFrame)) as VSShell.IVsWindowFrame;
            Guid guidTextEditorFactory = VSConstants.GUID_TextEditorFactory;
            shell.SetGuidProperty((int)VSShell.__VSFPROPID.VSFPROPID_CmdUIGuid, ref guidTextEditorFactory);
        }
    }
}
