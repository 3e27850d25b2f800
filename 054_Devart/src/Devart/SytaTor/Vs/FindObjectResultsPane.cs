/*
 * A tool-window pane with icon index 4 of bitmap resource 204 and blockContextMenu set to false.
 * Once created, it gives its window frame the text editor factory's Guid as its command-UI Guid.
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
    [Guid("CCC0BF73-1F10-4d00-8406-F3172A75A6E0")]
    public class FindObjectResultsPane : VsToolWindowPane
    {
        public FindObjectResultsPane() : base()
        {
            BitmapIndex = 4;
            BitmapResourceID = 204;
            blockContextMenu = false;
        }

        public override void OnToolWindowCreated()
        {
            base.OnToolWindowCreated();
            VSShell.IVsWindowFrame shell = GetService(typeof(VSShell.IVsWindowFrame)) as VSShell.IVsWindowFrame;
            // These are the same steps as in DataViewerPane. The Guid is copied to a local because
            // SetGuidProperty takes it by ref.
            Guid guidTextEditorFactory = VSConstants.GUID_TextEditorFactory;
            shell.SetGuidProperty((int)VSShell.__VSFPROPID.VSFPROPID_CmdUIGuid, ref guidTextEditorFactory);
        }
    }
}
