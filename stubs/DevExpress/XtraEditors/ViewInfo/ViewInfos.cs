// Stand-in for the DevExpress.XtraEditors.ViewInfo classes: what an editor's painter draws (bounds, value, text, appearance) and a list box's row height.
using System;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
  public class BaseEditViewInfo
  {
    private readonly GraphicsInfo gInfo = new GraphicsInfo();

    /// <summary>When set, editors bound to data show their binding (see GetDataBindingText) in place of their value.</summary>
    public static bool ShowFieldBindings { get; set; }

    /// <summary>The data member the owner editor's value is bound to, in brackets; empty when it is not bound.</summary>
    public virtual string GetDataBindingText()
    {
      if (OwnerEdit == null)
        return string.Empty;
      foreach (System.Windows.Forms.Binding binding in OwnerEdit.DataBindings)
        return "[" + binding.BindingMemberInfo.BindingMember + "]";
      return string.Empty;
    }

    public BaseEditViewInfo(RepositoryItem item)
    {
      Item = item;
    }

    public RepositoryItem Item { get; private set; }

    /// <summary>The format the value is drawn in.</summary>
    public FormatInfo Format { get; } = new FormatInfo();

    public BaseEdit OwnerEdit
    {
      get { return Item == null ? null : Item.OwnerEdit; }
    }

    public Rectangle Bounds { get; set; }

    /// <summary>The owner editor's value, or the value set here when the view info draws a cell of a grid.</summary>
    public object EditValue
    {
      get { return hasEditValue ? editValue : (OwnerEdit == null ? null : OwnerEdit.EditValue); }
      set
      {
        editValue = value;
        hasEditValue = true;
      }
    }

    private object editValue;
    private bool hasEditValue;

    public virtual string DisplayText
    {
      get { return Item == null ? string.Empty : Item.GetDisplayText(EditValue); }
    }

    public AppearanceObject PaintAppearance
    {
      get { return Item == null ? new AppearanceObject() : Item.Appearance; }
    }

    public AppearanceObject Appearance
    {
      get { return PaintAppearance; }
    }

    /// <summary>Holds the Graphics that measuring uses while no paint is going on.</summary>
    public GraphicsInfo GInfo
    {
      get { return gInfo; }
    }

    public virtual bool AllowDrawText
    {
      get { return true; }
    }

    public virtual bool AllowHtmlString
    {
      get { return Item != null && Item.AllowHtmlDraw == DefaultBoolean.True; }
    }

    /// <summary>The context the HTML string painter takes its images from: the owner editor.</summary>
    public virtual object GetHtmlContext()
    {
      return OwnerEdit;
    }

    protected virtual Size CalcHtmlTextSize(GraphicsCache cache, string text, int maxWidth)
    {
      return StringPainter.Default.Calculate(cache.Graphics, PaintAppearance, PaintAppearance.GetTextOptions(), text, new Rectangle(0, 0, maxWidth, 0), null, GetHtmlContext()).Bounds.Size;
    }

    public virtual void CalcViewInfo(Graphics graphics)
    {
      if (OwnerEdit != null)
        Bounds = OwnerEdit.ClientRectangle;
    }
  }

  /// <summary>What a check editor's painter draws.</summary>
  public class CheckEditViewInfo : BaseEditViewInfo
  {
    public CheckEditViewInfo(RepositoryItem item) : base(item)
    {
    }
  }

  /// <summary>The view info of a picture editor: the image it shows is its value's.</summary>
  public class PictureEditViewInfo : BaseEditViewInfo
  {
    public PictureEditViewInfo(RepositoryItem item) : base(item)
    {
    }

    public System.Drawing.Image Image
    {
      get { return EditValue as System.Drawing.Image; }
    }
  }

  public class TextEditViewInfo : BaseEditViewInfo
  {
    public TextEditViewInfo(RepositoryItem item) : base(item)
    {
    }

    public Rectangle MaskBoxRect
    {
      get { return Bounds; }
    }

    /// <summary>The area of the editor's image: a square as tall as the editor, at its left.</summary>
    public Rectangle GlyphBounds
    {
      get { return new Rectangle(Bounds.X, Bounds.Y, Bounds.Height, Bounds.Height); }
    }

    /// <summary>The area the text is drawn in.</summary>
    public Rectangle ContentRect
    {
      get { return Bounds; }
    }

    /// <summary>The size of <paramref name="text"/> in the paint appearance's font, wrapped at <paramref name="width"/>.</summary>
    protected Size CalcTextSizeCore(Graphics g, string text, int width)
    {
      return System.Windows.Forms.TextRenderer.MeasureText(g, text ?? string.Empty, PaintAppearance.Font, new Size(Math.Max(1, width), int.MaxValue), System.Windows.Forms.TextFormatFlags.WordBreak);
    }

    /// <summary>What stands at the point: the text area (MaskBox) or nothing.</summary>
    public virtual EditHitInfo CalcHitInfo(Point point)
    {
      return new EditHitInfo(point, MaskBoxRect.Contains(point) ? EditHitTest.MaskBox : EditHitTest.None);
    }

    /// <summary>The last HTML layout of the display text, kept by view infos that draw HTML.</summary>
    public StringInfo StringInfo { get; set; }

    /// <summary>An editor whose text is drawn by the painter (not by a hosted text box) answers false.</summary>
    public virtual bool AllowMaskBox
    {
      get { return !AllowHtmlString; }
    }
  }

  public class ButtonEditViewInfo : TextEditViewInfo
  {
    public ButtonEditViewInfo(RepositoryItem item) : base(item)
    {
    }
  }

  public class PopupContainerEditViewInfo : ButtonEditViewInfo
  {
    public PopupContainerEditViewInfo(RepositoryItem item) : base(item)
    {
    }
  }

  public enum EditHitTest
  {
    None,
    MaskBox,
    Button
  }

  /// <summary>A point of an editor and what stands there.</summary>
  public class EditHitInfo
  {
    public EditHitInfo(Point hitPoint, EditHitTest hitTest)
    {
      HitPoint = hitPoint;
      HitTest = hitTest;
    }

    public Point HitPoint { get; private set; }

    public EditHitTest HitTest { get; private set; }
  }

  public class ComboBoxViewInfo : ButtonEditViewInfo
  {
    public ComboBoxViewInfo(RepositoryItem item) : base(item)
    {
    }
  }

  public class ImageComboBoxEditViewInfo : ComboBoxViewInfo
  {
    public ImageComboBoxEditViewInfo(RepositoryItem item) : base(item)
    {
    }
  }

  public class MemoEditViewInfo : TextEditViewInfo
  {
    public MemoEditViewInfo(RepositoryItem item) : base(item)
    {
    }

    public new RepositoryItemMemoEdit Item
    {
      get { return base.Item as RepositoryItemMemoEdit ?? new RepositoryItemMemoEdit(); }
    }
  }

  /// <summary>The layout of a list box as it is drawn: the height of its rows, read from the list box.</summary>
  public class BaseListBoxViewInfo
  {
    private readonly System.Windows.Forms.ListBox owner;

    public BaseListBoxViewInfo(System.Windows.Forms.ListBox owner)
    {
      this.owner = owner;
    }

    public int ItemHeight
    {
      get { return owner.ItemHeight; }
    }
  }
}
