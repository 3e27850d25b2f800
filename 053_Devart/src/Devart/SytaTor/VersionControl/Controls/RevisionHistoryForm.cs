/*
 * Shows a resizable dialog in which the user picks one revision from a repository's history. The
 * constructor builds the layout and then applies localized captions. The caller must call
 * Initialize before showing the dialog so the history view knows which repository to list. Each
 * change in the view's selection re-evaluates whether exactly one revision is chosen, which
 * enables Select and sets SelectedRevision. Select closes the dialog with DialogResult.OK and
 * Cancel with DialogResult.Cancel, so the caller reads SelectedRevision only after OK.
 */
namespace Devart.SytaTor.VersionControl.Controls
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;

  using DevExpress.XtraEditors;

  using Devart.Shell;
  using Devart.Shell.Controls;

  using GSh7ompThVUs5l9x7G;

  /// <summary>
  /// 表示修订历史的对话框类
  /// </summary>
  public class RevisionHistoryForm : SizeableDialog, IRevisionHistoryForm
  {
    private IContainer components = null;
    private TableLayoutPanel tlpRevisionHistory;
    private SimpleButton btHelp;
    private SimpleButton btSelect;
    private SimpleButton btCancel;
    private HistoryView historyView;

    /// <summary>
    /// 获取选中的修订
    /// </summary>
    public IRevision SelectedRevision { get; private set; }

    /// <summary>
    /// 获取帮助关键字
    /// </summary>
    protected override string HelpKeyword
    {
      get
      {
        // The help topic opened for this dialog.
        return HelpTopics.ChangesHistoryName;
      }
    }

    /// <summary>
    /// 初始化RevisionHistoryForm类的新实例
    /// </summary>
    public RevisionHistoryForm()
    {
      this.InitializeComponent();
      // Must run after InitializeComponent, because it overwrites the captions that the designer
      // code hard-codes; in the opposite order the English designer text would win.
      this.InitializeLanguage();
    }

    /// <summary>
    /// 初始化支持数据
    /// </summary>
    /// <param name="repositoryInfo">仓库信息</param>
    /// <param name="providerId">提供程序编号</param>
    public void Initialize(IRepositoryInfo repositoryInfo, string providerId)
    {
      // The shell's container and the repository identify the history to show (this HistoryView
      // takes no provider).
      this.historyView.Initialize(ServiceManager.Container, repositoryInfo);
      // Applies the shell's current visual style so the embedded view matches the rest of the
      // application.
      this.historyView.OnDefaultStyleChanged(ServiceManager.VisualStyle);
    }

    /// <summary>
    /// 在被选择修订更改时调用的方法
    /// </summary>
    /// <param name="sender">参数占位符，未意义</param>
    /// <param name="e">参数占位符，无意义</param>
    private void OnHistoryViewSelectedRevisionChanged(object sender, EventArgs e)
    {
      IEnumerable<IRevision> revisions = this.historyView.GetSelectedRevisions(false);
      // Only a single selection counts. Zero rows, two rows (Count 2) or a null result all disable
      // Select and clear SelectedRevision.
      bool selectRevision = revisions != null && revisions.Count() == 1;

      this.btSelect.Enabled = selectRevision;
      // This is the value the caller reads once the dialog returns OK.
      this.SelectedRevision = selectRevision ? revisions.First() : null;
    }

    /// <summary>
    /// 显示系统帮助
    /// </summary>
    /// <param name="sender">参数占位符，无意义</param>
    /// <param name="e">参数占位符，无意义</param>
    private void btHelp_Click(object sender, EventArgs e)
    {
      this.ShowHelp();
    }

    /// <summary>
    /// 判断是否需要释放资源
    /// </summary>
    /// <param name="disposing">有托管资源需要释放</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }

      // The history view is disposed only when disposing is true, after components,
      // before the base form releases its own controls.
      if (disposing && this.historyView != null)
      {
        this.historyView.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// 创建并布局窗体上的控件
    /// </summary>
    private void InitializeComponent()
    {
      this.tlpRevisionHistory = new TableLayoutPanel();
      this.btHelp = new SimpleButton();
      this.historyView = new HistoryView();
      this.btSelect = new SimpleButton();
      this.btCancel = new SimpleButton();
      this.tlpRevisionHistory.SuspendLayout();
      this.SuspendLayout();

      // tlpRevisionHistory
      this.tlpRevisionHistory.ColumnCount = 4;
      this.tlpRevisionHistory.ColumnStyles.Add(new ColumnStyle());
      this.tlpRevisionHistory.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      this.tlpRevisionHistory.ColumnStyles.Add(new ColumnStyle());
      this.tlpRevisionHistory.ColumnStyles.Add(new ColumnStyle());
      this.tlpRevisionHistory.Controls.Add(this.btHelp, 0, 1);
      this.tlpRevisionHistory.Controls.Add(this.historyView, 0, 0);
      this.tlpRevisionHistory.Controls.Add(this.btSelect, 2, 1);
      this.tlpRevisionHistory.Controls.Add(this.btCancel, 3, 1);
      this.tlpRevisionHistory.Dock = DockStyle.Fill;
      this.tlpRevisionHistory.Location = new Point(0, 0);
      this.tlpRevisionHistory.Margin = new Padding(0);
      this.tlpRevisionHistory.Name = "tlpRevisionHistory";
      this.tlpRevisionHistory.RowCount = 2;
      this.tlpRevisionHistory.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      this.tlpRevisionHistory.RowStyles.Add(new RowStyle());
      this.tlpRevisionHistory.Size = new Size(940, 516);
      this.tlpRevisionHistory.TabIndex = 0;

      // btHelp
      this.btHelp.Location = new Point(8, 485);
      this.btHelp.Margin = new Padding(8, 8, 0, 8);
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new Size(75, 23);
      this.btHelp.TabIndex = 0;
      this.btHelp.Text = "&Help";
      this.btHelp.Click += new EventHandler(this.btHelp_Click);

      // historyView
      this.tlpRevisionHistory.SetColumnSpan(this.historyView, 4);
      this.historyView.Comment = "";
      this.historyView.Dock = DockStyle.Fill;
      this.historyView.EqualityImage = null;
      this.historyView.Font = new Font("Tahoma", 8.25F);
      this.historyView.Location = new Point(8, 8);
      this.historyView.Margin = new Padding(8, 8, 8, 0);
      this.historyView.Name = "historyView";
      this.historyView.ScaleControls = true;
      this.historyView.Size = new Size(924, 469);
      this.historyView.SourceCaption = "";
      this.historyView.SourceImageIndex = -1;
      this.historyView.TabIndex = 1;
      this.historyView.TargetCaption = "";
      this.historyView.TargetImageIndex = -1;
      this.historyView.UseCustomActiveControlTracking = false;
      this.historyView.SelectedRevisionsChanged += new EventHandler(this.OnHistoryViewSelectedRevisionChanged);

      // btSelect
      this.btSelect.DialogResult = DialogResult.OK;
      this.btSelect.Enabled = false;
      this.btSelect.Location = new Point(774, 485);
      this.btSelect.Margin = new Padding(8, 8, 0, 8);
      this.btSelect.Name = "btSelect";
      this.btSelect.Size = new Size(75, 23);
      this.btSelect.TabIndex = 1;
      this.btSelect.Text = "&Select";

      // btCancel
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new Point(857, 485);
      this.btCancel.Margin = new Padding(8);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 23);
      this.btCancel.TabIndex = 2;
      this.btCancel.Text = "Cancel";

      // RevisionHistoryForm
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(940, 516);
      this.Controls.Add(this.tlpRevisionHistory);
      this.MaximizeBox = true;
      this.MinimizeBox = true;
      this.MinimumSize = new Size(350, 350);
      this.Name = "RevisionHistoryForm";
      this.Text = "Revision history";
      this.tlpRevisionHistory.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// 设置本地化文本
    /// </summary>
    private void InitializeLanguage()
    {
      this.btHelp.Text = VersionControlRes.RevisionHistoryForm_btHelp_Text;
      this.btSelect.Text = VersionControlRes.RevisionHistoryForm_btSelect_Text;
      this.btCancel.Text = VersionControlRes.RevisionHistoryForm_btCancel_Text;
      this.Text = VersionControlRes.RevisionHistoryForm_this_Text;
    }
  }
}
