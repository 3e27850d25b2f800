using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;

namespace Devart.Shell.OptionPages
{
  /// <summary>
  /// Shows a keyboard scheme as one table: command, shortcut and context a row, sortable by any
  /// column; the table can be copied or saved as tab-separated text.
  /// </summary>
  internal class ShortcutsTableForm : SizeableDialog
  {
    private ListView lvShortcuts;
    private FlowLayoutPanel pnButtons;
    private SimpleButton btCopy;
    private SimpleButton btSave;
    private SimpleButton btClose;
    private string schemeName = string.Empty;
    private int sortColumn;
    private bool sortDescending;

    public ShortcutsTableForm()
    {
      InitializeComponent();
    }

    /// <summary>Fills the table with the scheme's rows.</summary>
    public void Initialize(string schemeName, List<ShortcutsListItem> items)
    {
      this.schemeName = schemeName ?? string.Empty;
      Text = string.IsNullOrEmpty(this.schemeName) ? "Shortcuts" : string.Format(CultureInfo.CurrentCulture, "Shortcuts - {0}", this.schemeName);
      lvShortcuts.BeginUpdate();
      try
      {
        lvShortcuts.Items.Clear();
        if (items != null)
        {
          foreach (ShortcutsListItem item in items)
          {
            ListViewItem row = new ListViewItem(item.Command ?? string.Empty);
            row.SubItems.Add(item.Shortcut ?? string.Empty);
            row.SubItems.Add(item.Context ?? string.Empty);
            row.Tag = item;
            lvShortcuts.Items.Add(row);
          }
        }
        Sort();
      }
      finally
      {
        lvShortcuts.EndUpdate();
      }
    }

    private string GetTableText()
    {
      StringBuilder text = new StringBuilder();
      foreach (ColumnHeader column in lvShortcuts.Columns)
      {
        if (column.Index > 0)
          text.Append('\t');
        text.Append(column.Text);
      }
      text.AppendLine();
      foreach (ListViewItem row in lvShortcuts.Items)
      {
        for (int i = 0; i < row.SubItems.Count; i++)
        {
          if (i > 0)
            text.Append('\t');
          text.Append(row.SubItems[i].Text);
        }
        text.AppendLine();
      }
      return text.ToString();
    }

    private void Sort()
    {
      lvShortcuts.ListViewItemSorter = new RowComparer(sortColumn, sortDescending);
      lvShortcuts.Sort();
    }

    private void OnColumnClick(object sender, ColumnClickEventArgs e)
    {
      sortDescending = e.Column == sortColumn && !sortDescending;
      sortColumn = e.Column;
      Sort();
    }

    private void OnCopyClick(object sender, EventArgs e)
    {
      Clipboard.SetText(GetTableText());
    }

    private void OnSaveClick(object sender, EventArgs e)
    {
      using (SaveFileDialog dialog = new SaveFileDialog())
      {
        dialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
        dialog.FileName = string.IsNullOrEmpty(schemeName) ? "Shortcuts.txt" : schemeName + ".txt";
        if (dialog.ShowDialog(this) == DialogResult.OK)
          File.WriteAllText(dialog.FileName, GetTableText(), Encoding.UTF8);
      }
    }

    private void InitializeComponent()
    {
      this.lvShortcuts = new ListView();
      this.pnButtons = new FlowLayoutPanel();
      this.btCopy = new SimpleButton();
      this.btSave = new SimpleButton();
      this.btClose = new SimpleButton();
      this.pnButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // lvShortcuts
      // 
      this.lvShortcuts.Dock = DockStyle.Fill;
      this.lvShortcuts.FullRowSelect = true;
      this.lvShortcuts.GridLines = true;
      this.lvShortcuts.HideSelection = false;
      this.lvShortcuts.Name = "lvShortcuts";
      this.lvShortcuts.View = View.Details;
      this.lvShortcuts.Columns.Add("Command", 280);
      this.lvShortcuts.Columns.Add("Shortcut", 140);
      this.lvShortcuts.Columns.Add("Context", 140);
      this.lvShortcuts.ColumnClick += new ColumnClickEventHandler(this.OnColumnClick);
      // 
      // btClose
      // 
      this.btClose.DialogResult = DialogResult.OK;
      this.btClose.Name = "btClose";
      this.btClose.Size = new Size(75, 25);
      this.btClose.Text = "Close";
      // 
      // btSave
      // 
      this.btSave.Name = "btSave";
      this.btSave.Size = new Size(75, 25);
      this.btSave.Text = "&Save...";
      this.btSave.Click += new EventHandler(this.OnSaveClick);
      // 
      // btCopy
      // 
      this.btCopy.Name = "btCopy";
      this.btCopy.Size = new Size(75, 25);
      this.btCopy.Text = "&Copy";
      this.btCopy.Click += new EventHandler(this.OnCopyClick);
      // 
      // pnButtons
      // 
      this.pnButtons.AutoSize = true;
      this.pnButtons.Dock = DockStyle.Bottom;
      this.pnButtons.FlowDirection = FlowDirection.RightToLeft;
      this.pnButtons.Padding = new Padding(0, 8, 0, 0);
      this.pnButtons.Controls.Add(this.btClose);
      this.pnButtons.Controls.Add(this.btSave);
      this.pnButtons.Controls.Add(this.btCopy);
      // 
      // ShortcutsTableForm
      // 
      this.AcceptButton = this.btClose;
      this.CancelButton = this.btClose;
      this.ClientSize = new Size(600, 450);
      this.Controls.Add(this.lvShortcuts);
      this.Controls.Add(this.pnButtons);
      this.MinimizeBox = false;
      this.Name = "ShortcutsTableForm";
      this.Padding = new Padding(8);
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Shortcuts";
      this.pnButtons.ResumeLayout(false);
      this.pnButtons.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private sealed class RowComparer : System.Collections.IComparer
    {
      private readonly int column;
      private readonly bool descending;

      public RowComparer(int column, bool descending)
      {
        this.column = column;
        this.descending = descending;
      }

      public int Compare(object x, object y)
      {
        ListViewItem a = (ListViewItem)x;
        ListViewItem b = (ListViewItem)y;
        string textA = column < a.SubItems.Count ? a.SubItems[column].Text : string.Empty;
        string textB = column < b.SubItems.Count ? b.SubItems[column].Text : string.Empty;
        int result = string.Compare(textA, textB, StringComparison.CurrentCultureIgnoreCase);
        if (result == 0 && column != 0)
          result = string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase);
        return descending ? -result : result;
      }
    }
  }
}
