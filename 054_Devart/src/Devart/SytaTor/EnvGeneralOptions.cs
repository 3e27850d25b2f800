/*
 * Environment options page holding one checkbox for checking updates on startup. The checkbox is
 * shown only when the host IDE is Visual Studio or the Visual Studio Shell. LoadToControls opens
 * the "Shell" edit group and keeps it in shellOptionGroup. ApplyChanges writes the checkbox value
 * and commits, while DiscardChanges closes the group without committing. The controls sit in a
 * single-column TableLayoutPanel; its fields are protected, so derived pages can reach them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using Devart.Shell.Controls;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.CommonRes;

namespace Devart.SytaTor
{
  /// <summary>
  /// Summary description for EnvGeneralOptions.
  /// </summary>
  public class EnvGeneralOptions : BaseOptionsControl
  {
    protected DevExpress.XtraEditors.LabelControl lbSettingsPan;
    protected DevExpress.XtraEditors.CheckEdit chkCheckUpdatesOnStartup;
    /// <summary>
    /// Null until LoadToControls runs; ApplyChanges uses it without a check.
    /// </summary>
    protected IOptionGroup shellOptionGroup;
    private System.ComponentModel.IContainer components = null;

    protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

    public EnvGeneralOptions()
    {
      InitializeComponents();
      AssignText();
      // InitializeComponents leaves the checkbox hidden, so any other IDE type keeps it hidden.
      // Its value is still loaded and saved in every case.
      if (ServiceManager.Shell.IdeType == IdeType.Microsoft_VisualStudio
        || ServiceManager.Shell.IdeType == IdeType.Microsoft_VisualStudio_Shell)
      {
        this.chkCheckUpdatesOnStartup.Visible = true;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public override string HelpKeyword
    {
      get { return CommonHelpKeywords.OptionsEnvironment; }
    }

    // Load and ApplyChanges from EnvGeneralOptions
    public override void LoadToControls()
    {
      shellOptionGroup = ServiceManager.Options.StartEditGroup("Shell");
      // The stored value must be a boxed bool or the cast throws.
      chkCheckUpdatesOnStartup.Checked = (bool)shellOptionGroup.GetValue("CheckUpdatesOnStartup");
    }

    public override void ApplyChanges()
    {
      // Written whether or not it changed, then committed with true.
      shellOptionGroup.SetValue("CheckUpdatesOnStartup", chkCheckUpdatesOnStartup.Checked);
      ServiceManager.Options.FinishEditGroup("Shell", true);
    }

    public override void DiscardChanges()
    {
      base.DiscardChanges();
      // Ends the "Shell" edit group with false, so edits made in this session are not committed.
      ServiceManager.Options.FinishEditGroup("Shell", false);
    }

    #region Initialize controls

    private void InitializeComponents()
    {
      // One column and six rows, of which only rows 0 and 1 hold controls. The first five rows use
      // the default RowStyle, which auto-sizes. The last row takes 100 percent of the spare
      // height, keeping the content at the top.
      tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      lbSettingsPan = new DevExpress.XtraEditors.LabelControl();
      chkCheckUpdatesOnStartup = new DevExpress.XtraEditors.CheckEdit();

      #region tableLayoutPanel.SuspendLayout
      tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      #endregion

      // tableLayoutPanel
      #region tableLayoutPanel.SetValues
      this.tableLayoutPanel.Dock = DockStyle.Fill;
      this.tableLayoutPanel.ColumnCount = 1;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.Controls.Add(this.lbSettingsPan, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.chkCheckUpdatesOnStartup, 0, 1);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 6;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.TabIndex = 0;
      #endregion

      #region lbSettingsPan : set properties
      this.lbSettingsPan.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      // The label is indented 8 pixels and the checkbox 16, each with an 8-pixel gap below, so the
      // checkbox reads as nested under the heading.
      this.lbSettingsPan.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
      this.lbSettingsPan.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      // The line drawn under the label text serves as the section separator, replacing a separate
      // line control.
      this.lbSettingsPan.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
      this.lbSettingsPan.LineVisible = true;
      this.lbSettingsPan.Name = "lbSettingsPan";
      this.lbSettingsPan.Text = "Settings";
      #endregion
      // chkCheckUpdatesOnStartup
      #region
      this.chkCheckUpdatesOnStartup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      this.chkCheckUpdatesOnStartup.Margin = new System.Windows.Forms.Padding(16, 0, 0, 8);
      this.chkCheckUpdatesOnStartup.Properties.AutoWidth = true;
      this.chkCheckUpdatesOnStartup.Name = "chkCheckUpdatesOnStartup";
      this.chkCheckUpdatesOnStartup.TabIndex = 1;
      this.chkCheckUpdatesOnStartup.Visible = false;
      this.chkCheckUpdatesOnStartup.Text = "&Check updates on startup once a week";
      #endregion
      // EnvGeneralOptions
      #region
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        tableLayoutPanel});
      this.Name = "EnvGeneralOptions";

      #region  tableLayoutPanel.ResumeLayout
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      #endregion
      #endregion
      #region this.ResumeLayout
      this.ResumeLayout(false);
      this.PerformLayout();
      #endregion
    }
    #endregion

    #region Assigned Text
    private void AssignText()
    {
      // Replaces the literal texts from InitializeComponents with resource strings; the label gets
      // its heading here as well.
      this.chkCheckUpdatesOnStartup.Text = CommonServicesRes.EnvGeneralOptions_chkCheckUpdatesOnStartup_Text;
      this.lbSettingsPan.Text = CommonServicesRes.EnvGeneralOptions_lbSettingsPan_Text;
    }
    #endregion

  }
}
