/*
 * Holds the editor's diff colors and lazily builds, caches and invalidates the GDI+ pens and
 * brushes drawn from them. The constructor fills the colors with fixed defaults. SetColor replaces
 * one color, and OnColorChanged then disposes or drops only the drawing objects built from that
 * color, so the next property read or GetBlockBrush call rebuilds them. BeginUpdate/EndUpdate keep
 * a nesting count and raise Changed once, when the outermost pair closes after a change. The
 * static Instance is the palette the GDI+ renderer reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Shell.Compare;

namespace Devart.SytaTor.TextComparer
{
	public sealed class DiffPalette : IDiffPalette
	{
		/// <summary>
		/// Holds exactly the ten keys added by InitColors; SetColor never adds a key, and GetColor
		/// throws KeyNotFoundException for any other key.
		/// </summary>
		private readonly Dictionary<DiffPaletteColors, Color> _colors = new Dictionary<DiffPaletteColors, Color>();
		/// <summary>
		/// The cache is keyed by BlockInfo, so a hit depends on BlockInfo equality.
		/// ResetBlockBrushes disposes and removes the entries of one palette color.
		/// </summary>
		private readonly Dictionary<BlockInfo, Brush> _blockBrushes = new Dictionary<BlockInfo, Brush>();
		private readonly Brush _transparentBrush;
		private Brush _movedBlockBrush;
		private Pen _borderPen;
		private Pen _conflictBorderPen;
		private Pen _selectionLinePen;
		private Pen _breakedLinkPen;
		private Pen _breakedConflictLinkPen;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; _changed records whether a change happened while the
		/// depth was above zero.
		/// </summary>
		private int _updateCount;
		private bool _changed;

		public static DiffPalette Instance = new DiffPalette();

		public DiffPalette()
		{
			InitColors(_colors);
			_transparentBrush = CreateBrush(Color.Transparent);
		}

		public Pen BreakedLinkPen
		{
			get
			{
				if (_breakedLinkPen == null)
				{
					_breakedLinkPen = CreatePen(GetColor(DiffPaletteColors.Border), 1);
					// A dash pattern of 1 on and 2 off draws the line dotted instead of solid.
					_breakedLinkPen.DashPattern = new float[] { 1, 2 };
				}
				return _breakedLinkPen;
			}
		}

		public Pen BreakedConflictLinkPen
		{
			get
			{
				if (_breakedConflictLinkPen == null)
				{
					_breakedConflictLinkPen = CreatePen(GetColor(DiffPaletteColors.ConflictBorder), 1);
					_breakedConflictLinkPen.DashPattern = new float[] { 1, 2 };
				}
				return _breakedConflictLinkPen;
			}
		}

		public Pen BorderPen
		{
			get
			{
				if (_borderPen == null)
				{
					_borderPen = CreatePen(GetColor(DiffPaletteColors.Border), 1);
				}
				return _borderPen;
			}
		}

		public Pen ConflictBorderPen
		{
			get
			{
				if (_conflictBorderPen == null)
				{
					_conflictBorderPen = CreatePen(GetColor(DiffPaletteColors.ConflictBorder), 1);
				}
				return _conflictBorderPen;
			}
		}

		public Pen SelectionLinePen
		{
			get
			{
				if (_selectionLinePen == null)
				{
					_selectionLinePen = CreatePen(GetColor(DiffPaletteColors.SelectionLine), 1);
				}
				return _selectionLinePen;
			}
		}

		public Brush MovedBlockBrush
		{
			get
			{
				if (_movedBlockBrush == null)
				{
					IDiffPalette palette = this;

					Color? color = palette.GetColor(DiffPaletteColors.MovedBlock);
					if (color.HasValue)
					{
						_movedBlockBrush = CreateBrush((Color)color);
					}
				}
				// When the palette gives no color, the transparent brush is returned and nothing
				// is cached, so the color is tried again on the next read.
				return _movedBlockBrush ?? _transparentBrush;
			}
		}

		public event EventHandler Changed;

		public Brush GetBlockBrush(BlockInfo blockInfo)
		{
			Brush brush;
			// A cached brush is reused until a change to its palette color removes it.
			if (_blockBrushes.TryGetValue(blockInfo, out brush))
			{
				return brush;
			}
			IDiffPalette palette = this;

			Color? color = palette.GetColor(blockInfo.PaletteColor);
			if (color.HasValue)
			{
				// Active styling takes precedence over merged: a block that is both gets only the
				// active transform.
				if (blockInfo.IsActive)
				{
					color = DefaultColors.TransformToActiveBlockColor((Color)color);
				}
				else if (blockInfo.IsMerged)
				{
					color = DefaultColors.TransformToMergedBlockColor((Color)color);
				}
				// A target-only block drawn in the first unit, and a source-only block drawn in
				// the second unit, get a diagonal hatch over a transparent background; every other
				// case gets a solid brush.
				if ((blockInfo.PaletteColor == DiffPaletteColors.OnlyInTargetBlock && blockInfo.UnitIndex == UnitIndex.First) || (blockInfo.PaletteColor == DiffPaletteColors.OnlyInSourceBlock && blockInfo.UnitIndex == UnitIndex.Second))
				{
					brush = new HatchBrush(HatchStyle.ForwardDiagonal, (Color)color, Color.Transparent);
				}
				else
				{
					brush = CreateBrush((Color)color);
				}
			}
			// Reached when the palette gives no color; the transparent brush is returned and not
			// cached.
			if (brush == null)
			{
				return _transparentBrush;
			}
			_blockBrushes[blockInfo] = brush;
			return brush;
		}

		public Color GetColor(DiffPaletteColors paletteColor)
		{
			return _colors[paletteColor];
		}

		public void SetColor(DiffPaletteColors paletteColor, Color value)
		{
			BeginUpdate();
			try
			{
				Color oldValue;
				// Unknown keys and unchanged values are ignored, so they trigger no invalidation
				// and no Changed event.
				if (_colors.TryGetValue(paletteColor, out oldValue) && oldValue != value)
				{
					_colors[paletteColor] = value;
					OnColorChanged(paletteColor);
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		private void InitColors(Dictionary<DiffPaletteColors, Color> colors)
		{
			// Block, highlight and selection colors start transparent; moved block, border and
			// conflict border take their values from DefaultColors.
			colors.Clear();
			colors.Add(DiffPaletteColors.ModifiedSourceBlockHighlight, Color.Transparent);
			colors.Add(DiffPaletteColors.ModifiedTargetBlockHighlight, Color.Transparent);
			colors.Add(DiffPaletteColors.ModifiedTargetBlock, Color.Transparent);
			colors.Add(DiffPaletteColors.ModifiedSourceBlock, Color.Transparent);
			colors.Add(DiffPaletteColors.OnlyInTargetBlock, Color.Transparent);
			colors.Add(DiffPaletteColors.OnlyInSourceBlock, Color.Transparent);
			colors.Add(DiffPaletteColors.MovedBlock, DefaultColors.DefaultMovedBlockColor);
			colors.Add(DiffPaletteColors.Border, DefaultColors.LightThemeBlockBorderColor);
			colors.Add(DiffPaletteColors.ConflictBorder, DefaultColors.LightThemeConflictBlockBorderColor);
			colors.Add(DiffPaletteColors.SelectionLine, Color.Transparent);
		}

		private Pen CreatePen(Color color, int width)
		{
			return new Pen(color, width);
		}

		private Brush CreateBrush(Color color)
		{
			return new SolidBrush(color);
		}

		/// <summary>
		/// Disposes the solid and dotted pens that share the Border color and nulls them, so the
		/// properties rebuild both on the next read.
		/// </summary>
		private void ResetBorderPens()
		{
			if (_borderPen != null)
			{
				_borderPen.Dispose();
			}
			if (_breakedLinkPen != null)
			{
				_breakedLinkPen.Dispose();
			}
			_borderPen = null;
			_breakedLinkPen = null;
		}

		private void ResetConflictBorderPens()
		{
			if (_conflictBorderPen != null)
			{
				_conflictBorderPen.Dispose();
			}
			if (_breakedConflictLinkPen != null)
			{
				_breakedConflictLinkPen.Dispose();
			}
			_conflictBorderPen = null;
			_breakedConflictLinkPen = null;
		}

		private void ResetBlockBrushes(DiffPaletteColors paletteColor)
		{
			// Matching keys are collected first because removing entries while enumerating the
			// dictionary's keys would throw InvalidOperationException.
			var list = new List<BlockInfo>(4);
			foreach (BlockInfo blockInfo in _blockBrushes.Keys)
			{
				if (blockInfo.PaletteColor == paletteColor)
				{
					list.Add(blockInfo);
				}
			}
			foreach (BlockInfo blockInfo2 in list)
			{
				_blockBrushes[blockInfo2].Dispose();
				_blockBrushes.Remove(blockInfo2);
			}
		}

		private void OnColorChanged(DiffPaletteColors paletteColor)
		{
			BeginUpdate();
			// Set before the switch, so a key with no cached objects still raises Changed once the
			// outermost EndUpdate runs. The return in the default branch still passes through
			// finally.
			_changed = true;
			try
			{
				switch (paletteColor)
				{
					default:
						return;

					case DiffPaletteColors.ModifiedSourceBlock:
					case DiffPaletteColors.ModifiedTargetBlock:
					case DiffPaletteColors.ModifiedSourceBlockHighlight:
					case DiffPaletteColors.ModifiedTargetBlockHighlight:
					case DiffPaletteColors.OnlyInTargetBlock:
					case DiffPaletteColors.OnlyInSourceBlock:
						ResetBlockBrushes(paletteColor);
						break;

					case DiffPaletteColors.Border:
						ResetBorderPens();
						break;

					case DiffPaletteColors.ConflictBorder:
						ResetConflictBorderPens();
						break;

					case DiffPaletteColors.MovedBlock:
						// The moved-block brush and selection pen are only nulled, not disposed.
						_movedBlockBrush = null;
						break;
					case DiffPaletteColors.SelectionLine:
						_selectionLinePen = null;
						break;
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		public void BeginUpdate()
		{
			_updateCount++;
		}

		public void EndUpdate()
		{
			_updateCount--;
			// Example: SetColor opens level 1 and OnColorChanged opens level 2. The inner
			// EndUpdate drops the count to 1 and does nothing; SetColor's EndUpdate then reaches 0
			// and fires Changed once.
			if (_updateCount == 0 && _changed)
			{
				_changed = false;
				if (Changed != null)
				{
					Changed(this, EventArgs.Empty);
				}
			}
		}
	}
}
