/*
 * Static helpers over shell interfaces: one finds a tool window and returns its document view as a
 * hierarchy window, and two read and write IVsUserData properties by GUID. The user data helpers
 * do nothing and return null when the object lacks IVsUserData or the call fails.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Vs;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.SytaTor.Vs
{
	public partial class VsHelper
	{
        /// <summary>
        /// Returns null when the tool window is not found or has no document view. The cast in the
        /// finally block runs only after a view object was obtained.
        /// </summary>
        public static IVsUIHierarchyWindow GetSolutionExplorer(IServiceProvider sp)
        {
            object var = null;

            IVsWindowFrame pFrame = null;
            IVsUIHierarchyWindow pHier = null;

            IVsUIShell uiShell = sp.GetService(typeof(SVsUIShell)) as IVsUIShell;
            Guid clsid = Devart.Shell.ToolWindows.ProjectManager;
            try
            {
                // A flags value of 0 asks only to find the window, not to create it.
                uiShell.FindToolWindow(0, ref clsid, out pFrame);
                if (pFrame != null)
                {
                    pFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out var);
                }
            }
            finally
            {
                if (var != null)
                {
                    IVsWindowPane pWindowPane = (IVsWindowPane)var;
                    pHier = (IVsUIHierarchyWindow)pWindowPane;
                }
            }

            return pHier;
        }

        public static object GetUserData(object ivsUserData, Guid propId)
        {
            IVsUserData vsData = ivsUserData as IVsUserData;
            if (vsData == null)
            {
                return null;
            }
            object data;
            int hr = vsData.GetData(ref propId, out data);
            // Any result other than S_OK, including S_FALSE, is treated as missing data.
            if (hr != VSConstants.S_OK)
            {
                return null;
            }
            return data;
        }
        public static void SetUserData(object ivsUserData, Guid propId, object data)
        {
            IVsUserData vsData = ivsUserData as IVsUserData;
            if (vsData == null)
            {
                return;
            }
            // The HRESULT is kept but never checked, so a failed set is silent to callers.
            int hr = vsData.SetData(ref propId, data);
        }
	}
}
