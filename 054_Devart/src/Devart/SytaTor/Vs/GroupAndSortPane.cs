/*
 * A tool-window pane whose constructor just picks index 2 of bitmap resource 219 for its icon.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("91028806-2107-4d59-92A2-8D4875D51B1F")]
    public class GroupAndSortPane : VsToolWindowPane
    {
        public GroupAndSortPane() : base()
        {
            BitmapIndex = 2;
            BitmapResourceID = 219;
        }
    }
}
