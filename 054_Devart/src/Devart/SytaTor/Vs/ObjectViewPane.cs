/*
 * A tool-window pane that only sets its icon, index 4 of bitmap resource 210, through the
 * inherited properties.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("D08E2AFE-44CE-4F20-85EB-139366571570")]
    public class ObjectViewPane : VsToolWindowPane
    {
        public ObjectViewPane() : base()
        {
            BitmapIndex = 4;
            BitmapResourceID = 210;
        }
    }
}
