// Stand-in for the DevExpress.XtraEditors PopupContainerEdit, its settings (RepositoryItemPopupContainerEdit) and the
// PopupContainerControl it drops down: an editor whose popup shows a panel of the caller's, with OK and Close buttons
// under it, in a WinForms drop-down below the editor. OK (ClosePopup) takes the popup form's ResultValue as the edit
// value; Close (CancelPopup) keeps the old one.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  [ToolboxItem(false)]
  public class PopupContainerControl : PanelControl
  {
    /// <summary>The editor whose popup shows this panel now (null while no popup is open).</summary>
    [Browsable(false)]
    public PopupContainerEdit OwnerEdit { get; internal set; }
  }

  public class PopupContainerEdit : PopupBaseEdit
  {
    private bool popupOpen;

    public PopupContainerEdit()
    {
      ButtonClick += delegate
      {
        if (popupOpen)
          CancelPopup();
        else
          ShowPopup();
      };
    }

    public new RepositoryItemPopupContainerEdit Properties
    {
      get { return (RepositoryItemPopupContainerEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemPopupContainerEdit();
    }

    protected override PopupBaseForm CreatePopupForm()
    {
      return new PopupContainerForm(this);
    }

    public override bool IsPopupOpen
    {
      get { return popupOpen; }
    }

    public override void ShowPopup()
    {
      if (popupOpen || Properties.PopupControl == null)
        return;
      CancelEventArgs query = new CancelEventArgs();
      Properties.RaiseQueryPopUp(this, query);
      if (query.Cancel)
        return;
      popupOpen = true;
      Properties.PopupControl.OwnerEdit = this;
      ((PopupContainerForm)PopupForm).ShowPopupForm();
      Properties.RaisePopup(this, EventArgs.Empty);
    }

    /// <summary>Raised when the popup closes with OK: a handler sets the value the editor takes.</summary>
    public event QueryResultValueEventHandler QueryResultValue
    {
      add { Properties.QueryResultValue += value; }
      remove { Properties.QueryResultValue -= value; }
    }

    /// <summary>Raised when the editor shows its value: a handler may give the text shown.</summary>
    public event QueryDisplayTextEventHandler QueryDisplayText
    {
      add { Properties.QueryDisplayText += value; }
      remove { Properties.QueryDisplayText -= value; }
    }

    public override void ClosePopup()
    {
      ClosePopup(true);
    }

    public override void CancelPopup()
    {
      ClosePopup(false);
    }

    private void ClosePopup(bool accept)
    {
      PopupCloseMode closeMode = accept ? PopupCloseMode.Normal : PopupCloseMode.Cancel;
      if (!popupOpen || !IsAcceptCloseMode(closeMode))
        return;
      PopupContainerForm form = (PopupContainerForm)PopupForm;
      object value = EditValue;
      if (accept)
      {
        QueryResultValueEventArgs query = new QueryResultValueEventArgs(form.ResultValue);
        Properties.RaiseQueryResultValue(this, query);
        value = query.Value;
      }
      CloseUpEventArgs args = new CloseUpEventArgs(value, accept);
      args.CloseMode = closeMode;
      popupOpen = false;
      form.HidePopupForm();
      if (Properties.PopupControl != null)
        Properties.PopupControl.OwnerEdit = null;
      Properties.RaiseCloseUp(this, args);
      if (args.AcceptValue)
        EditValue = args.Value;
    }
  }
}

namespace DevExpress.XtraEditors.Repository
{
  public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
  {
    public RepositoryItemPopupContainerEdit()
    {
      ShowPopupCloseButton = true;
    }

    public PopupContainerControl PopupControl { get; set; }

    /// <summary>Whether the popup shows its Close button (true by default).</summary>
    public bool ShowPopupCloseButton { get; set; }

    /// <summary>Raised when the popup closes with OK: a handler sets the value the editor takes.</summary>
    public event QueryResultValueEventHandler QueryResultValue;

    public event QueryDisplayTextEventHandler QueryDisplayText;

    /// <summary>The value's text, as a QueryDisplayText handler gives it.</summary>
    public override string GetDisplayText(object editValue)
    {
      QueryDisplayTextEventArgs e = new QueryDisplayTextEventArgs(editValue, base.GetDisplayText(editValue));
      QueryDisplayTextEventHandler handler = QueryDisplayText;
      if (handler != null)
        handler(GetEventSender(), e);
      return e.DisplayText;
    }

    internal void RaiseQueryResultValue(object sender, QueryResultValueEventArgs e)
    {
      QueryResultValueEventHandler handler = QueryResultValue;
      if (handler != null)
        handler(sender, e);
    }
  }
}

namespace DevExpress.XtraEditors.Popup
{
  public enum BlobCloseButtonStyle
  {
    None,
    Glyph,
    Caption,
    OkCancel
  }

  /// <summary>
  /// The popup of a PopupContainerEdit: the editor's PopupControl filling it and a row of buttons under it (OK when
  /// fShowOkButton, Close unless fCloseButtonStyle is None), shown in a ToolStripDropDown under the editor.
  /// </summary>
  public class PopupContainerForm : PopupBaseForm
  {
    protected bool fShowOkButton;
    protected BlobCloseButtonStyle fCloseButtonStyle = BlobCloseButtonStyle.Glyph;
    private readonly Panel buttonPanel;
    private ToolStripDropDown dropDown;

    public PopupContainerForm(PopupContainerEdit ownerEdit) : base(ownerEdit)
    {
      OkButton = CreateSimpleButton();
      OkButton.Text = "OK";
      OkButton.Click += delegate { OwnerEdit.ClosePopup(); };
      CloseButton = CreateSimpleButton();
      CloseButton.Text = "Close";
      CloseButton.Click += delegate { OwnerEdit.CancelPopup(); };
      buttonPanel = new Panel();
      buttonPanel.Dock = DockStyle.Bottom;
      buttonPanel.Height = OkButton.Height + 6;
      buttonPanel.Controls.Add(OkButton);
      buttonPanel.Controls.Add(CloseButton);
      Controls.Add(buttonPanel);
    }

    public new PopupContainerEdit OwnerEdit
    {
      get { return (PopupContainerEdit)base.OwnerEdit; }
    }

    public PopupContainerControl PopupControl
    {
      get { return OwnerEdit.Properties.PopupControl; }
    }

    public SimpleButton OkButton { get; private set; }

    public SimpleButton CloseButton { get; private set; }

    /// <summary>Makes the form's OK and Close buttons.</summary>
    protected virtual SimpleButton CreateSimpleButton()
    {
      return new SimpleButton();
    }

    /// <summary>The smallest size the popup opens at (the editor's PopupFormMinSize).</summary>
    protected virtual System.Drawing.Size MinFormSize
    {
      get { return OwnerEdit.Properties.PopupFormMinSize; }
    }

    /// <summary>The layout of the form: a plain one keeps the buttons' row as it is; a blob view info places the size bar and the Close button.</summary>
    protected virtual PopupBaseFormViewInfo CreateViewInfo()
    {
      return new PopupBaseFormViewInfo(this);
    }

    /// <summary>The value the editor takes when the popup is closed with OK.</summary>
    public virtual object ResultValue
    {
      get { return OwnerEdit.EditValue; }
    }

    /// <summary>Shows or hides the buttons as the fields say and lines them up at the right of the button row.</summary>
    protected virtual void SetupButtons()
    {
      OkButton.Visible = fShowOkButton;
      CloseButton.Visible = fCloseButtonStyle != BlobCloseButtonStyle.None && OwnerEdit.Properties.ShowPopupCloseButton;
      buttonPanel.Visible = OkButton.Visible || CloseButton.Visible;
      int right = buttonPanel.ClientSize.Width - 3;
      foreach (SimpleButton button in new[] { CloseButton, OkButton })
      {
        if (!button.Visible)
          continue;
        button.Top = 3;
        button.Left = right - button.Width;
        button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        right = button.Left - 3;
      }
    }

    public virtual void ShowPopupForm()
    {
      PopupContainerControl popupControl = PopupControl;
      if (popupControl.Parent != this)
      {
        popupControl.Dock = DockStyle.Fill;
        Controls.Add(popupControl);
        popupControl.BringToFront();
      }
      popupControl.Visible = true;
      System.Drawing.Size minSize = MinFormSize;
      int width = Math.Max(Math.Max(Math.Max(popupControl.Width, OwnerEdit.Width), MinimumSize.Width), minSize.Width);
      int height = popupControl.Height + (fShowOkButton || fCloseButtonStyle != BlobCloseButtonStyle.None ? buttonPanel.Height : 0);
      Size = new System.Drawing.Size(width, Math.Max(Math.Max(height, MinimumSize.Height), minSize.Height));
      SetupButtons();
      CustomBlobPopupFormViewInfo blob = CreateViewInfo() as CustomBlobPopupFormViewInfo;
      if (blob != null)
      {
        blob.CalcViewInfo(new System.Drawing.Rectangle(System.Drawing.Point.Empty, Size));
        buttonPanel.Dock = blob.IsTopSizeBar ? DockStyle.Top : DockStyle.Bottom;
        buttonPanel.Height = blob.SizeBarRect.Height;
        CloseButton.Location = new System.Drawing.Point(blob.CloseButtonRect.X, blob.CloseButtonRect.Y - blob.SizeBarRect.Y);
      }
      Visible = true;
      if (dropDown == null)
      {
        ToolStripControlHost host = new ToolStripControlHost(this);
        host.Margin = Padding.Empty;
        host.Padding = Padding.Empty;
        host.AutoSize = false;
        dropDown = new ToolStripDropDown();
        dropDown.Padding = Padding.Empty;
        dropDown.Items.Add(host);
        dropDown.Closing += delegate(object sender, ToolStripDropDownClosingEventArgs e)
        {
          // A press on the editor itself is the editor's to handle (OnMouseDownClosePopup).
          if ((e.CloseReason == ToolStripDropDownCloseReason.AppClicked && !OwnerEdit.Properties.CloseOnOuterMouseClick)
            || (e.CloseReason == ToolStripDropDownCloseReason.AppFocusChange && !OwnerEdit.Properties.CloseOnLostFocus))
            e.Cancel = true;
          else if (e.CloseReason == ToolStripDropDownCloseReason.AppClicked && OwnerEdit.RectangleToScreen(OwnerEdit.ClientRectangle).Contains(Control.MousePosition))
          {
            e.Cancel = true;
            OwnerEdit.BeginInvoke(new MethodInvoker(OwnerEdit.MouseDownClosePopup));
          }
        };
        dropDown.Closed += delegate { if (OwnerEdit.IsPopupOpen) OwnerEdit.CancelPopup(); };
      }
      ((ToolStripControlHost)dropDown.Items[0]).Size = Size;
      dropDown.Show(OwnerEdit, new System.Drawing.Point(0, OwnerEdit.Height));
    }

    public virtual void HidePopupForm()
    {
      if (dropDown != null && dropDown.Visible)
        dropDown.Close();
    }
  }
}
