using System;
using System.Drawing;
using CmdCtrls = Devart.Shell.Controls;
using System.ComponentModel;
using DevExpress.XtraBars;
using Devart.Shell;

internal sealed class CommandBarButton : BarItemController
{
  public CommandBarButton(CommandBarMan owner, CommandBarControlType type, ICommand x, int itemId)
    : base(owner, type, x, itemId)
  {
    mLsbCommand = x;
  }

  public override bool CaptionStyle
  {
    get
    {
      if(mBarButtonItem == null)
        return base.CaptionStyle;

      return mBarButtonItem.PaintStyle == BarItemPaintStyle.CaptionGlyph;
    }
    set
    {
      base.CaptionStyle = value;
      if(mBarButtonItem != null)
      {
        if(value)
          mBarButtonItem.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        else
          mBarButtonItem.PaintStyle = BarItemPaintStyle.Standard;
      }
    }
  }

  public override bool BarEnabled
  {
    get
    {
      if(mOwner.GetEnvironment() is Bar)
        return this.Enabled;
      return base.BarEnabled;
    }
    set
    {
      if(mOwner.GetEnvironment() is Bar)
      {
        if(!value)
          this.Enabled = false;
      }
      else
        base.BarEnabled = value;
    }
  }

  public override void UpdateCheckedState(bool isForce)
  {
    base.UpdateCheckedState(isForce);

    if(isForce && mBarButtonItem != null)
      this.SetItem.Description = ToolTip;

    if(mCommand != null)
    {
      BarButtonItem item = (BarButtonItem)this.SetItem;
      if(!item.Down && mCommand.Checked)
        item.ButtonStyle = BarButtonStyle.Check;
      item.Down = mCommand.Checked;

      if(!mCommand.Enabled || !mCommand.Visible)
      {
        // команда отключает или прячет эту кнопку
        if(Type == CommandBarControlType.PopupParentCommand && mCommand != mLsbCommand)
          OnUpdate(mLsbCommand);
      }
    }
  }

  internal void AttachCommandBar(ICommandBar lsbCommand)
  {
    this.mPopupLsbCmdBar = (lsbCommand as CommandBarMan);

    if(Type == CommandBarControlType.PopupParentCommand)
      this.mPopupLsbCmdBar.BeforePopup += OnUpdate;

    OnDropDown();
  }

  protected override void CreateButtonItem()
  {
    BarButtonItem it = new BarButtonItem(mOwner.BarManager, "");
    it.Name = mCommand.Group + "." + mCommand.Name;
    it.Id = mOwner.BarManager.GetNewItemId();
    it.Tag = this;

    if(Type == CommandBarControlType.PopupDropDown
      || Type == CommandBarControlType.PopupParentCommand
      || Type == CommandBarControlType.ToolButton)
    {
      it.ButtonStyle = BarButtonStyle.DropDown;
      it.DropDownEnabled = false;
    }

    it.ItemClick += OnExecCommand;
    it.BeforePopup += PopupSync;

    if(mPopupLsbCmdBar != null)
      it.DropDownEnabled = true;
    CaptionStyle = mChecked;

    base.InitInstance(it);
  }

  private void OnDropDown()
  {
    if(mPopupLsbCmdBar == null)
      return;
    if(mBarButtonItem == null)
      return;
    ((BarButtonItem)mBarButtonItem).DropDownEnabled = true;
  }

  private void OnUpdate(ICommand sender)
  {
    mCommand = sender;
    BarButtonItem it = (BarButtonItem)this.SetItem;
    it.Name = mCommand.Group + "." + mCommand.Name;

    mOwner.UpdateCommand(this);

    this.UpdateCheckedState(true);
  }

  private void OnExecCommand(object sender, ItemClickEventArgs e)
  {
    if(Type == CommandBarControlType.ToolButton)
      // обеспечим показ popup для tool button
      ((BarButtonItemLink)SetItem.Link).ShowPopup();

    if(!busy)
    {
      busy = true;
      try
      {
        mOwner.OnExecCommand(this);
      }
      finally
      {
        busy = false;
      }
    }
  }

  private void PopupSync(object sender, EventArgs e)
  {
    BarButtonItem it = (BarButtonItem)mBarButtonItem;

    bool bHandledPopup = false;
    mPopupLsbCmdBar.CheckDisplayPopupMenu(ref bHandledPopup);

    if(bHandledPopup)
      it.DropDownControl = null;
    else
    {
      if(it.DropDownControl == null)
        it.DropDownControl = (PopupControl)mPopupLsbCmdBar.GetEnvironment();
    }
  }

  private ICommand mLsbCommand;
  private CommandBarMan mPopupLsbCmdBar;

  private void OnUpdate(object sender, EventArgs e)
  {
    this.OnUpdate(((ICommandBarControl)sender).Command);
  }

}

internal sealed class CommandBarComboBox : EditBaseExCtrl<DevExpress.XtraEditors.Repository.RepositoryItemComboBox>
{
  private class ImageComboBoxRepository : DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox
  {
    public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
    {
      return new CmdCtrls.ImageComboBoxEditViewInfoEx(this);
    }
  }
  public CommandBarComboBox(CommandBarMan owner, CommandBarControlType type, ICommand x, int itemId)
    : base(owner, CommandBarControlType.ControlComboBox, x, itemId)
  {
  }

  private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox mList;

  protected override bool IsEditable
  {
    get
    {
      return true;
    }
  }

  public override string this[int uVal]
  {
    get
    {
      return mList.Items[uVal].ToString();
    }
    set
    {
      ((DevExpress.XtraEditors.Controls.ComboBoxItem)mList.Items[uVal]).Value = value;
    }
  }

  public override int SelectedIndex
  {
    get
    {
      return base.SelectedIndex;
    }
    set
    {
      if(value >= 0 && value < mList.Items.Count)
        mBarEditItem.EditValue = mList.Items[value].ToString();
      this.mSelIndex = value;
    }
  }
  public override string EditText
  {
    get
    {
      // проверяем редактируемость
      DevExpress.XtraEditors.ComboBoxEdit LinkEdit = mBarEditItem.Manager.ActiveEditor as DevExpress.XtraEditors.ComboBoxEdit;
      if(LinkEdit != null
      && mBarEditItem.Manager.ActiveEditItemLink.Item.Name == this.SetItem.Name
      && LinkEdit.EditValue != null)
        return LinkEdit.EditValue.ToString();

      if(mBarEditItem.EditValue != null)
        return mBarEditItem.EditValue.ToString();

      return String.Empty;
    }
    set
    {
      if(mBarEditItem.EditValue != (object)value)
        mBarEditItem.EditValue = value;
    }
  }

  public override int AddItem(string sText)
  {
    return mList.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(sText));
  }

  public override void UpdateImages(bool isForce)
  {
    if(mList.SmallImages != ((IListCommand)mCommand).ImageList)
      mList.SmallImages = ((IListCommand)mCommand).ImageList;

    base.UpdateImages(isForce);
  }

  protected override DevExpress.XtraEditors.Repository.RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType type)
  {
    mList = new ImageComboBoxRepository();
    return mList;
  }

  protected override object CreateComboItem(IListCommandItem info)
  {
    return new DevExpress.XtraEditors.Controls.ImageComboBoxItem(info.Text, info.ImageIndex);
  }

  protected override bool MatchesItem(object obj, IListCommandItem info)
  {
    DevExpress.XtraEditors.Controls.ImageComboBoxItem cbi = (DevExpress.XtraEditors.Controls.ImageComboBoxItem)obj;
    return cbi.ImageIndex == info.ImageIndex
      && cbi.Description == info.Text;
  }

  protected override int GetItemWidth(object listItemObject, Graphics graphics, int width)
  {
    int w = base.GetItemWidth(listItemObject, graphics, width);
    DevExpress.XtraEditors.Controls.ImageComboBoxItem cbi = (DevExpress.XtraEditors.Controls.ImageComboBoxItem)listItemObject;
    if(cbi.ImageIndex >= 0)
      w += 20;
    return w;
  }
}

internal class DockingMenuControl : BarItemController
{
  public DockingMenuControl(CommandBarMan owner, int itemId)
    : base(owner, CommandBarControlType.PopupMenuItem, null, itemId)
  {
  }

  protected override void CreateDockingItem()
  {
    mBarButtonItem = new BarDockingMenuItem();
  }
}
