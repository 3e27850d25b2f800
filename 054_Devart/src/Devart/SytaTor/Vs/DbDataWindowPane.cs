/*
 * A tool-window pane whose constructor only sets its icon to index 7 of bitmap resource 214, the
 * same icon DiagramOverviewPane uses.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Utils;
using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("6B4050CF-886B-47b7-8980-890EA0061F4B")]
    public class DbDataWindowPane : VsToolWindowPane
    {
        public DbDataWindowPane() : base()
        {
            BitmapIndex = 7;
            BitmapResourceID = 214;
        }
    }
}
