/*
 * A tool-window pane that configures nothing but its icon, taken from index 5 of bitmap resource
 * 210.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("2FC9188B-C83E-4edb-899D-83F87EB875A1")]
    public class ScriptPreviewPane : VsToolWindowPane
    {
        public ScriptPreviewPane() : base()
        {
            BitmapIndex = 5;
            BitmapResourceID = 210;
        }
    }
}
