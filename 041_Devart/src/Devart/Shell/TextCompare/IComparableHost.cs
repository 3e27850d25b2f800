/*
 * A disposable host placed under a parent control, exposing its editor and a render event.
 */
using System;
using System.Windows.Forms;

namespace Devart.Shell.TextCompare
{
	public interface IComparableHost : IDisposable
	{
		event RenderEventHandler Render;

		void SetParent(IServiceProvider svcProvider, Control parentControl);
		ITextEditorEx GetEditor();
	}
}
