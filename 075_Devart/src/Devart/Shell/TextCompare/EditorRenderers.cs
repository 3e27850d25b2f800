/*
 * Supplies colors, pens and brushes for diff highlighting, and draws diff blocks with them in GDI+
 * or WPF. Each palette keeps a color table and builds drawing objects from it lazily, caching them
 * per comparison state. SetColor drops only the cached objects that depend on the changed color
 * and raises Changed once, when the outermost BeginUpdate/EndUpdate pair closes. The renderers
 * read the shared palette Instance objects to fill block bands, draw border and selection lines,
 * and blit merge buttons cut from one embedded image strip; EditorRendererUtils maps each button
 * state to its slot in that strip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Shell.Compare;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.VisualStudio.PlatformUI;
using Devart.Shell.Utils;
using System.Reflection;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Palette for the map view: a GDI+ brush per comparison state, cached separately for active and
  /// child blocks.
  /// </summary>
  public class MapDiffPalette : IDiffPalette
  {
    public System.Drawing.Brush GetMapBrush(ComparisonState state, bool isActiveBlock)
    {
      System.Drawing.Brush brush;
      // A missing key and an entry nulled by ClearMapBrushes both leave brush null, which triggers
      // a rebuild below.
      if (isActiveBlock)
        m_lightThemeActiveBrushes.TryGetValue(state, out brush);
      else
        m_lightThemeChildBrushes.TryGetValue(state, out brush);
      if (brush == null)
      {
        IDiffPalette p = this;
        bool activeBlock = isActiveBlock;
        // States map to palette colors as written: Missing uses ModifiedBlockColor and Conflict
        // uses MissingBlockColor. Any other state leaves brush null.
        switch (state)
        {
          case ComparisonState.Missing:
            brush = CreateBrush(p.GetColor(DiffPaletteColors.ModifiedBlockColor), activeBlock);
            break;
          case ComparisonState.New:
            brush = CreateBrush(p.GetColor(DiffPaletteColors.NewBlockColor), activeBlock);
            break;
          case ComparisonState.Conflict:
            brush = CreateBrush(p.GetColor(DiffPaletteColors.MissingBlockColor), activeBlock);
            break;
          case ComparisonState.Moved:
            brush = CreateBrush(p.GetColor(DiffPaletteColors.MovedBlockColor), activeBlock);
            break;
        }
        // Only built brushes are cached, so an unmapped state is looked up again on every call.
        if (brush != null)
        {
          if (isActiveBlock)
            m_lightThemeActiveBrushes[state] = brush;
          else
            m_lightThemeChildBrushes[state] = brush;
        }
      }
      // Unmapped states draw with the transparent stock brush instead of returning null.
      return brush ?? System.Drawing.Brushes.Transparent;
    }

    private System.Drawing.Brush CreateBrush(System.Drawing.Color color, bool isActiveBlock)
    {
      // Forces full opacity, so any alpha set through SetColor is ignored for map brushes.
      color = System.Drawing.Color.FromArgb(255, color);
      return new SolidBrush(color);
    }

    /// <summary>
    /// Disposes both cached brushes for the state and leaves null entries, so the next GetMapBrush
    /// rebuilds them from the current color.
    /// </summary>
    private void ClearMapBrushes(ComparisonState state)
    {
      System.Drawing.Brush brush;
      if (m_lightThemeActiveBrushes.TryGetValue(state, out brush) && brush != null)
        brush.Dispose();
      if (m_lightThemeChildBrushes.TryGetValue(state, out brush) && brush != null)
        brush.Dispose();
      m_lightThemeActiveBrushes[state] = null;
      m_lightThemeChildBrushes[state] = null;
    }

    /// <summary>
    /// Raises the flag inside its own Begin/EndUpdate pair, so Changed fires only when the caller's
    /// outermost EndUpdate brings the count to zero.
    /// </summary>
    private void OnPaletteBlocksColorChanged(DiffPaletteColors paletteColor)
    {
      ((IDiffPalette) this).BeginUpdate();
      m_isPaletteChanged = true;
      try
      {
        switch (paletteColor)
        {
          case DiffPaletteColors.ModifiedBlockColor:
            ClearMapBrushes(ComparisonState.Missing);
            break;
          case DiffPaletteColors.NewBlockColor:
            ClearMapBrushes(ComparisonState.New);
            break;
          case DiffPaletteColors.MissingBlockColor:
            ClearMapBrushes(ComparisonState.Conflict);
            break;
          case DiffPaletteColors.MovedBlockColor:
            ClearMapBrushes(ComparisonState.Moved);
            break;
        }
      }
      finally
      {
        ((IDiffPalette) this).EndUpdate();
      }
    }
    private void OnPaletteChanged()
    {
      if (m_changed != null)
        m_changed(this, EventArgs.Empty);
    }

    /// <summary>
    /// Shared instance; color changes made through it affect every consumer that reads it.
    /// </summary>
    public static readonly MapDiffPalette Instance = new MapDiffPalette();
    /// <summary>
    /// Holds only these four keys, so GetColor throws KeyNotFoundException for any other palette
    /// color, and SetColor ignores them.
    /// </summary>
    private readonly Dictionary<DiffPaletteColors, System.Drawing.Color> m_lightThemeColors = new Dictionary<DiffPaletteColors, System.Drawing.Color>
          {
            { DiffPaletteColors.ModifiedBlockColor, DefaultColors.DefaultModifiedBlockColor },
            { DiffPaletteColors.NewBlockColor, DefaultColors.DefaultNewBlockColor },
            { DiffPaletteColors.MissingBlockColor, DefaultColors.DefaultMissingBlockColor },
            { DiffPaletteColors.MovedBlockColor, DefaultColors.DefaultMovedBlockColor },
          };
    private readonly Dictionary<ComparisonState, System.Drawing.Brush> m_lightThemeChildBrushes = new Dictionary<ComparisonState, System.Drawing.Brush>();
    private readonly Dictionary<ComparisonState, System.Drawing.Brush> m_lightThemeActiveBrushes = new Dictionary<ComparisonState, System.Drawing.Brush>();
    /// <summary>
    /// Nesting depth of BeginUpdate calls; Changed is raised only when it returns to zero.
    /// </summary>
    private int m_updateCount;
    private bool m_isPaletteChanged;
    private EventHandler m_changed;

    public MapDiffPalette()
    {
    }

    /// <summary>
    /// Subscribes lock-free: the delegate is combined and swapped in with CompareExchange, retrying
    /// when another thread replaced m_changed in between.
    /// </summary>
    public event EventHandler Changed
    {
      add
      {
        EventHandler eventHandler = m_changed;
        EventHandler instance;
        do
        {
          instance = eventHandler;
          EventHandler value2 = (EventHandler) Delegate.Combine(instance, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_changed, value2, instance);
        }
        while ((object) eventHandler != (object) instance);
      }
      remove
      {
        EventHandler eventHandler = m_changed;
        EventHandler instance;
        do
        {
          instance = eventHandler;
          EventHandler value2 = (EventHandler) Delegate.Remove(instance, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_changed, value2, instance);
        }
        while ((object) eventHandler != (object) instance);
      }
    }

    /// <summary>
    /// Indexer lookup, so an unknown key throws instead of returning a default color.
    /// </summary>
    System.Drawing.Color IDiffPalette.GetColor(DiffPaletteColors paletteColor)
    {
      return m_lightThemeColors[paletteColor];
    }

    void IDiffPalette.SetColor(DiffPaletteColors paletteColor, System.Drawing.Color value)
    {
      ((IDiffPalette) this).BeginUpdate();
      try
      {
        // Returning here still runs the finally block, so the update count stays balanced even
        // when nothing changed.
        if (!m_lightThemeColors.ContainsKey(paletteColor) || m_lightThemeColors[paletteColor] == value)
          return;
        m_lightThemeColors[paletteColor] = value;
        OnPaletteBlocksColorChanged(paletteColor);
      }
      finally
      {
        ((IDiffPalette) this).EndUpdate();
      }
    }

    void IDiffPalette.BeginUpdate()
    {
      ++m_updateCount;
    }

    /// <summary>
    /// Example: SetColor raises the count to 1 and OnPaletteBlocksColorChanged to 2. The inner
    /// EndUpdate drops it to 1 with no event; the outer EndUpdate reaches 0 and raises Changed
    /// once.
    /// </summary>
    void IDiffPalette.EndUpdate()
    {
      --m_updateCount;
      if (m_updateCount != 0 || !m_isPaletteChanged)
        return;
      m_isPaletteChanged = false;
      OnPaletteChanged();
    }
  }

  /// <summary>
  /// GDI+ palette that adds dotted variants of the two border pens.
  /// </summary>
  public sealed class GdiPlusDiffPalette : DiffPalette<System.Drawing.Pen, System.Drawing.Brush>
  {
    protected override System.Drawing.Brush CreateBrush(System.Drawing.Color color)
    {
      return new SolidBrush(color);
    }

    protected override System.Drawing.Pen CreatePen(System.Drawing.Color color, int width)
    {
      return new System.Drawing.Pen(color, (float) width);
    }

    /// <summary>
    /// Also disposes the dotted pen, so a border color change rebuilds both the solid and the
    /// dotted pen.
    /// </summary>
    protected override void ClearBorderPens()
    {
      base.ClearBorderPens();
      if (m_blockBorderBreakedPen != null)
        m_blockBorderBreakedPen.Dispose();
      m_blockBorderBreakedPen = null;
    }

    protected override void ClearConflictBorderPens()
    {
      base.ClearConflictBorderPens();
      if (m_blockConflictBorderBreakedPen != null)
        m_blockConflictBorderBreakedPen.Dispose();
      m_blockConflictBorderBreakedPen = null;
    }

    public System.Drawing.Pen BreakedLinkPen
    {
      get
      {
        if (m_blockBorderBreakedPen == null)
        {
          m_blockBorderBreakedPen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.BreakedBlockBorderColor), 1);
          // GDI+ dash lengths scale with pen width; at width 1 this gives a 1-pixel dash and a
          // 2-pixel gap.
          m_blockBorderBreakedPen.DashPattern = new float[2]{ 1f, 2f };
        }
        return m_blockBorderBreakedPen;
      }
    }

    public System.Drawing.Pen BreakedConflictLinkPen
    {
      get
      {
        if (m_blockConflictBorderBreakedPen == null)
        {
          m_blockConflictBorderBreakedPen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.BreakedConflictBlockBorderColor), 1);
          m_blockConflictBorderBreakedPen.DashPattern = new float[2]{ 1f, 2f };
        }
        return m_blockConflictBorderBreakedPen;
      }
    }

    public GdiPlusDiffPalette()
    {
    }

    public static readonly GdiPlusDiffPalette Instance = new GdiPlusDiffPalette();
    private System.Drawing.Pen m_blockBorderBreakedPen;
    private System.Drawing.Pen m_blockConflictBorderBreakedPen;
  }

  /// <summary>
  /// Shared palette logic for any pen and brush types. Colors live in one table; pens and brushes
  /// are created on first use through the abstract factories and cached until their color changes.
  /// </summary>
  public abstract class DiffPalette<TPen, TBrush> : IDiffPalette where TPen : class where TBrush : class
  {
    /// <summary>
    /// Returned for hidden or uncolored blocks, so GetBlockBrush and MovedBlockBrush always return
    /// a usable brush.
    /// </summary>
    private readonly TBrush m_transparentBrush;
    private readonly Dictionary<DiffPaletteColors, System.Drawing.Color> m_lightThemeColors = new Dictionary<DiffPaletteColors, System.Drawing.Color>
          {
            { DiffPaletteColors.ModifiedBlockColor, DefaultColors.DefaultModifiedBlockColor },
            { DiffPaletteColors.NewBlockColor, DefaultColors.DefaultNewBlockColor },
            { DiffPaletteColors.MissingBlockColor, DefaultColors.DefaultMissingBlockColor },
            { DiffPaletteColors.MovedBlockColor, DefaultColors.DefaultMovedBlockColor },
            { DiffPaletteColors.BreakedBlockBorderColor, DefaultColors.LightThemeBlockBorderColor },
            { DiffPaletteColors.BreakedConflictBlockBorderColor, DefaultColors.LightThemeConflictBlockBorderColor },
            { DiffPaletteColors.SelectionLinkColor, DefaultColors.LightThemeSelectionLineColor },
          };
    /// <summary>
    /// One brush per state/active/merged combination, so each state has at most four entries.
    /// </summary>
    private readonly Dictionary<BrushKey, TBrush> m_blockBrushes = new Dictionary<BrushKey, TBrush>();
    private TPen m_blockBorderPen;
    private TPen m_blockConflictBorderPen;
    private TPen m_deleteHighlightPen;
    private TBrush m_movedBlockBrush;
    private int m_updateCount;
    private bool m_isPaletteChanged;
    private EventHandler m_changed;

    protected DiffPalette()
    {
      // Calls the abstract factory before any derived constructor body runs, so CreateBrush
      // overrides must not rely on derived-class fields.
      m_transparentBrush = CreateBrush(System.Drawing.Color.Transparent);
    }

    protected virtual void ClearBorderPens()
    {
      Release(m_blockBorderPen);
      m_blockBorderPen = default(TPen);
    }

    protected virtual void ClearConflictBorderPens()
    {
      Release(m_blockConflictBorderPen);
      m_blockConflictBorderPen = default(TPen);
    }

    public TPen BorderPen
    {
      get
      {
        // One-pixel pen, built on first use and rebuilt after ClearBorderPens nulls it.
        if (m_blockBorderPen == null)
          m_blockBorderPen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.BreakedBlockBorderColor), 1);
        return m_blockBorderPen;
      }
    }

    public TPen ConflictBorderPen
    {
      get
      {
        if (m_blockConflictBorderPen == null)
          m_blockConflictBorderPen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.BreakedConflictBlockBorderColor), 1);
        return m_blockConflictBorderPen;
      }
    }

    public TPen SelectionLinePen
    {
      get
      {
        // Six pixels wide; it is rebuilt with the new color after SelectionLinkColor changes.
        if (m_deleteHighlightPen == null)
          m_deleteHighlightPen = CreatePen(((IDiffPalette) this).GetColor(DiffPaletteColors.SelectionLinkColor), 6);
        return m_deleteHighlightPen;
      }
    }

    public TBrush MovedBlockBrush
    {
      get
      {
        if (m_movedBlockBrush == null)
        {
          System.Drawing.Color? color = new System.Drawing.Color?(((IDiffPalette) this).GetColor(DiffPaletteColors.MovedBlockColor));
          if (color.HasValue)
            m_movedBlockBrush = CreateBrush(color.Value);
        }
        // The moved-block brush is cached until MovedBlockColor changes.
        return m_movedBlockBrush ?? m_transparentBrush;
      }
    }

    public TBrush GetBlockBrush(ComparisonState state, bool isActiveBlock, bool isMergedBlock, bool showModifiedBlock)
    {
      // When modified blocks are hidden, Missing blocks get the transparent brush, and nothing is
      // cached for them.
      if (!showModifiedBlock && state == ComparisonState.Missing)
        return m_transparentBrush;
      TBrush instance;
      // Both flags are part of the key, so active and merged variants of the same state are cached
      // separately.
      BrushKey key = new BrushKey(state, isActiveBlock, isMergedBlock);
      m_blockBrushes.TryGetValue(key, out instance);
      if (instance == null)
      {
        var p = (IDiffPalette) this;
        System.Drawing.Color? color = new System.Drawing.Color?();
        // Only Missing, New and Conflict get a color; other states, Moved included, fall through
        // to the transparent brush uncached.
        switch (state)
        {
          case ComparisonState.Missing:
            color = new System.Drawing.Color?(p.GetColor(DiffPaletteColors.ModifiedBlockColor));
            break;
          case ComparisonState.New:
            color = new System.Drawing.Color?(p.GetColor(DiffPaletteColors.NewBlockColor));
            break;
          case ComparisonState.Conflict:
            color = new System.Drawing.Color?(p.GetColor(DiffPaletteColors.MissingBlockColor));
            break;
        }
        if (color.HasValue)
        {
          // The active flag wins over the merged flag; a block that is both gets the active tint.
          if (isActiveBlock)
            color = new System.Drawing.Color?(DefaultColors.TransformToActiveBlockColor(color.Value));
          else if (isMergedBlock)
            color = new System.Drawing.Color?(DefaultColors.TransformToMergedBlockColor(color.Value));
          instance = CreateBrush(color.Value);
        }
        if (instance != null)
          m_blockBrushes[key] = instance;
      }
      return instance ?? m_transparentBrush;
    }

    protected abstract TPen CreatePen(System.Drawing.Color color, int width);

    protected abstract TBrush CreateBrush(System.Drawing.Color color);

    private void RemoveBrushesForState(ComparisonState state)
    {
      // Keys are gathered first because a Dictionary cannot be changed while its Keys are
      // enumerated. A capacity of 4 covers the two boolean flags per state.
      List<BrushKey> brushKeyList = new List<BrushKey>(4);
      foreach (BrushKey index in m_blockBrushes.Keys)
      {
        if (index.State == state)
          brushKeyList.Add(index);
      }
      foreach (BrushKey key in brushKeyList)
      {
        Release(m_blockBrushes[key]);
        m_blockBrushes.Remove(key);
      }
    }

    /// <summary>
    /// Disposes IDisposable values such as GDI+ pens and brushes; WPF brushes are not IDisposable,
    /// so for them this does nothing.
    /// </summary>
    private static void Release(object value)
    {
      IDisposable disposable = value as IDisposable;
      if (disposable != null)
        disposable.Dispose();
    }

    /// <summary>
    /// Maps each palette color to the cached objects built from it and drops only those. The next
    /// property or GetBlockBrush call then rebuilds them with the new color.
    /// </summary>
    private void OnPaletteBlocksColorChanged(DiffPaletteColors paletteColor)
    {
      ((IDiffPalette) this).BeginUpdate();
      m_isPaletteChanged = true;
      try
      {
        switch (paletteColor)
        {
          case DiffPaletteColors.ModifiedBlockColor:
            RemoveBrushesForState(ComparisonState.Missing);
            break;
          case DiffPaletteColors.NewBlockColor:
            RemoveBrushesForState(ComparisonState.New);
            break;
          case DiffPaletteColors.MissingBlockColor:
            RemoveBrushesForState(ComparisonState.Conflict);
            break;
          case DiffPaletteColors.BreakedBlockBorderColor:
            ClearBorderPens();
            break;
          case DiffPaletteColors.BreakedConflictBlockBorderColor:
            ClearConflictBorderPens();
            break;
          case DiffPaletteColors.MovedBlockColor:
            // Dropped without disposal; MovedBlockBrush recreates it from MovedBlockColor on next
            // access.
            m_movedBlockBrush = default(TBrush);
            break;
          case DiffPaletteColors.SelectionLinkColor:
            m_deleteHighlightPen = default(TPen);
            break;
        }
      }
      finally
      {
        ((IDiffPalette) this).EndUpdate();
      }
    }
    private void OnPaletteChanged()
    {
      if (m_changed != null)
        m_changed(this, EventArgs.Empty);
    }

    /// <summary>
    /// Dictionary key whose default struct equality compares all three fields.
    /// </summary>
    private struct BrushKey
    {
      public readonly ComparisonState State;
      public readonly bool IsActiveBlock;
      public readonly bool IsMergedBlock;

      public BrushKey(ComparisonState state, bool active, bool merged)
      {
        State = state;
        IsActiveBlock = active;
        IsMergedBlock = merged;
      }
    }

    public event EventHandler Changed
    {
      add
      {
        EventHandler eventHandler = m_changed;
        EventHandler instance;
        do
        {
          instance = eventHandler;
          EventHandler value2 = (EventHandler) Delegate.Combine(instance, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_changed, value2, instance);
        }
        while ((object) eventHandler != (object) instance);
      }
      remove
      {
        EventHandler eventHandler = m_changed;
        EventHandler instance;
        do
        {
          instance = eventHandler;
          EventHandler value2 = (EventHandler) Delegate.Remove(instance, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_changed, value2, instance);
        }
        while ((object) eventHandler != (object) instance);
      }
    }

    System.Drawing.Color IDiffPalette.GetColor(DiffPaletteColors paletteColor)
    {
      return m_lightThemeColors[paletteColor];
    }

    void IDiffPalette.SetColor(DiffPaletteColors paletteColor, System.Drawing.Color value)
    {
      ((IDiffPalette) this).BeginUpdate();
      try
      {
        if (!m_lightThemeColors.ContainsKey(paletteColor) || m_lightThemeColors[paletteColor] == value)
          return;
        m_lightThemeColors[paletteColor] = value;
        OnPaletteBlocksColorChanged(paletteColor);
      }
      finally
      {
        ((IDiffPalette) this).EndUpdate();
      }
    }

    void IDiffPalette.BeginUpdate()
    {
      ++m_updateCount;
    }

    /// <summary>
    /// Changed fires only when the count returns to zero after a real change, and the flag is reset
    /// first.
    /// </summary>
    void IDiffPalette.EndUpdate()
    {
      --m_updateCount;
      if (m_updateCount != 0 || !m_isPaletteChanged)
        return;
      m_isPaletteChanged = false;
      OnPaletteChanged();
    }
  }

  /// <summary>
  /// WPF palette: converts System.Drawing colors to WPF solid brushes and pens.
  /// </summary>
  public sealed class WpfDiffPalette : DiffPalette<System.Windows.Media.Pen, System.Windows.Media.Brush>
  {
    protected override System.Windows.Media.Brush CreateBrush(System.Drawing.Color color)
    {
      // Copies alpha and RGB channels directly, so transparency is kept.
      return new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
    }

    protected override System.Windows.Media.Pen CreatePen(System.Drawing.Color color, int width)
    {
      System.Windows.Media.Brush brush = CreateBrush(color);
      // Each pen gets its own brush instance rather than a cached block brush.
      return new System.Windows.Media.Pen(brush, (double) width);
    }

    public WpfDiffPalette()
    {
    }

    public static readonly WpfDiffPalette Instance = new WpfDiffPalette();
  }

  public static class EditorRendererUtils
  {
    public const int MergeButtonWidth = 14;
    public const int MergeButtonHeight = 11;

    public static Stream GetMergeBitmapsStream()
    {
      return Assembly.GetExecutingAssembly().GetManifestResourceStream("Images.TextCompareMerge.png");
    }
    /// <summary>
    /// Finds the image-strip slot for a merge button. Each sync mode takes six slots: three for the
    /// source side and the next three for the other side.
    /// </summary>
    public static int GetMergeBitmapIndex(SyncMode syncMode, MergeButtonState buttonState, bool isSource)
    {
      // Clears the bit with value 16 so that flag does not shift the index.
      syncMode = (SyncMode)(((int)syncMode) & ~16);
      // Example: sync mode 1, button state 2 and isSource false give 1*6 + 2 + 3 = 11.
      int index = ((int)syncMode) * 6 + (int)buttonState;
      if (!isSource)
        index += 3;
      return index;
    }
  }

  public class GdiPlusEditorRenderer : IDiffEditorRenderer
  {
    private static ImageStrip s_mergeBitmaps;
    private readonly Graphics m_graphics;
    private readonly int m_canvasWidth;

    /// <summary>
    /// Loads the shared strip once, cut into 14×11 cells to match MergeButtonWidth/Height.
    /// </summary>
    private static void InitBitmaps()
    {
      if (s_mergeBitmaps != null)
        return;
      s_mergeBitmaps = new ImageStrip(EditorRendererUtils.GetMergeBitmapsStream(), 14, 11);
    }

    public GdiPlusEditorRenderer(ITextEditor textEditor, System.Drawing.Graphics graphics)
    {
      // The editor width is read once, so a renderer draws with the width it had when it was
      // created.
      m_canvasWidth = ((System.Drawing.Size) ((IPropertyProvider) textEditor).GetProperty("ClientSize")).Width;
      m_graphics = graphics;
    }

    /// <summary>
    /// Fills a full-width band from y1 to y2. Missing blocks also get border lines at both edges,
    /// and a zero-height block is drawn as a single line.
    /// </summary>
    public void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks)
    {
      GdiPlusDiffPalette diffPalette = GdiPlusDiffPalette.Instance;
      System.Drawing.Pen pen = isConflicted ? diffPalette.ConflictBorderPen : diffPalette.BorderPen;
      // Example: New at 10..10 draws only a line at 10; Missing at 10..30 draws lines at 10 and 30
      // around a 20-pixel fill.
      if (state == ComparisonState.Missing || y1 == y2)
        DrawHelper.SafeDrawLine(m_graphics, pen, 0.0f, y1, m_canvasWidth, y1);
      if (y1 == y2)
        return;
      // For hidden Missing blocks this brush is transparent, so only the border lines show.
      DrawHelper.SafeFillRectangle(m_graphics, diffPalette.GetBlockBrush(state, isActiveBlock, isMergedBlock, isShowModifiedBlocks), new Rectangle(0, y1, m_canvasWidth, y2 - y1));
      if (state != ComparisonState.Missing)
        return;
      DrawHelper.SafeDrawLine(m_graphics, pen, 0.0f, y2, m_canvasWidth, y2);
    }

    /// <summary>
    /// Zero-height moved blocks draw nothing.
    /// </summary>
    public void DrawMovedBlock(int y1, int y2)
    {
      if (y1 == y2)
        return;
      DrawHelper.SafeFillRectangle(m_graphics, GdiPlusDiffPalette.Instance.MovedBlockBrush, new Rectangle(0, y1, m_canvasWidth, y2 - y1));
    }

    public void DrawButton(SyncMode syncMode, MergeButtonState buttonState, bool isSource, int x, int y)
    {
      InitBitmaps();
      DrawHelper.SafeDrawImageUnscaled(m_graphics, s_mergeBitmaps[EditorRendererUtils.GetMergeBitmapIndex(syncMode, buttonState, isSource)], x, y);
    }

    public void DrawSelectionLine(int x, int y1, int y2)
    {
      System.Drawing.Pen pen = GdiPlusDiffPalette.Instance.SelectionLinePen;
      // The pen is shared, so this alignment stays set on it for every later user; centered, the
      // 6-pixel line straddles x.
      pen.Alignment = PenAlignment.Center;
      DrawHelper.SafeDrawLine(m_graphics, pen, x, y1, x, y2);
    }
  }

  public class WpfEditorRenderer : IDiffEditorRenderer
  {
    private static BitmapImage[] s_mergeBitmaps;
    private readonly DrawingContext m_drawingContext;
    private readonly Canvas m_canvas;

    /// <summary>
    /// Scales device units down to logical units for all later drawing, so callers pass
    /// device-pixel coordinates.
    /// </summary>
    public WpfEditorRenderer(Canvas renderCanvas, DrawingContext dc)
    {
      m_canvas = renderCanvas;
      m_drawingContext = dc;
      dc.PushTransform((Transform) new ScaleTransform(DpiHelper.DeviceToLogicalUnitsScalingFactorX, DpiHelper.DeviceToLogicalUnitsScalingFactorY));
    }

    /// <summary>
    /// Cuts the 24 button images (four sync modes times six) out of the strip. On failure the error
    /// is traced, s_mergeBitmaps stays null, and InitBitmaps retries on the next DrawButton call.
    /// </summary>
    private static void InitBitmaps()
    {
      if (s_mergeBitmaps != null)
        return;
      try
      {
        Stream manifestResourceStream = EditorRendererUtils.GetMergeBitmapsStream();
        BitmapImage[] mergeBitmaps = new BitmapImage[24];
        for (int index = 0; index < mergeBitmaps.Length; ++index)
        {
          BitmapImage bitmapImage = new BitmapImage();
          bitmapImage.BeginInit();
          bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
          // Every BitmapImage decodes from the start of the same stream.
          manifestResourceStream.Position = 0;
          bitmapImage.StreamSource = manifestResourceStream;
          // Selects the 14×11 cell at x = index*14; for example, index 11 starts at x = 154.
          bitmapImage.SourceRect = new Int32Rect(index * 14, 0, 14, 11);
          bitmapImage.EndInit();
          mergeBitmaps[index] = bitmapImage;
        }
        // OnLoad caching decodes each image during EndInit, so the stream can be closed
        // afterwards.
        manifestResourceStream.Dispose();
        s_mergeBitmaps = mergeBitmaps;
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
      }
    }
    public void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks)
    {
      // Inverted ranges are skipped; both edges then move down one pixel before drawing.
      if (y2 < y1)
        return;
      ++y1;
      ++y2;
      WpfDiffPalette diffPalette = WpfDiffPalette.Instance;
      System.Windows.Media.Pen pen = isConflicted ? diffPalette.ConflictBorderPen : diffPalette.BorderPen;
      // ActualWidth is in logical units; multiplying by this factor converts it to device units,
      // which the pushed transform then scales back to the canvas width.
      if (state == ComparisonState.Missing || y1 == y2)
        m_drawingContext.DrawLine(pen, new System.Windows.Point(0.0, (double) y1), new System.Windows.Point(m_canvas.ActualWidth * DpiHelper.LogicalToDeviceUnitsScalingFactorX, (double) y1));
      if (y1 == y2)
        return;
      m_drawingContext.DrawRectangle(diffPalette.GetBlockBrush(state, isActiveBlock, isMergedBlock, isShowModifiedBlocks), null, new Rect(0.0, (double) y1, m_canvas.ActualWidth * DpiHelper.LogicalToDeviceUnitsScalingFactorX, (double) (y2 - y1)));
      if (state != ComparisonState.Missing)
        return;
      m_drawingContext.DrawLine(pen, new System.Windows.Point(0.0, (double) y2), new System.Windows.Point(m_canvas.ActualWidth * DpiHelper.LogicalToDeviceUnitsScalingFactorX, (double) y2));
    }

    public void DrawMovedBlock(int y1, int y2)
    {
      if (y2 < y1)
        return;
      ++y1;
      ++y2;
      if (y1 == y2)
        return;
      m_drawingContext.DrawRectangle(WpfDiffPalette.Instance.MovedBlockBrush, null, new Rect(0.0, (double) y1, m_canvas.ActualWidth * DpiHelper.LogicalToDeviceUnitsScalingFactorX, (double) (y2 - y1)));
    }

    public void DrawButton(SyncMode syncMode, MergeButtonState buttonState, bool isSource, int x, int y)
    {
      InitBitmaps();
      // Null only when the strip failed to load, in which case the button is not drawn.
      if (s_mergeBitmaps == null)
        return;
      BitmapImage bitmapImage = s_mergeBitmaps[EditorRendererUtils.GetMergeBitmapIndex(syncMode, buttonState, isSource)];
      // Uses the bitmap's own Width and Height rather than the 14×11 pixel constants.
      m_drawingContext.DrawImage(bitmapImage, new Rect(x, y, (double) bitmapImage.Width, (double) bitmapImage.Height));
    }

    public void DrawSelectionLine(int x, int y1, int y2)
    {
      System.Windows.Media.Pen selectionLinePen = WpfDiffPalette.Instance.SelectionLinePen;
      m_drawingContext.DrawLine(selectionLinePen, new System.Windows.Point(x, y1), new System.Windows.Point(x, y2));
    }
  }
}
