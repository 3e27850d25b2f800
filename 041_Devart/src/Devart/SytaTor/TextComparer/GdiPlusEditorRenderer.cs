/*
 * Draws diff decorations into one Graphics across the editor's full client width: block border
 * lines, moved-block fills, merge buttons and selection lines. Pens and brushes come from the
 * shared DiffPalette.Instance. Button images come from one strip that is loaded once and shared by
 * every renderer.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.SytaTor.TextComparer
{
    public class GdiPlusEditorRenderer : IDiffEditorRenderer
	{
		public GdiPlusEditorRenderer(ITextEditor textEditor, Graphics graphics)
		{
			// The editor must expose a ClientSize property through IPropertyProvider. The width is
			// read only here, so a later resize does not change what this renderer draws.
			Size clientSize = (Size)((IPropertyProvider)textEditor).GetProperty("ClientSize");
			_ownerWidth = clientSize.Width;
			_graphics = graphics;
		}

		public UnitIndex CompareUnitIndex
		{
			get { return _compareUnitIndex; }
			set { _compareUnitIndex = value; }
		}

		public void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock)
		{
			DiffPalette palette = DiffPalette.Instance;
			// Conflicts and empty blocks get a top line. For example, y1 = y2 = 10 and not
			// conflicted draws one border line at y 10, while a conflicted block from 10 to 20
			// draws conflict lines at 10 and at 20.
			if (isConflicted || y1 == y2)
			{
				Pen borderPen = isConflicted ? palette.ConflictBorderPen : palette.BorderPen;
				DrawHelper.SafeDrawLine(_graphics, borderPen, 0, y1, _ownerWidth, y1);
			}

			if (y1 != y2)
			{
				if (isConflicted)
				{
					DrawHelper.SafeDrawLine(_graphics, palette.ConflictBorderPen, 0, y2, _ownerWidth, y2);
				}
			}
		}

		public void DrawMovedBlock(int y1, int y2)
		{
			if (y1 == y2)
			{
				return;
			}
			DrawHelper.SafeFillRectangle(_graphics, DiffPalette.Instance.MovedBlockBrush, new Rectangle(0, y1, _ownerWidth, y2 - y1));
		}

		public void DrawButton(SyncMode syncMode, MergeButtonState buttonState, bool isSource, int x, int y)
		{
			EnsureMergeBitmapsLoaded();
			DrawHelper.SafeDrawImageUnscaled(_graphics, _mergeBitmaps[EditorRendererUtils.GetMergeBitmapIndex(syncMode, buttonState, isSource)], x, y);
		}

		public void DrawSelectionLine(int x, int y1, int y2)
		{
			Pen selectionLinePen = DiffPalette.Instance.SelectionLinePen;
			// Alignment is set on the palette's shared pen, so the setting persists for every
			// later user of that pen.
			selectionLinePen.Alignment = PenAlignment.Center;
			DrawHelper.SafeDrawLine(_graphics, selectionLinePen, x, y1, x, y2);
		}

		#region Private methods

		private static void EnsureMergeBitmapsLoaded()
		{
			if (_mergeBitmaps == null)
			{
				_mergeBitmaps = new ImageStrip(EditorRendererUtils.GetMergeBitmapsStream(),
					EditorRendererUtils.MergeButtonWidth, EditorRendererUtils.MergeButtonHeight);
			}
		}

		#endregion //Private methods

		#region Private variables

		private static ImageStrip _mergeBitmaps;
		private readonly Graphics _graphics;
		private readonly int _ownerWidth;
		private UnitIndex _compareUnitIndex;

		#endregion //Private variables
	}
}
