using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static Devart.SytaTor.VersionControlRes;

namespace Devart.SytaTor.VersionControl.Controls
{
  partial class RevisionHistoryForm
  {
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.TableLayoutPanel tlpRevisionHistory;
    private DevExpress.XtraEditors.SimpleButton btHelp;
    private DevExpress.XtraEditors.SimpleButton btSelect;
    private DevExpress.XtraEditors.SimpleButton btCancel;
    private HistoryView historyView;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      if (disposing && historyView != null)
      {
        historyView.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(RevisionHistoryForm));
      this.tlpRevisionHistory = new System.Windows.Forms.TableLayoutPanel();
      this.btHelp = new DevExpress.XtraEditors.SimpleButton();
      this.historyView = new Devart.SytaTor.VersionControl.Controls.HistoryView();
      this.btSelect = new DevExpress.XtraEditors.SimpleButton();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.tlpRevisionHistory.SuspendLayout();
      this.SuspendLayout();
      this.tlpRevisionHistory.ColumnCount = 4;
      this.tlpRevisionHistory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpRevisionHistory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpRevisionHistory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpRevisionHistory.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpRevisionHistory.Controls.Add(this.btHelp, 0, 1);
      this.tlpRevisionHistory.Controls.Add(this.historyView, 0, 0);
      this.tlpRevisionHistory.Controls.Add(this.btSelect, 2, 1);
      this.tlpRevisionHistory.Controls.Add(this.btCancel, 3, 1);
      this.tlpRevisionHistory.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpRevisionHistory.Location = new System.Drawing.Point(0, 0);
      this.tlpRevisionHistory.Margin = new System.Windows.Forms.Padding(0);
      this.tlpRevisionHistory.Name = "tlpRevisionHistory";
      this.tlpRevisionHistory.RowCount = 2;
      this.tlpRevisionHistory.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpRevisionHistory.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpRevisionHistory.Size = new System.Drawing.Size(940, 516);
      this.tlpRevisionHistory.TabIndex = 0;
      this.btHelp.Location = new System.Drawing.Point(8, 485);
      this.btHelp.Margin = new System.Windows.Forms.Padding(8, 8, 0, 8);
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new System.Drawing.Size(75, 23);
      this.btHelp.TabIndex = 0;
      this.btHelp.Text = "&Help";
      this.btHelp.Click += new System.EventHandler(this.HelpClick);
      this.tlpRevisionHistory.SetColumnSpan(this.historyView, 4);
      this.historyView.Comment = "";
      this.historyView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.historyView.EqualityImage = null;
      this.historyView.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.historyView.Location = new System.Drawing.Point(8, 8);
      this.historyView.Margin = new System.Windows.Forms.Padding(8, 8, 8, 0);
      this.historyView.Name = "historyView";
      this.historyView.Size = new System.Drawing.Size(924, 469);
      this.historyView.TabIndex = 1;
      this.historyView.SelectedRevisionsChanged += new System.EventHandler(this.OnSelectedRevisionsChanged);
      this.btSelect.DialogResult = DialogResult.OK;
      this.btSelect.Enabled = false;
      this.btSelect.Location = new System.Drawing.Point(774, 485);
      this.btSelect.Margin = new System.Windows.Forms.Padding(8, 8, 0, 8);
      this.btSelect.Name = "btSelect";
      this.btSelect.Size = new System.Drawing.Size(75, 23);
      this.btSelect.TabIndex = 1;
      this.btSelect.Text = "&Select";
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(857, 485);
      this.btCancel.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 2;
      this.btCancel.Text = "Cancel";
      CancelButton = btCancel;
      ClientSize = new System.Drawing.Size(940, 516);
      Controls.Add(this.tlpRevisionHistory);
      MaximizeBox = true;
      MinimizeBox = true;
      MinimumSize = new System.Drawing.Size(350, 350);
      Name = "RevisionHistoryForm";
      Text = "Revision history";
      this.tlpRevisionHistory.ResumeLayout(false);
      this.ResumeLayout(false);
    }    

    #endregion

    private void InitializeResources()
    {
      this.btHelp.Text = RevisionHistoryForm_btHelp_Text;
      this.btSelect.Text = RevisionHistoryForm_btSelect_Text;
      this.btCancel.Text = RevisionHistoryForm_btCancel_Text;
      this.Text = RevisionHistoryForm_this_Text;
    }
  }
}
