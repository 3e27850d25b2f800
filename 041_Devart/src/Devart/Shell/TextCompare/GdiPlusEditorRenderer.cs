/*
 * Pairs a text editor with the Graphics of one paint pass so render handlers can draw on it. The
 * Graphics can be swapped, and the AntiAling flag is only stored.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Devart.Shell.TextCompare
{
	class GdiPlusEditorRenderer
	{
		public GdiPlusEditorRenderer(ITextEditorEx textEditor, Graphics graphics)
		{
			this.textEditor = textEditor;
			this.graphics = graphics;
		}

		ITextEditorEx textEditor;
		Graphics graphics;

		public ITextEditorEx TextEditor { get { return this.textEditor; } }
		public bool AntiAling { get; set; }
		public Graphics Graphics { get { return this.graphics; } set { this.graphics = value; } }
	}
}
