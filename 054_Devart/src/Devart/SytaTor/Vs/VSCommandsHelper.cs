/*
 * Command handlers that let a document with several views switch the active view by command. The
 * command's Name is used as the key into the active document's Views, the query-status handler
 * decides whether the command shows, is enabled and is checked, and the exec handler activates the
 * matching view.
 */
using Devart.Shell;
using System.Windows.Forms;
using Devart.SytaTor.UI;
using Devart.UI.Editor;
using Devart.UI.Editor.WPF;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Vs;
using EnvDTE80;
using EnvDTE;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.Vs
{
	internal class VSCommandsHelper
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void OnShowDocumentViewCommandExec(ICommand c, ref CommandStatus cRes)
		{
			var w = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
			if (w != null)
			{
				// Looks the view up by the command's name; if no view matches, the active view is
				// left as it was.
				var window = w.Document.Views[c.Name];
				if (window != null)
				{
					w.ActiveView = window;
				}
				// Support is reported only when the active window is a document window.
				cRes = CommandStatus.Supported;
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void OnShowDocumentViewCommandQueryStatus(ICommand c, ref CommandStatus cRes)
		{
			// All flags are reset first, so the command stays hidden unless every check below
			// passes.
			c.Enabled = c.Visible = c.Checked = false;
			var w = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
			if (w != null)
			{
				IDocument doc = w.Document;
				// A single-view document has nothing to switch between, so the command is not
				// shown.
				if (doc.Views.Count > 1)
				{
					IDocumentView view = doc.Views[c.Name];
					if (view != null)
					{
						c.Visible = view.Visible || view.CanShowWhenHidden;
						bool visible = c.Visible;
						if (visible)
						{
							c.Enabled = c.Visible = true;
							// The command is checked when its view is the active one, and its text
							// is set to the view's caption.
							c.Checked = w.ActiveView == view;
							c.Text = view.Caption;
						}
					}
				}
			}
			cRes = CommandStatus.Supported;
		}
	}
}
