/*
 * Shows a combo box whose drop-down lets the user check databases from the current connection, and
 * reports the committed selection to the owner through SelectedDatabasesChanged. The checked and
 * committed lists live in the hosted CheckDatabasesPopupControl, and this class only forwards its
 * properties. Opening the drop-down is refused until ConnectionSupport is set; otherwise the list
 * is refreshed first. Apply closes the popup and commits the checked set only if it differs from
 * the committed one, then updates the text and raises the event. Cancel just closes the popup and
 * keeps the committed list.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.Controls
{
  public class CheckDatabasesComboBox : PopupContainerEdit
  {
    public CheckDatabasesComboBox()
    {
      this.popupControl = new CheckDatabasesPopupControl();
      this.popupControl.Dock = DockStyle.Fill;
      this.popupControl.Padding = new Padding(8, 8, 8, 0);
      this.popupControl.Cancel += PopupControl_Cancel;
      this.popupControl.Apply += PopupControl_Apply;

      this.Properties.PopupControl = new PopupContainerControl();
      this.Properties.PopupFormMinSize = new Size(400, 400);
      this.Properties.PopupControl.Controls.Add(this.popupControl);
      this.Properties.ShowPopupCloseButton = false;
      this.Properties.NullValuePrompt = UISR.SelectDatabases;
      this.Properties.NullValuePromptShowForEmptyValue = true;

      this.AllItemsCheckedText = UISR.AllDatabasesChecked;

      this.QueryPopUp += CheckDatabasesComboBox_QueryPopUp;
    }

    public Devart.SytaTor.IDataConnectionSupport ConnectionSupport 
    {
      get 
      {
        return this.popupControl.ConnectionSupport;
      }
      set 
      {
        // Changing the connection clears the committed list, but the event is raised only if that
        // list had entries, so switching connections with nothing selected stays silent.
        if (this.ConnectionSupport == value)
          return;
        var hasDatabases = this.InitialDatabases != null && this.InitialDatabases.Count() > 0;
        this.popupControl.ConnectionSupport = value;
        this.InitialDatabases = null;
        if (hasDatabases)
          this.OnSelectedDatabasesChanged();
      }
    }

    public string[] InitialDatabases
    {
      get
      {
        return this.popupControl.InitialDatabases;
      }
      set
      {
        this.popupControl.InitialDatabases = value;
        this.UpdateText();
      }
    }
    public string[] CheckedDatabases 
    {
      get 
      {
        return this.popupControl.CheckedDatabases;
      }
    }
    public string AllItemsCheckedText { get; set; }

    private void UpdateText()
    {
      // The tooltip always lists the committed databases; for example, {"master","tempdb"} gives
      // "master, tempdb". The text shows AllItemsCheckedText instead when every database is
      // checked.
      var all = InitialDatabases == null ? string.Empty : string.Join(", ", InitialDatabases);
      this.Text = popupControl.IsAllDatabasesChecked ? this.AllItemsCheckedText : all;
      this.ToolTip = all;
    }

    [Browsable(true)]
    public event EventHandler SelectedDatabasesChanged;

    private void OnSelectedDatabasesChanged()
    {
      if (this.SelectedDatabasesChanged != null)
        this.SelectedDatabasesChanged(this, EventArgs.Empty);
    }

    private CheckDatabasesPopupControl popupControl;

    private void CheckDatabasesComboBox_QueryPopUp(object sender, CancelEventArgs e)
    {
      // The |= keeps a cancel already requested by another handler and adds one when no connection
      // is set.
      e.Cancel |= this.ConnectionSupport == null;
      if (e.Cancel)
        return;
      popupControl.RefreshDatabasesList(false);
    }

    private void PopupControl_Apply(object sender, EventArgs e)
    {
      this.ClosePopup();

      // EqualSets ignores order, so {a,b} against {b,a} counts as unchanged and raises nothing; a
      // null committed list is compared as empty.
      if (Algorithms.EqualSets(InitialDatabases ?? new string[0], popupControl.CheckedDatabases))
        return;

      // The assignment already calls UpdateText through the setter.
      this.InitialDatabases = this.CheckedDatabases;
      this.UpdateText();
      this.OnSelectedDatabasesChanged();
    }

    private void PopupControl_Cancel(object sender, EventArgs e)
    {
      this.ClosePopup();
    }
  }
}
