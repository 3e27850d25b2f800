/*
 * Keeps the colors used to paint blocks on the difference map and caches one solid brush per
 * BlockInfo, in separate caches for active and inactive blocks. SetColor changes a known color and
 * disposes the cached brushes of that color in both caches. BeginUpdate/EndUpdate nest and raise
 * Changed once, when the outermost pair closes after a change.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell.Compare;

namespace Devart.SytaTor.TextComparer
{
	public sealed class MapDiffPalette : IDiffPalette
	{
		public static readonly MapDiffPalette Instance = new MapDiffPalette();

		/// <summary>
		/// Only these seven keys exist, so GetColor and GetMapBrush throw KeyNotFoundException for
		/// other palette colors such as borders, and SetColor ignores those colors.
		/// </summary>
		private readonly Dictionary<DiffPaletteColors, Color> _colors = new Dictionary<DiffPaletteColors, Color>
			{
				{ DiffPaletteColors.ModifiedSourceBlockHighlight, Color.Transparent },
				{ DiffPaletteColors.ModifiedTargetBlockHighlight, Color.Transparent },
				{ DiffPaletteColors.ModifiedTargetBlock, Color.Transparent },
				{ DiffPaletteColors.ModifiedSourceBlock, Color.Transparent },
				{ DiffPaletteColors.OnlyInTargetBlock, Color.Transparent },
				{ DiffPaletteColors.OnlyInSourceBlock, Color.Transparent },
				{ DiffPaletteColors.MovedBlock, DefaultColors.DefaultMovedBlockColor }
			};

		private readonly Dictionary<BlockInfo, Brush> _brushes = new Dictionary<BlockInfo, Brush>();
		/// <summary>
		/// Active blocks have their own cache, but their brushes are built from the same palette
		/// color as inactive ones.
		/// </summary>
		private readonly Dictionary<BlockInfo, Brush> _activeBrushes = new Dictionary<BlockInfo, Brush>();
		private int _updateCount;
		private bool _changed;

		public Brush GetMapBrush(BlockInfo blockInfo)
		{
			Brush brush;
			if (blockInfo.IsActive)
			{
				_activeBrushes.TryGetValue(blockInfo, out brush);
			}
			else
			{
				_brushes.TryGetValue(blockInfo, out brush);
			}

			if (brush == null)
			{
				// A cache miss builds and stores a brush, so each distinct BlockInfo keeps one
				// brush until its color changes.
				brush = CreateBrush(GetColor(blockInfo.PaletteColor));

				if (blockInfo.IsActive)
				{
					_activeBrushes[blockInfo] = brush;
				}
				else
				{
					_brushes[blockInfo] = brush;
				}
			}

			return brush ?? Brushes.Transparent;
		}

		private Brush CreateBrush(Color color)
		{
			return new SolidBrush(color);
		}

		private void OnColorChanged(DiffPaletteColors paletteColor)
		{
			BeginUpdate();
			// Set before any removal, so the change is reported when the outermost EndUpdate runs,
			// even if no brush was cached.
			_changed = true;
			try
			{
				RemoveBrushes(paletteColor, _brushes);
				RemoveBrushes(paletteColor, _activeBrushes);
			}
			finally
			{
				EndUpdate();
			}
		}

		private void RemoveBrushes(DiffPaletteColors paletteColor, Dictionary<BlockInfo, Brush> brushes)
		{
			// Keys are gathered before removal because changing a dictionary while enumerating its
			// keys throws InvalidOperationException.
			var list = new List<BlockInfo>(4);
			foreach (BlockInfo blockInfo in brushes.Keys)
			{
				if (blockInfo.PaletteColor == paletteColor)
				{
					list.Add(blockInfo);
				}
			}
			foreach (BlockInfo blockInfo2 in list)
			{
				brushes[blockInfo2].Dispose();
				brushes.Remove(blockInfo2);
			}
		}

		private void OnChanged()
		{
			if (Changed != null)
			{
				Changed(this, System.EventArgs.Empty);
			}
		}

		public event System.EventHandler Changed;

		public MapDiffPalette()
		{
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

		public void BeginUpdate()
		{
			_updateCount++;
		}

		public void EndUpdate()
		{
			_updateCount--;
			if (_updateCount == 0 && _changed)
			{
				_changed = false;
				OnChanged();
			}
		}
	}
}
