/*
 * Event data that hands a handler the diff renderer to draw with.
 */
using System;

namespace Devart.SytaTor.TextComparer
{
	public class RenderEventArgs : EventArgs
	{
		public RenderEventArgs(IDiffEditorRenderer editorRender)
		{
			_editorRender = editorRender;
		}

		public IDiffEditorRenderer EditorRender
		{
			get { return _editorRender; }
		}

		private IDiffEditorRenderer _editorRender;
	}
}
