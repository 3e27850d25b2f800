/*
 * A tool-window pane whose only setup, done in its constructor, is its icon: index 28 of bitmap
 * resource 213.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("DC01C37F-5BFB-46C4-AA29-123E74FC9B7B")]
    public class ScriptErrorsPane : VsToolWindowPane
    {
        public ScriptErrorsPane() : base()
        {
            BitmapIndex = 28;
            BitmapResourceID = 213;
        }
    }
}
