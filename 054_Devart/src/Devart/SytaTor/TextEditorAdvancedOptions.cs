/*
 * Builds the advanced text editor settings page for outlining, syntax checks and syntax
 * highlighting, backed by the "Language" option group. LoadToControls opens the group for editing
 * and fills the controls. ApplyChanges writes every control back and finishes the group with true,
 * and DiscardChanges finishes it with false. The maximum highlighted script size is picked from a
 * combo box. Its captions come from one array and its stored byte counts from a parallel array,
 * matched by index. Under Visual Studio the two outlining boxes are disabled and are not loaded
 * from the group.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
  public class TextEditorAdvancedOptions : BaseOptionsControl
  {
    /// <summary>
    /// Parallel to the value array below: the caption at each index names the byte count at the
    /// same index. For example, index 1 is "1 MB" = 1048576 bytes, and "Unlimited" at index 5 pairs
    /// with -1. Both arrays must keep the same order and length.
    /// </summary>
    string[] highlightScriptSizeOptionsText = new string [] {"512 kB", "1 MB", "5 MB", "10 MB", "50 MB", "Unlimited"};
    int[] highlightScriptSizeOptionsVal = new int [] {512 * 1024, 1024 * 1024, 5 * 1024 * 1024,
                                      10 * 1024 * 1024, 50 * 1024 * 1024, -1 };

    IContainer components;
    LineControl lbSyntaxPan;
    Label lbOutlining;
    DevExpress.XtraEditors.CheckEdit cbOuliningOnOpen;
    DevExpress.XtraEditors.CheckEdit cbCollapseRegionsOnOpen;
    Label lbSyntax;
    LineControl lbIndentPan;
    DevExpress.XtraEditors.CheckEdit cbHighlightSelects;
    DevExpress.XtraEditors.CheckEdit cbUnderlineSyntaxErrors;
    LineControl lbEditorPerformancePan;
    Label lbEditPerformance;
    DevExpress.XtraEditors.CheckEdit cbSyntaxHighlight;
    Label lbSyntaxMaxSize;
    DevExpress.XtraEditors.ComboBoxEdit cmbSyntaxHighlight;
    /// <summary>
    /// Set by LoadToControls and used afterwards by LoadScriptSizeOption and ApplyChanges.
    /// </summary>
    IOptionGroup langOptions;

    public TextEditorAdvancedOptions()
    {
      InitializeComponent();

      SetControlsText();

      // Items are added in array order, so combo index i always corresponds to
      // highlightScriptSizeOptionsVal[i].
      cmbSyntaxHighlight.Properties.Items.AddRange(highlightScriptSizeOptionsText);

      if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
        cbOuliningOnOpen.Enabled = cbCollapseRegionsOnOpen.Enabled = false;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public override string HelpKeyword
    {
      get
      {
        return CommonHelpKeywords.OptionsTextEditorAdvanced;
      }
    }

    public override void LoadToControls()
    {
      langOptions = ServiceManager.Options.StartEditGroup("Language");

      // Mirrors the disabling in the constructor: under Visual Studio these boxes keep their
      // designer state instead of stored values.
      if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
      {
        cbOuliningOnOpen.Checked =  (bool)langOptions.GetValue("OutliningOnFileOpen");
        cbCollapseRegionsOnOpen.Checked = (bool)langOptions.GetValue("CollapseRegions");
      }

      cbHighlightSelects.Checked = (bool)langOptions.GetValue("HighlightSelects");
      cbUnderlineSyntaxErrors.Checked = (bool)langOptions.GetValue("UnderlineSyntaxErrors");
      cbSyntaxHighlight.Checked = (bool)langOptions.GetValue("SyntaxHighlight");
      LoadScriptSizeOption(cmbSyntaxHighlight, "HighlightScriptSize");
      // This is set here as well as in the event handler, because the handler runs only when the
      // checked state actually changes.
      cmbSyntaxHighlight.Enabled = cbSyntaxHighlight.Checked;
    }

    /// <summary>
    /// Finds the stored byte count in the value array and selects the caption at that index. A
    /// stored 10485760 gives index 3, "10 MB". Array.IndexOf returns -1 for a value that is not
    /// listed, and that leaves no item selected.
    /// </summary>
    public void LoadScriptSizeOption(DevExpress.XtraEditors.ComboBoxEdit comboBox, string option)
    {
      int val = (int)langOptions.GetValue(option);
      comboBox.SelectedIndex = Array.IndexOf(highlightScriptSizeOptionsVal, val);
    }

    public override void ApplyChanges()
    {
      langOptions.SetValue("OutliningOnFileOpen", cbOuliningOnOpen.Checked);
      langOptions.SetValue("CollapseRegions", cbCollapseRegionsOnOpen.Checked);
      langOptions.SetValue("HighlightSelects", cbHighlightSelects.Checked);
      langOptions.SetValue("UnderlineSyntaxErrors", cbUnderlineSyntaxErrors.Checked);
      langOptions.SetValue("SyntaxHighlight", cbSyntaxHighlight.Checked);
      // Converts the selected caption index back to bytes through the same parallel array.
      langOptions.SetValue("HighlightScriptSize", highlightScriptSizeOptionsVal[cmbSyntaxHighlight.SelectedIndex]);

      ServiceManager.Options.FinishEditGroup("Language", true);
    }

    public override void DiscardChanges()
    {
      base.DiscardChanges();
      // Closes the group opened in LoadToControls, passing false where ApplyChanges passes true.
      ServiceManager.Options.FinishEditGroup("Language", false);
    }

    private void InitializeComponent()
    {
      this.lbOutlining = new System.Windows.Forms.Label();
      this.lbIndentPan = new Devart.Shell.Controls.LineControl();
      this.lbSyntax = new System.Windows.Forms.Label();
      this.cbOuliningOnOpen = new DevExpress.XtraEditors.CheckEdit();
      this.cbCollapseRegionsOnOpen = new DevExpress.XtraEditors.CheckEdit();
      this.cbHighlightSelects = new DevExpress.XtraEditors.CheckEdit();
      this.lbSyntaxPan = new Devart.Shell.Controls.LineControl();
      this.cbUnderlineSyntaxErrors = new DevExpress.XtraEditors.CheckEdit();
      this.lbEditPerformance = new System.Windows.Forms.Label();
      this.lbEditorPerformancePan = new Devart.Shell.Controls.LineControl();
      this.cbSyntaxHighlight = new DevExpress.XtraEditors.CheckEdit();
      this.lbSyntaxMaxSize = new System.Windows.Forms.Label();
      this.cmbSyntaxHighlight = new DevExpress.XtraEditors.ComboBoxEdit();
      ((System.ComponentModel.ISupportInitialize)(this.cmbSyntaxHighlight.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // lbOutlining
      // 
      this.lbOutlining.AutoSize = true;
      this.lbOutlining.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbOutlining.Location = new System.Drawing.Point(8, 0);
      this.lbOutlining.Name = "lbOutlining";
      this.lbOutlining.Size = new System.Drawing.Size(0, 13);
      this.lbOutlining.TabIndex = 100;
      this.lbOutlining.Text = "Outlinin&g";
      // 
      // lbIndentPan
      // 
      this.lbIndentPan.Location = new System.Drawing.Point(60, 7);
      this.lbIndentPan.Name = "lbIndentPan";
      this.lbIndentPan.Size = new System.Drawing.Size(411, 2);
      this.lbIndentPan.TabIndex = 110;
      // 
      // lbSyntax
      // 
      this.lbSyntax.AutoSize = true;
      this.lbSyntax.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbSyntax.Location = new System.Drawing.Point(8, 72);
      this.lbSyntax.Name = "lbSyntax";
      this.lbSyntax.Size = new System.Drawing.Size(0, 13);
      this.lbSyntax.TabIndex = 104;
      this.lbSyntax.Text = "Syntax highlighting";
      // 
      // cbOuliningOnOpen
      // 
      this.cbOuliningOnOpen.Location = new System.Drawing.Point(16, 16);
      this.cbOuliningOnOpen.Name = "cbOuliningOnOpen";
      this.cbOuliningOnOpen.Properties.AutoWidth = true;
      this.cbOuliningOnOpen.Size = new System.Drawing.Size(25, 5);
      this.cbOuliningOnOpen.TabIndex = 101;
      this.cbOuliningOnOpen.Text = "&Enter outlining mode when files open";
      // 
      // cbCollapseRegionsOnOpen
      // 
      this.cbCollapseRegionsOnOpen.Location = new System.Drawing.Point(16, 37);
      this.cbCollapseRegionsOnOpen.Name = "cbCollapseRegionsOnOpen";
      this.cbCollapseRegionsOnOpen.Properties.AutoWidth = true;
      this.cbCollapseRegionsOnOpen.Size = new System.Drawing.Size(25, 5);
      this.cbCollapseRegionsOnOpen.TabIndex = 102;
      this.cbCollapseRegionsOnOpen.Text = "Collapse --region &blocks when files open";
      // 
      // cbHighlightSelects
      // 
      this.cbHighlightSelects.Checked = true;
      this.cbHighlightSelects.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbHighlightSelects.Location = new System.Drawing.Point(16, 88);
      this.cbHighlightSelects.Name = "cbHighlightSelects";
      this.cbHighlightSelects.Properties.AutoWidth = true;
      this.cbHighlightSelects.Size = new System.Drawing.Size(25, 5);
      this.cbHighlightSelects.TabIndex = 105;
      this.cbHighlightSelects.Text = "&Highlight SELECT statements";
      // 
      // lbSyntaxPan
      // 
      this.lbSyntaxPan.Location = new System.Drawing.Point(52, 79);
      this.lbSyntaxPan.Name = "lbSyntaxPan";
      this.lbSyntaxPan.Size = new System.Drawing.Size(419, 2);
      this.lbSyntaxPan.TabIndex = 109;
      // 
      // cbUnderlineSyntaxErrors
      // 
      this.cbUnderlineSyntaxErrors.Checked = true;
      this.cbUnderlineSyntaxErrors.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbUnderlineSyntaxErrors.Location = new System.Drawing.Point(16, 109);
      this.cbUnderlineSyntaxErrors.Name = "cbUnderlineSyntaxErrors";
      this.cbUnderlineSyntaxErrors.Properties.AutoWidth = true;
      this.cbUnderlineSyntaxErrors.Size = new System.Drawing.Size(25, 5);
      this.cbUnderlineSyntaxErrors.TabIndex = 108;
      this.cbUnderlineSyntaxErrors.Text = "&Underline errors in the editor";
      // 
      // lbEditPerformance
      // 
      this.lbEditPerformance.AutoSize = true;
      this.lbEditPerformance.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbEditPerformance.Location = new System.Drawing.Point(8, 144);
      this.lbEditPerformance.Name = "lbEditPerformance";
      this.lbEditPerformance.Size = new System.Drawing.Size(0, 13);
      this.lbEditPerformance.TabIndex = 111;
      this.lbEditPerformance.Text = "Editor performance";
      // 
      // lbEditorPerformancePan
      // 
      this.lbEditorPerformancePan.Location = new System.Drawing.Point(113, 151);
      this.lbEditorPerformancePan.Name = "lbEditorPerformancePan";
      this.lbEditorPerformancePan.Size = new System.Drawing.Size(358, 2);
      this.lbEditorPerformancePan.TabIndex = 112;
      // 
      // cbSyntaxHighlight
      // 
      this.cbSyntaxHighlight.Location = new System.Drawing.Point(16, 161);
      this.cbSyntaxHighlight.Name = "cbSyntaxHighlight";
      this.cbSyntaxHighlight.Properties.AutoWidth = true;
      this.cbSyntaxHighlight.Size = new System.Drawing.Size(15, 14);
      this.cbSyntaxHighlight.TabIndex = 113;
      this.cbSyntaxHighlight.Text = "Enable s&yntax highlight";
      this.cbSyntaxHighlight.CheckedChanged += new System.EventHandler(this.cbSyntaxHighlight_CheckedChanged);
      // 
      // lbSyntaxMaxSize
      // 
      this.lbSyntaxMaxSize.AutoSize = true;
      this.lbSyntaxMaxSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbSyntaxMaxSize.Location = new System.Drawing.Point(33, 186);
      this.lbSyntaxMaxSize.Name = "lbSyntaxMaxSize";
      this.lbSyntaxMaxSize.Size = new System.Drawing.Size(0, 13);
      this.lbSyntaxMaxSize.TabIndex = 114;
      this.lbSyntaxMaxSize.Text = "Max script s&ize:";
      // 
      // cmbSyntaxHighlight
      // 
      this.cmbSyntaxHighlight.Location = new System.Drawing.Point(146, 183);
      this.cmbSyntaxHighlight.Name = "cmbSyntaxHighlight";
      this.cmbSyntaxHighlight.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.cmbSyntaxHighlight.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cmbSyntaxHighlight.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
      this.cmbSyntaxHighlight.Size = new System.Drawing.Size(107, 21);
      this.cmbSyntaxHighlight.TabIndex = 115;
      // 
      // TextEditorAdvancedOptions
      // 
      this.Controls.Add(this.cmbSyntaxHighlight);
      this.Controls.Add(this.lbSyntaxMaxSize);
      this.Controls.Add(this.cbSyntaxHighlight);
      this.Controls.Add(this.lbEditPerformance);
      this.Controls.Add(this.lbEditorPerformancePan);
      this.Controls.Add(this.cbUnderlineSyntaxErrors);
      this.Controls.Add(this.cbHighlightSelects);
      this.Controls.Add(this.lbSyntax);
      this.Controls.Add(this.lbSyntaxPan);
      this.Controls.Add(this.cbCollapseRegionsOnOpen);
      this.Controls.Add(this.cbOuliningOnOpen);
      this.Controls.Add(this.lbOutlining);
      this.Controls.Add(this.lbIndentPan);
      this.Name = "TextEditorAdvancedOptions";
      ((System.ComponentModel.ISupportInitialize)(this.cmbSyntaxHighlight.Properties)).EndInit();
      this.Size = new System.Drawing.Size(296, 279);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    void SetControlsText()
    {
      lbSyntaxMaxSize.Text = CommonServicesRes.TextEditorAdvancedOptions_lbSyntaxMaxSize_Text;
      lbOutlining.Text = CommonServicesRes.TextEditorAdvancedOptions_lbOutlining_Text;
      lbEditPerformance.Text = CommonServicesRes.TextEditorAdvancedOptions_lbEditPerformance_Text;
      cbSyntaxHighlight.Text = CommonServicesRes.TextEditorAdvancedOptions_cbSyntaxHighlight_Text;
      cbUnderlineSyntaxErrors.Text = CommonServicesRes.TextEditorAdvancedOptions_cbUnderlineSyntaxErrors_Text;
      lbSyntax.Text = CommonServicesRes.TextEditorAdvancedOptions_lbSyntax_Text;
      cbHighlightSelects.Text = CommonServicesRes.TextEditorAdvancedOptions_cbHighlightSelects_Text;
      cbOuliningOnOpen.Text = CommonServicesRes.TextEditorAdvancedOptions_cbOuliningOnOpen_Text;
      cbCollapseRegionsOnOpen.Text = CommonServicesRes.TextEditorAdvancedOptions_cbCollapseRegionsOnOpen_Text;
    }

    /// <summary>
    /// Keeps the size choice editable only while syntax highlighting is turned on.
    /// </summary>
    void cbSyntaxHighlight_CheckedChanged(object sender, EventArgs e)
    {
      cmbSyntaxHighlight.Enabled = cbSyntaxHighlight.Checked;
    }
  }
}
