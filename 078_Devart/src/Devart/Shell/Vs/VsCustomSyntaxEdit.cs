/*
 * Adapts a view-mode core editor pane into a control-style surface: a selection holder, a line
 * list read through the pane, a caret position mapped onto the base selection rectangle, and
 * saving the pane's text to a file. The nested line list holds no copy of the text and reads from
 * the editor on each access, so it follows the current buffer.
 */
using System;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio;

namespace Devart.Shell.Vs
{
	internal class VsCustomSyntaxEdit : VsCoreEditorPane
	{
		#region Inner types

		internal sealed class SelectionControl
		{
			public int SelectionStart = 0;
			public int SelectionLength = 0;
			public System.Drawing.Rectangle SelectionRect = System.Drawing.Rectangle.Empty;

			public bool IsEmpty
			{
				get
				{
					return SelectionLength == 0;
				}
			}

			public void Cut()
			{
			}
			public void Copy()
			{
			}
			public void Paste()
			{
			}
			public void Clear()
			{
			}
		}

		internal sealed class SyntaxStrings
		{
			private VsCustomSyntaxEdit editor;
			public SyntaxStrings(VsCustomSyntaxEdit editor) { this.editor = editor; }
			public int Count { get { return editor.LinesCount; } }
			public string this[int index] { get { return editor.GetLine(index); } }

			/// <summary>
			/// A missing buffer, a buffer with zero lines, or a single line of length zero all
			/// count as empty; two lines count as non-empty even when both are blank.
			/// </summary>
			public bool IsEmpty
			{
				get
				{
					IVsTextBuffer bufferAdapter = editor.DocData;
					if (bufferAdapter == null)
						return true;

					int linesCount;
					bufferAdapter.GetLineCount(out linesCount);
					if (linesCount == 0)
						return true;

					if (linesCount == 1)
					{
						int lineLength;
						bufferAdapter.GetLengthOfLine(0, out lineLength);
						return lineLength == 0;
					}

					return false;
				}
			}
		}

		#endregion Inner types

		private SelectionControl selectionControl = new SelectionControl();

		public VsCustomSyntaxEdit()
			: base(TextEditorType.View)
		{
			// Replaces the null field default, so Lines can be used as soon as the pane exists.
			this.Lines = new SyntaxStrings(this);
		}

		public SelectionControl Selection { get { return this.selectionControl; } }

		public new bool Readonly { get { return base.ReadOnly; } set { base.ReadOnly = value; } }

		public new System.Drawing.Point Position
		{
			// Only the X and Y of the base selection rectangle are used; its size is dropped.
			get { System.Drawing.Rectangle rect = base.Selection; return new System.Drawing.Point(rect.X, base.Selection.Y); }
			// Setting a point collapses the selection to a zero-size rectangle at that point.
			set { base.Selection = new System.Drawing.Rectangle(value, System.Drawing.Size.Empty); }
		}

		public System.Drawing.Rectangle TextToScreen(int x, int y) { return new System.Drawing.Rectangle(); }

		public new VelneNo.Common.EditBorderStyle BorderStyle = VelneNo.Common.EditBorderStyle.Single;

		public bool AcceptTabs = false;
		public SyntaxStrings Lines = null;

		public bool SaveFile(string fileName)
		{
			try
			{
				// Deleting first means the file is rewritten from scratch; the writer then uses
				// its default UTF-8 encoding.
				if (System.IO.File.Exists(fileName))
					System.IO.File.Delete(fileName);
				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName))
				{
					sw.Write(this.Text);
					sw.Close();
				}
			}
			catch (System.IO.IOException)
			{
				// Only IOException yields false; other exceptions, such as
				// UnauthorizedAccessException, reach the caller.
				return false;
			}
			return true;
		}
	}
}
