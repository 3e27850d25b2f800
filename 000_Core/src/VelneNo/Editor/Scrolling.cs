using System;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The edit control's scrolling under its property API, over the control's
  /// RichTextScrollManager (080). 077's ImageScrolling derives from it to put images on the
  /// split buttons.
  /// </summary>
  internal class Scrolling : IScrolling
  {
    private readonly ISyntaxEdit owner;
    private ScrollingOptions extraOptions;
    private int defaultHorzScrollSize;

    public Scrolling(ISyntaxEdit owner)
    {
      this.owner = owner;
    }

    public ISyntaxEdit Owner
    {
      get { return owner; }
    }

    /// <summary>080's scroll manager of the owner (null for an owner that is no editor control).</summary>
    protected RichTextScrollManager Manager
    {
      get
      {
        EditorHost2 host = owner as EditorHost2;
        return host != null ? host.GetScrollManager() : null;
      }
    }

    public int WindowOriginX
    {
      get { return Manager != null ? Manager.GetHorizontalOffset() : 0; }
      set { if (Manager != null) Manager.SetHorizontalOffset(value); }
    }

    public int WindowOriginY
    {
      get { return Manager != null ? Manager.GetVerticalOffset() : 0; }
      set { if (Manager != null) Manager.SetVerticalOffset(value); }
    }

    public ScrollBar VScrollBar
    {
      get { return Manager != null ? Manager.GetVerticalScrollBar() : null; }
    }

    public ScrollBar HScrollBar
    {
      get { return Manager != null ? Manager.GetHorizontalScrollBar() : null; }
    }

    /// <summary>The options; those with a cn bit go to the scroll manager, the others are kept here.</summary>
    public ScrollingOptions Options
    {
      get
      {
        ScrollingOptions value = extraOptions;
        if (Manager != null)
          value |= (ScrollingOptions)(int)Manager.GetFlags();
        return value;
      }
      set
      {
        const ScrollingOptions mapped = ScrollingOptions.SmoothScroll | ScrollingOptions.AllowSplitHorz | ScrollingOptions.AllowSplitVert;
        extraOptions = value & ~mapped;
        if (Manager != null)
        {
          cn flags = Manager.GetFlags() & ~(cn)(int)mapped;
          Manager.SetFlags(flags | (cn)(int)(value & mapped));
        }
      }
    }

    public RichTextBoxScrollBars ScrollBars
    {
      get { return Manager != null ? Manager.GetScrollBars() : RichTextBoxScrollBars.None; }
      set { if (Manager != null) Manager.SetScrollBars(value); }
    }

    public bool VertScrollbarVisible
    {
      get { return Manager != null && Manager.IsVerticalScrollBarVisible(); }
    }

    public bool HorzScrollbarVisible
    {
      get { return Manager != null && Manager.IsHorizontalScrollBarVisible(); }
    }

    public int BeginUpdate()
    {
      return Manager != null ? Manager.BeginUpdate() : 0;
    }

    public int EndUpdate()
    {
      return Manager != null ? Manager.EndUpdate() : 0;
    }

    public bool ScrollByPixels
    {
      get { return (Options & ScrollingOptions.SmoothScroll) != 0; }
    }

    /// <summary>Holds back scroll updates until the matching <see cref="EnableUpdate"/>.</summary>
    public void DisableUpdate()
    {
      BeginUpdate();
    }

    public void EnableUpdate()
    {
      EndUpdate();
    }

    /// <summary>Applies the pending scroll changes (bar ranges, panes) and repaints the owner.</summary>
    public virtual void UpdateScroll()
    {
      if (Manager != null)
        Manager.CommitUpdate();
      Control control = owner as Control;
      if (control != null)
        control.Invalidate();
    }

    public int DefaultHorzScrollSize
    {
      get { return defaultHorzScrollSize; }
      set
      {
        defaultHorzScrollSize = Math.Max(value, 0);
        UpdateScroll();
      }
    }

    /// <summary>Raised after the view scrolled sideways (the scroll manager's horizontal offset changed).</summary>
    public event EventHandler HorizontalScroll
    {
      add { if (Manager != null) Manager.AddHorizontalOffsetChanged(value); }
      remove { if (Manager != null) Manager.RemoveHorizontalOffsetChanged(value); }
    }

    /// <summary>Raised after the view scrolled up or down (the scroll manager's vertical offset changed).</summary>
    public event EventHandler VerticalScroll
    {
      add { if (Manager != null) Manager.AddVerticalOffsetChanged(value); }
      remove { if (Manager != null) Manager.RemoveVerticalOffsetChanged(value); }
    }

    public void UpdateScroll(bool update)
    {
      UpdateScroll();
      Control control = owner as Control;
      if (update && control != null)
        control.Update();
    }

    /// <summary>Scrolls by a wheel delta: three lines (or columns) a notch of 120, down/right for a negative delta.</summary>
    public virtual void MouseScroll(int delta, bool vertical)
    {
      if (Manager == null || delta == 0)
        return;
      int steps = -delta * SystemInformation.MouseWheelScrollLines / 120;
      if (steps == 0)
        steps = delta > 0 ? -1 : 1;
      if (vertical)
        WindowOriginY = WindowOriginY + steps;
      else
        WindowOriginX = WindowOriginX + steps;
    }

    /// <summary>Re-applies the flat look of the bars and split buttons.</summary>
    public virtual void UpdateFlat()
    {
      UpdateScroll();
    }

    /// <summary>Creates the button that splits the view (<paramref name="vertical"/>: beside the vertical bar).</summary>
    protected virtual IScrollingButton CreateSplitterButton(bool vertical)
    {
      return new ScrollingButton(vertical);
    }

    private sealed class ScrollingButton : IScrollingButton
    {
      private readonly Button button;
      private readonly bool vertical;

      public ScrollingButton(bool vertical)
      {
        this.vertical = vertical;
        button = new Button();
        button.FlatStyle = FlatStyle.Flat;
        button.TabStop = false;
        button.Cursor = vertical ? Cursors.HSplit : Cursors.VSplit;
      }

      public Button Button
      {
        get { return button; }
      }

      public bool Vertical
      {
        get { return vertical; }
      }
    }
  }
}
