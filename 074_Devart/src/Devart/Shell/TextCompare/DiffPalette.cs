/*
 * Holds a table of diff colors and lazily turns them into pens and brushes of whatever drawing
 * types a subclass builds through CreatePen and CreateBrush. Pens and the moved-block brush are
 * cached in single fields. Block fill brushes are cached per comparison state, active flag and
 * merged flag. Changing a color through SetColor drops only the cached objects built from that
 * color, so the next getter call rebuilds them. BeginUpdate and EndUpdate form a nesting counter,
 * and Changed is raised once, when the outermost EndUpdate runs after a color actually changed.
 */
namespace Devart.Shell.TextCompare
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using Devart.Shell.Compare;
  using System.Runtime.CompilerServices;

  #endregion

  /// <summary>
  /// Defines an abstract diff palette.
  /// </summary>
  public abstract class DiffPalette<TPen, TBrush>: IDiffPalette
    where TPen: class
    where TBrush: class
  {
    #region Ctor

    /// <summary>
    /// The colors field initializer has already run, so the table exists when InitializeColors
    /// fills it. InitializeColors and CreateBrush are virtual calls made from the base constructor,
    /// so a subclass override runs before that subclass's own constructor body and must not rely on
    /// state set there. emptyBrush is the transparent fallback that the brush getters return when
    /// they have no brush of their own.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected DiffPalette()
    {
      InitializeColors(colors);
      emptyBrush = CreateBrush(Color.Transparent);
    }

    #endregion

    #region Pens

    /// <summary>
    /// Gets the pen for painting a <see cref="ChunkBlock"/> border.
    /// </summary>
    public TPen BorderPen
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Built on first use from the LinkNotCoveredBorder color at width 1, and kept until
        // ClearBorderPens resets the field after that color changes.
        if (borderPen == null)
        {
          borderPen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.LinkNotCoveredBorder), 1);
        }
        return borderPen;
      }
    }

    /// <summary>
    /// Gets the pen for painting a <see cref="ChunkBlock"/> conflict border.
    /// </summary>
    public TPen ConflictBorderPen
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (conflictBorderPen == null)
        {
          conflictBorderPen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.ConflictLinkNotCoveredBorder), 1);
        }
        return conflictBorderPen;
      }
    }

    /// <summary>
    /// Gets the selection line pen for painting a conflict <see cref="ChunkBlock"/>.
    /// </summary>
    public TPen SelectionLinePen
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (selectionLinePen == null)
        {
          // Width 6 makes this pen much thicker than the 1-wide border pens; DropCachedVariable
          // resets the field when the InvalidBlock color changes.
          selectionLinePen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.InvalidBlock), 6);
        }
        return selectionLinePen;
      }
    }

    #endregion

    #region Brushes

    /// <summary>
    /// Gets the brush for painting a moved <see cref="ChunkBlock"/>.
    /// </summary>
    public TBrush MovedBlockBrush
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (movedBlockBrush == null)
        {
          // GetColor returns a non-nullable Color, so this value is set whenever the key exists; a
          // key missing from colors makes the lookup throw.
          Color? color = ((IDiffPalette) this).GetColor(DiffPaletteColors.MovedBlock);
          if (color.HasValue)
          {
            movedBlockBrush = CreateBrush(color.Value);
          }
        }
        return movedBlockBrush == null ? emptyBrush : movedBlockBrush;
      }
    }

    /// <summary>
    /// Gets the brush filling a block depending on the state and the block flags.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TBrush GetBlockBrush(ComparisonState state, bool isActiveBlock, bool isMergedBlock, bool showModifiedBlock)
    {
      // Hidden modified blocks return before the cache lookup, so no brush is built or stored for
      // this case.
      if (!showModifiedBlock && state == ComparisonState.Modified)
      {
        return emptyBrush;
      }

      TBrush result;
      // The key combines all three inputs, so one state can have up to four cached brushes, one
      // per active/merged combination.
      BlockBrushKey key = new BlockBrushKey(state, isActiveBlock, isMergedBlock);

      brushes.TryGetValue(key, out result);
      if (result == null)
      {
        IDiffPalette thisPalette = this;
        Color? color = null;

        // Only Modified, AddedLeft and Missing have a fill color; any other state leaves color
        // null, caches nothing and ends with emptyBrush.
        switch (state)
        {
          case ComparisonState.Modified:
            color = thisPalette.GetColor(DiffPaletteColors.ModifiedBlock);
            break;
          case ComparisonState.AddedLeft:
            color = thisPalette.GetColor(DiffPaletteColors.NewBlock);
            break;
          case ComparisonState.Missing:
            color = thisPalette.GetColor(DiffPaletteColors.MissingBlock);
            break;
        }
        if (color.HasValue)
        {
          // The active transform wins over the merged one. For example, Modified with both flags
          // true gets TransformToActiveBlockColor applied to the ModifiedBlock color, but it is
          // still cached under a key of its own.
          if (isActiveBlock)
          {
            color = DefaultColors.TransformToActiveBlockColor(color.Value);
          }
          else if (isMergedBlock)
          {
            color = DefaultColors.TransformToMergedBlockColor(color.Value);
          }
          result = CreateBrush(color.Value);
        }
        if (result != null)
        {
          brushes[key] = result;
        }
      }
      return result != null ? result : emptyBrush;
    }

    #endregion

    #region Custom Virtual Methods

    /// <summary>
    /// Initializes the source dictionary of colors with <see cref="DefaultColors"/> values.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void InitializeColors(Dictionary<DiffPaletteColors, Color> colors)
    {
      // Add throws on a key already present, so clearing first lets the method run more than once.
      colors.Clear();
      colors.Add(DiffPaletteColors.ModifiedBlock, DefaultColors.DefaultModifiedBlockColor);
      colors.Add(DiffPaletteColors.NewBlock, DefaultColors.DefaultNewBlockColor);
      colors.Add(DiffPaletteColors.MissingBlock, DefaultColors.DefaultMissingBlockColor);
      colors.Add(DiffPaletteColors.MovedBlock, DefaultColors.DefaultMovedBlockColor);
      colors.Add(DiffPaletteColors.LinkNotCoveredBorder, DefaultColors.LightThemeBlockBorderColor);
      colors.Add(DiffPaletteColors.ConflictLinkNotCoveredBorder, DefaultColors.LightThemeConflictBlockBorderColor);
      colors.Add(DiffPaletteColors.InvalidBlock, DefaultColors.LightThemeSelectionLineColor);
    }

    /// <summary>
    /// Clears the <see cref="BorderPen"/>.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void ClearBorderPens()
    {
      Release(borderPen);
      borderPen = null;
    }

    /// <summary>
    /// Clears the <see cref="ConflictBorderPen"/>.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void ClearConflictBorderPens()
    {
      Release(conflictBorderPen);
      conflictBorderPen = null;
    }

    /// <summary>
    /// Creates a pen with the <paramref name="color"/> and <paramref name="width"/>.
    /// </summary>
    protected abstract TPen CreatePen(Color color, Int32 width);

    /// <summary>
    /// Creates a brush with the <paramref name="color"/>.
    /// </summary>
    protected abstract TBrush CreateBrush(Color color);

    #endregion

    #region Auxiliary Methods

    /// <summary>
    /// Removes every cached fill brush for one state, whatever its flags, so GetBlockBrush rebuilds
    /// them from the new color.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ClearBrushes(ComparisonState comparisonState)
    {
      // Keys are gathered first because removing entries while enumerating Keys makes the
      // enumerator throw; capacity 4 matches the four flag combinations per state.
      List<BlockBrushKey> keysToRemove = new List<BlockBrushKey>(4);
      foreach (BlockBrushKey key in brushes.Keys)
      {
        if (key.State == comparisonState)
        {
          keysToRemove.Add(key);
        }
      }
      foreach (BlockBrushKey key in keysToRemove)
      {
        Release(brushes[key]);
        brushes.Remove(key);
      }
    }

    /// <summary>
    /// Disposes the value only if its runtime type implements IDisposable, since TPen and TBrush
    /// are only constrained to reference types; the as cast skips null.
    /// </summary>
    private static void Release(object value)
    {
      IDisposable disposable = value as IDisposable;
      if (disposable != null)
        disposable.Dispose();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DropCachedVariable(DiffPaletteColors palleteColor)
    {
      ((IDiffPalette) this).BeginUpdate();
      changed = true;
      try
      {
        switch (palleteColor)
        {
          case DiffPaletteColors.ModifiedBlock:
            ClearBrushes(ComparisonState.Modified);
            break;
          case DiffPaletteColors.NewBlock:
            ClearBrushes(ComparisonState.AddedLeft);
            break;
          case DiffPaletteColors.MissingBlock:
            ClearBrushes(ComparisonState.Missing);
            break;
          case DiffPaletteColors.LinkNotCoveredBorder:
            ClearBorderPens();
            break;
          case DiffPaletteColors.ConflictLinkNotCoveredBorder:
            ClearConflictBorderPens();
            break;
          case DiffPaletteColors.MovedBlock:
            movedBlockBrush = null;
            break;
          case DiffPaletteColors.InvalidBlock:
            selectionLinePen = null;
            break;
        }
      }
      finally
      {
        ((IDiffPalette) this).EndUpdate();
      }
    }

    #endregion

    #region IDiffPalette Memebrs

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
        // Only a key already in the table with a different value causes work; unknown keys are
        // ignored rather than added, and an equal value raises no event.
        if (colors.ContainsKey(paletteColor) && colors[paletteColor] != value)
        {
          // post delayed changed event
          colors[paletteColor] = value;
          DropCachedVariable(paletteColor);
        }
      }
      finally
      {
        ((IDiffPalette) this).EndUpdate();
      }
    }


    /// <summary>
    /// updateLock counts open BeginUpdate calls; changed records that a color changed while the
    /// counter was above zero.
    /// </summary>
    private int updateLock;
    private bool changed;

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IDiffPalette.BeginUpdate()
    {
      updateLock++;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IDiffPalette.EndUpdate()
    {
      updateLock--;
      // Trace of one SetColor: its BeginUpdate makes the counter 1, and DropCachedVariable raises
      // it to 2 and sets changed. Its EndUpdate drops the counter to 1 without firing, and the
      // outer EndUpdate reaches 0 and fires once. The flag is reset before handlers run, so a
      // handler that sets colors starts a new cycle.
      if (updateLock == 0 && changed)
      {
        changed = false;
        InternalPerformChanged();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InternalPerformChanged()
    {
      if (changedDelegate != null)
      {
        changedDelegate(this, EventArgs.Empty);
      }
    }

    private event EventHandler changedDelegate;

    public event EventHandler Changed
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        // CompareExchange stores the combined delegate only if the field still holds
        // originalValue; if another thread replaced the field in the meantime, the returned value
        // differs and the loop retries with it.
        EventHandler originalValue;
        EventHandler prevValue = this.changedDelegate;
        do
        {
          originalValue = prevValue;
          prevValue = System.Threading.Interlocked.CompareExchange(ref this.changedDelegate, originalValue + value,
            originalValue);
        } while (!ReferenceEquals(prevValue, originalValue));
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        EventHandler originalValue;
        EventHandler prevValue = this.changedDelegate;
        do
        {
          originalValue = prevValue;
          prevValue = System.Threading.Interlocked.CompareExchange(ref this.changedDelegate, originalValue - value,
            originalValue);
        } while (!ReferenceEquals(prevValue, originalValue));
      }
    }

    #endregion

    #region Private Fields

    private Dictionary<DiffPaletteColors, Color> colors = new Dictionary<DiffPaletteColors, Color>();
    private readonly TBrush emptyBrush;
    private TBrush movedBlockBrush;
    private TPen borderPen;
    private TPen conflictBorderPen;
    private TPen selectionLinePen;
    private readonly Dictionary<BlockBrushKey, TBrush> brushes =
      new Dictionary<BlockBrushKey, TBrush>();

    #endregion

    #region BlockBrushKey

    /// <summary>
    /// A struct without its own equality members, so dictionary lookups use the default
    /// field-by-field value equality; equal state and flags find the same entry.
    /// </summary>
    private struct BlockBrushKey
    {
      public readonly ComparisonState State;
      public readonly Boolean IsActiveBlock;
      public readonly Boolean IsMergedBlock;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public BlockBrushKey(ComparisonState state, Boolean isActiveBlock, Boolean isMergedBlock)
      {
        this.State = state;
        this.IsActiveBlock = isActiveBlock;
        this.IsMergedBlock = isMergedBlock;
      }
    }

    #endregion
  }
}
