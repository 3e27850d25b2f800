// Stand-in for the DevExpress.XtraEditors.ViewInfo classes: what an editor's painter draws (bounds, value, text, appearance).
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
  public class BaseEditViewInfo
  {
    public BaseEditViewInfo(RepositoryItem item)
    {
      Item = item;
    }

    public RepositoryItem Item { get; private set; }

    public BaseEdit OwnerEdit
    {
      get { return Item == null ? null : Item.OwnerEdit; }
    }

    public Rectangle Bounds { get; set; }

    public object EditValue
    {
      get { return OwnerEdit == null ? null : OwnerEdit.EditValue; }
    }

    public virtual string DisplayText
    {
      get { return Item == null ? string.Empty : Item.GetDisplayText(EditValue); }
    }

    public AppearanceObject PaintAppearance
    {
      get { return Item == null ? new AppearanceObject() : Item.Appearance; }
    }

    public virtual void CalcViewInfo(Graphics graphics)
    {
      if (OwnerEdit != null)
        Bounds = OwnerEdit.ClientRectangle;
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
  }

  public class ButtonEditViewInfo : TextEditViewInfo
  {
    public ButtonEditViewInfo(RepositoryItem item) : base(item)
    {
    }
  }

  public class MemoEditViewInfo : TextEditViewInfo
  {
    public MemoEditViewInfo(RepositoryItem item) : base(item)
    {
    }
  }
}
