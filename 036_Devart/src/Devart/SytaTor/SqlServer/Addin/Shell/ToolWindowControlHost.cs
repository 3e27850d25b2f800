using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.SytaTor.SqlServer.Addin.Shell
{
	/// <summary>
	/// This control hosts the content of a tool window.
	/// </summary>
	/// <remarks> 
	/// It monitors when the Close method is called on the IVsWindowFrame interface.
	/// </remarks>
	[System.Runtime.InteropServices.Guid("BC14635B-0058-444D-AEB3-E4AD0DF972D7"), ComVisible(true)]
	public class ToolWindowControlHost : UserControl, IVsWindowFrameNotify3
	{

		#region Public Properties

		public event EventHandler Closed;

		#endregion

		#region Interfaces

		#region IVsWindowFrameNotify3 Members

		/// <summary>
		/// Tells the window editor that it is about to close.
		/// </summary>
		/// <param name="pgrfSaveOptions">A flag indicating whether or not to save changes.</param>
		/// <returns>HRESULT.S_OK</returns>
		public int OnClose(ref uint pgrfSaveOptions)
		{
			// Closed is raised only while the control is not disposed and has subscribers. S_OK is
			// returned either way, and the save options are left unchanged.
			if (!IsDisposed && Closed != null)
				Closed(this, EventArgs.Empty);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The remaining frame notifications are acknowledged with S_OK and otherwise ignored.
		/// </summary>
		public int OnDockableChange(int fDockable, int x, int y, int w, int h)
		{
			return VSConstants.S_OK;
		}

		public int OnMove(int x, int y, int w, int h)
		{
			return VSConstants.S_OK;
		}

		public int OnShow(int fShow)
		{
			return VSConstants.S_OK;
		}

		public int OnSize(int x, int y, int w, int h)
		{
			return VSConstants.S_OK;
		}

		#endregion

		#endregion
	}
}
