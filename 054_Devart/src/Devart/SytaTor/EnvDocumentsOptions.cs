/*
 * Base options page for document settings. It lays out a caption row and two radio-style choices,
 * single main document view or all views tabbed, each next to an image taken from the executing
 * assembly. Creating the page opens an edit session on the "Document" option group, and subclasses
 * read and write their values through that shared group. Subclasses supply the caption through
 * CaptionText. Discarding changes ends the "Document" and "Shell" sessions without saving.
 */
using System;
using Devart.Shell.Controls;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.ComponentModel.Composition;
using System.Drawing;
using Devart.Shell.Utils;
using Devart.Shell;

namespace Devart.SytaTor
{
  public abstract class EnvDocumentsOptions : BaseOptionsControl
  {
    private Devart.Shell.Controls.LineControl lbSettingsPan;
    private DevExpress.XtraEditors.LabelControl lbCaption;
    private System.Windows.Forms.PictureBox pbSplitted;
    private System.Windows.Forms.PictureBox pbClassic;
    private System.Windows.Forms.TableLayoutPanel tlpTopPanel;
    private System.Windows.Forms.TableLayoutPanel tlpRadioBoxesPanel;

    /// <summary>
    /// Both radio edits use RadioGroupIndex 0, so checking one unchecks the other; subclasses set
    /// exactly one of them when loading.
    /// </summary>
    protected DevExpress.XtraEditors.CheckEdit rbMainView;
    protected DevExpress.XtraEditors.CheckEdit rbClassic;

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Field initializers run before any constructor body, so the edit session is already open when
    /// a subclass loads or saves values. ApplyChanges in subclasses commits it, and DiscardChanges
    /// abandons it.
    /// </summary>
    protected IOptionGroup optionGroup = Devart.Shell.ServiceManager.Options.StartEditGroup("Document");

    public EnvDocumentsOptions()
    {
      InitializeComponent();
      // The localized texts overwrite the literal texts set by the designer, so this call has to
      // come after InitializeComponent.
      InitializeResources();

      System.Reflection.Assembly currentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
      pbClassic.Image = MiscUtils.GetBitmap(currentAssembly, "MainDocumentView.png");
      pbSplitted.Image = MiscUtils.GetBitmap(currentAssembly, "OneDocumentView.png");

      // CaptionText is virtual, so the subclass override supplies this text; the base version
      // leaves the caption empty.
      lbCaption.Text = CaptionText;
    }

    protected virtual string CaptionText
    {
      get { return String.Empty; }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public override void DiscardChanges()
    {
        base.DiscardChanges();

        // Passing false ends both edit sessions without saving what was edited.
        Devart.Shell.ServiceManager.Options.FinishEditGroup("Document", false);
        Devart.Shell.ServiceManager.Options.FinishEditGroup("Shell", false);
    }


    #region Designer


    [System.Diagnostics.DebuggerNonUserCode]
    private void InitializeComponent()
    {
	    this.lbSettingsPan = new Devart.Shell.Controls.LineControl();
	    this.lbCaption = new DevExpress.XtraEditors.LabelControl();
	    this.rbMainView = new DevExpress.XtraEditors.CheckEdit();
	    this.rbClassic = new DevExpress.XtraEditors.CheckEdit();
	    this.pbSplitted = new System.Windows.Forms.PictureBox();
	    this.pbClassic = new System.Windows.Forms.PictureBox();
	    this.tlpTopPanel = new System.Windows.Forms.TableLayoutPanel();
	    this.tlpRadioBoxesPanel = new System.Windows.Forms.TableLayoutPanel();
	    ((System.ComponentModel.ISupportInitialize)(this.pbSplitted)).BeginInit();
	    ((System.ComponentModel.ISupportInitialize)(this.pbClassic)).BeginInit();
	    this.tlpRadioBoxesPanel.SuspendLayout();
	    this.tlpTopPanel.SuspendLayout();
	    this.SuspendLayout();
	    // 
	    // lbCaption
	    // 
	    this.lbCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
	    this.lbCaption.Name = "lbCaption";
	    this.lbCaption.TabIndex = 0;
	    // 
	    // lbSettingsPan
	    // 
	    this.lbSettingsPan.Anchor = System.Windows.Forms.AnchorStyles.Left;
	    this.lbSettingsPan.Name = "lbSettingsPan";
	    this.lbSettingsPan.Size = new System.Drawing.Size(419, 2);
	    this.lbSettingsPan.TabIndex = 1;
	    // 
	    // rbMainView
	    // 
	    this.rbMainView.Anchor = System.Windows.Forms.AnchorStyles.Left;
	    this.rbMainView.Properties.AutoWidth = true;
	    this.rbMainView.Checked = true;
	    this.rbMainView.Margin = new System.Windows.Forms.Padding(2);
	    this.rbMainView.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
	    this.rbMainView.Properties.RadioGroupIndex = 0;
	    this.rbMainView.Name = "rbMainView";
	    this.rbMainView.TabIndex = 2;
	    this.rbMainView.TabStop = true;
	    this.rbMainView.Text = "One &main document view";
	    // 
	    // rbClassic
	    // 
	    this.rbClassic.Anchor = System.Windows.Forms.AnchorStyles.Left;
	    this.rbClassic.Properties.AutoWidth = true;
	    this.rbClassic.Margin = new System.Windows.Forms.Padding(2, 0, 2, 2);
	    this.rbClassic.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
	    this.rbClassic.Properties.RadioGroupIndex = 0;
	    this.rbClassic.Name = "rbClassic";
	    this.rbClassic.TabIndex = 3;
	    this.rbClassic.Text = "All views &tabbed";
	    // 
	    // pbSplitted
	    // 
	    this.pbSplitted.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
	               | System.Windows.Forms.AnchorStyles.Left)
	               | System.Windows.Forms.AnchorStyles.Right)));
	    this.pbSplitted.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
	    this.pbSplitted.Margin = new System.Windows.Forms.Padding(2, 2, 2, 0);
	    this.pbSplitted.Name = "pbSplitted";
	    this.pbSplitted.Size = new System.Drawing.Size(66, 56);
	    this.pbSplitted.TabIndex = 24;
	    this.pbSplitted.TabStop = false;
	    // 
	    // pbClassic
	    // 
	    this.pbClassic.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
	               | System.Windows.Forms.AnchorStyles.Left)
	               | System.Windows.Forms.AnchorStyles.Right)));
	    this.pbClassic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
	    this.pbClassic.Margin = new System.Windows.Forms.Padding(2);
	    this.pbClassic.Name = "pbClassic";
	    this.pbClassic.Size = new System.Drawing.Size(66, 56);
	    this.pbClassic.TabIndex = 24;
	    this.pbClassic.TabStop = false;
	    // 
	    // tlpTopPanel
	    // 
	    this.tlpTopPanel.AutoSize = true;
	    this.tlpTopPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	    this.tlpTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
	    this.tlpTopPanel.Margin = new System.Windows.Forms.Padding(0);
	    this.tlpTopPanel.Name = "tlpTopPanel";
	    this.tlpTopPanel.ColumnCount = 2;
	    this.tlpTopPanel.RowCount = 1;
	    this.tlpTopPanel.Controls.Add(this.lbCaption, 0, 0);
	    this.tlpTopPanel.Controls.Add(this.lbSettingsPan, 1, 0);
	    this.tlpTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
	    this.tlpTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	    this.tlpTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
	    // 
	    // tlpRadioBoxesPanel
	    // 
	    this.tlpRadioBoxesPanel.AutoSize = true;
	    this.tlpRadioBoxesPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	    this.tlpRadioBoxesPanel.Dock = System.Windows.Forms.DockStyle.Top;
	    this.tlpRadioBoxesPanel.Padding = new System.Windows.Forms.Padding(16, 4, 8, 8);
	    this.tlpRadioBoxesPanel.Margin = new System.Windows.Forms.Padding(0);
	    this.tlpRadioBoxesPanel.Name = "tlpRadioBoxesPanel";
	    this.tlpRadioBoxesPanel.ColumnCount = 2;
	    this.tlpRadioBoxesPanel.RowCount = 2;
	    this.tlpRadioBoxesPanel.Controls.Add(this.pbSplitted, 0, 0);
	    this.tlpRadioBoxesPanel.Controls.Add(this.rbMainView, 1, 0);
	    this.tlpRadioBoxesPanel.Controls.Add(this.pbClassic, 0, 1);
	    this.tlpRadioBoxesPanel.Controls.Add(this.rbClassic, 1, 1);
	    this.tlpRadioBoxesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
	    this.tlpRadioBoxesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	    this.tlpRadioBoxesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
	    this.tlpRadioBoxesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
	    // 
	    // EnvDocumentsOptions
	    // 
	    this.Controls.Add(this.tlpRadioBoxesPanel);
	    this.Controls.Add(this.tlpTopPanel);
	    this.Name = "EnvDocumentsOptions";
	    this.Size = new System.Drawing.Size(420, 291);
	    ((System.ComponentModel.ISupportInitialize)(this.pbSplitted)).EndInit();
	    ((System.ComponentModel.ISupportInitialize)(this.pbClassic)).EndInit();
	    this.tlpTopPanel.ResumeLayout(false);
	    this.tlpRadioBoxesPanel.ResumeLayout(false);
	    this.ResumeLayout(false);
	    this.PerformLayout();

    }
    #endregion

    #region Localization

    private void InitializeResources()
    {
      this.rbMainView.Text = CommonServicesRes.EnvDocumentsOptions_rbMainView_Text;
      this.rbClassic.Text = CommonServicesRes.EnvDocumentsOptions_rbClassic_Text;
    }

    #endregion

  }

}
