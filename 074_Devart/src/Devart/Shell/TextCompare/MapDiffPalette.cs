/*
 * Keeps its own four-color table for block maps and lazily builds opaque solid brushes from it.
 * The brushes are cached per comparison state, in one dictionary for active blocks and one for the
 * rest. Changing a color disposes the two cached brushes of the matching state, so the next
 * GetMapBrush call rebuilds them. BeginUpdate and EndUpdate nest through a counter, and Changed is
 * raised once, when the outermost EndUpdate runs after a real change.
 */
namespace Devart.Shell.TextCompare
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Runtime.CompilerServices;
  using System.Threading;
  using Devart.Shell.Compare;

  #endregion

  /// <summary>
  /// Defines the palette for block maps.
  /// </summary>
  public class MapDiffPalette: IDiffPalette
  {
    #region Static Fields

    /// <summary>
    /// Gets a <see cref="MapDiffPalette"/> instance.
    /// </summary>
    public static readonly MapDiffPalette Instance = new MapDiffPalette();

    #endregion

    #region Interface Methods

    /// <summary>
    /// Gets the map brush for the specified <paramref name="state"/>.
    /// </summary>
    /// <param name="state">The comparison state.</param>
    /// <param name="isActiveBlock">
    /// Whether the block is selected.
    /// </param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Brush GetMapBrush(ComparisonState state, bool isActiveBlock)
    {
      Brush result;
      if (isActiveBlock)
        actMapBrushes.TryGetValue(state, out result);
      else
        modMapBrushes.TryGetValue(state, out result);
      // A missing key and a key that ClearMapBrushes set to null both leave result null, so either
      // case rebuilds the brush.
      if (result == null)
      {
        IDiffPalette thisPalette = this;
        // Mapped states use the MovedBlock color. Any state not listed yields no brush, is not
        // cached, and falls back to Brushes.Transparent.
        switch (state)
        {
          case ComparisonState.Modified:
            result = CreateBrush(thisPalette.GetColor(DiffPaletteColors.ModifiedBlock), isActiveBlock);
            break;
          case ComparisonState.AddedLeft:
            result = CreateBrush(thisPalette.GetColor(DiffPaletteColors.NewBlock), isActiveBlock);
            break;
          case ComparisonState.Missing:
            result = CreateBrush(thisPalette.GetColor(DiffPaletteColors.MissingBlock), isActiveBlock);
            break;
          case ComparisonState.Mapped:
            result = CreateBrush(thisPalette.GetColor(DiffPaletteColors.MovedBlock), isActiveBlock);
            break;
        }
        if (result != null)
          if (isActiveBlock)
            actMapBrushes[state] = result;
          else
            modMapBrushes[state] = result;
      }
      return result != null ? result : Brushes.Transparent;
    }

    #endregion

    #region Auxiliary Methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Brush CreateBrush(Color color, bool isActiveBlock)
    {
      // Keeps the red, green and blue of the palette color but sets alpha to 255, so a
      // half-transparent configured color still gives an opaque brush.
      color = Color.FromArgb(255, color);
      return new SolidBrush(color);
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Only these four keys exist: GetColor for any other palette color throws
    /// KeyNotFoundException, and SetColor ignores it.
    /// </summary>
    private readonly Dictionary<DiffPaletteColors, Color> colors =
      new Dictionary<DiffPaletteColors, Color>
      {
        {DiffPaletteColors.ModifiedBlock, DefaultColors.DefaultModifiedBlockColor},
        {DiffPaletteColors.NewBlock, DefaultColors.DefaultNewBlockColor},
        {DiffPaletteColors.MissingBlock, DefaultColors.DefaultMissingBlockColor},
        {DiffPaletteColors.MovedBlock, DefaultColors.DefaultMovedBlockColor},
      };
    private readonly Dictionary<ComparisonState, Brush> modMapBrushes = new Dictionary<ComparisonState, Brush>();
    private readonly Dictionary<ComparisonState, Brush> actMapBrushes = new Dictionary<ComparisonState, Brush>();

    #endregion

    #region Auxiliary Methods

    /// <summary>
    /// Disposes both cached brushes for the state and stores null instead of removing the key,
    /// which GetMapBrush treats as absent. A brush handed out earlier for this state is therefore
    /// disposed once its color changes.
    /// </summary>
    private void ClearMapBrushes(ComparisonState state)
    {
      Brush brush;
      if (modMapBrushes.TryGetValue(state, out brush) && brush != null)
        brush.Dispose();
      if (actMapBrushes.TryGetValue(state, out brush) && brush != null)
        brush.Dispose();
      modMapBrushes[state] = null;
      actMapBrushes[state] = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetMapColor(DiffPaletteColors paletteColor)
    {
      ((IDiffPalette) this).BeginUpdate();
      // Setting the flag inside this nested bracket delays Changed until the outermost EndUpdate,
      // such as the one in SetColor.
      this.isChanged = true;
      try
      {
        switch (paletteColor)
        {
          case DiffPaletteColors.ModifiedBlock:
            ClearMapBrushes(ComparisonState.Modified);
            break;
          case DiffPaletteColors.NewBlock:
            ClearMapBrushes(ComparisonState.AddedLeft);
            break;
          case DiffPaletteColors.MissingBlock:
            ClearMapBrushes(ComparisonState.Missing);
            break;
          case DiffPaletteColors.MovedBlock:
            ClearMapBrushes(ComparisonState.Mapped);
            break;
        }
      }
      finally
      {
        ((IDiffPalette) this).EndUpdate();
      }
    }

    #endregion

    #region IDiffPalette Members

    [MethodImpl(MethodImplOptions.NoInlining)]
    Color IDiffPalette.GetColor(DiffPaletteColors paletteColor)
    {
      return colors[paletteColor];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IDiffPalette.SetColor(DiffPaletteColors paletteColor, Color value)
    {
      ((IDiffPalette) this).BeginUpdate();
      try
      {
        // Only an existing key with a different value clears brushes and leads to a Changed event.
        if (colors.ContainsKey(paletteColor) && colors[paletteColor] != value)
        {
          // post delayed changed event
          colors[paletteColor] = value;
          SetMapColor(paletteColor);
        }
      }
      finally
      {
        ((IDiffPalette) this).EndUpdate();
      }
    }


    private int updateLock;
    private bool isChanged;

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IDiffPalette.BeginUpdate()
    {
      updateLock++;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IDiffPalette.EndUpdate()
    {
      updateLock--;
      // Fires only when the counter returns to zero with a change pending. The flag is reset
      // before handlers run, so a handler that sets colors begins a new cycle.
      if (updateLock == 0 && isChanged)
      {
        isChanged = false;
        InternalPerformChanged();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InternalPerformChanged()
    {
      if (changed != null)
        changed(this, EventArgs.Empty);
    }

    private event EventHandler changed;

    public event EventHandler Changed
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        EventHandler originalValue;
        EventHandler prevValue = changed;
        do
        {
          originalValue = prevValue;
          // Retries the CompareExchange until no other thread has replaced the delegate between
          // the read and the write, so concurrent subscriptions are not lost.
          prevValue = Interlocked.CompareExchange(ref changed, originalValue + value, originalValue);
        } while (!ReferenceEquals(prevValue, originalValue));
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        EventHandler originalValue;
        EventHandler prevValue = changed;
        do
        {
          originalValue = prevValue;
          prevValue = Interlocked.CompareExchange(ref changed, originalValue - value, originalValue);
        } while (!ReferenceEquals(prevValue, originalValue));
      }
    }

    #endregion
  }
}
