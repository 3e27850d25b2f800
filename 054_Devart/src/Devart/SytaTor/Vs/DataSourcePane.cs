/*
 * A tool-window pane whose constructor picks its icon (index 6 of bitmap resource 210) and sets
 * the inherited blockContextMenu flag to false.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Utils;
using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("BA220613-7F54-47fd-8AA0-BCAE606AC35D")]
    public class DataSourcePane : VsToolWindowPane
    {
        public DataSourcePane() : base()
        {
            BitmapIndex = 6;
            BitmapResourceID = 210;
            blockContextMenu = false;
        }
    }
}
