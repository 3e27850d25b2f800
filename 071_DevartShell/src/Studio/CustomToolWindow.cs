/*
 * Temporary tool window that applies a held float size to its dock panel once on show, removes its
 * UI contexts before closing, and on the first disposing call removes and disposes its dock panel.
 */
using System.Diagnostics;
using System.Drawing;

namespace Devart.Shell.Studio
{
	[DebuggerDisplay("{Caption} (Temporary Tool Window)")]
	internal sealed class CustomToolWindow : FloatableWindow
	{
		private Size? floatSize;
		private bool disposed;
		protected override void InternalShow()
		{
			base.InternalShow();
			if (floatSize.HasValue)
			{
				DockPanel.Size = floatSize.Value;
				floatSize = null;
			}
		}

		protected override void OnClosed()
		{
			RemoveContexts();
			base.OnClosed();
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing && DockPanel != null)
				{
					DockPanel.RemovePanel(DockPanel);
					DockPanel.Dispose();
				}

				disposed = true;
			}
			base.Dispose(disposing);
		}
	}
}
