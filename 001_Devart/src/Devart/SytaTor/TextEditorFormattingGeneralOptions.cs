/*
 * Options page for general formatting: two check boxes for formatting on paste and on delimiter,
 * and a text box for the right margin. LoadToControls opens the option group for editing and fills
 * the controls, ApplyChanges writes them back and commits, and DiscardChanges ends the edit
 * without committing. ValidateControls checks the margin text, which ApplyChanges parses again.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Devart.SytaTor.Wizards;
using Devart.SytaTor.Utils;
using Devart.Shell.Controls;
using Devart.Shell; using Devart.Shell.Common;
namespace Devart.SytaTor
{
  public class TextEditorFormattingGeneralOptions : BaseOptionsControl
  {
    private Label lbSettings;
    private LineControl lbSettingsPan;
    private CheckBox chkFormatOnPaste;
    private CheckBox chkFormatOnDelimeter;
    private Label lbRightMargin;
    private TextBox tbRightMargin;
    private IContainer components;
    private string id;
    private FormattingOptionGroup instance;
    /// <summary>
    /// These are the inclusive bounds for the right margin and also fill the error message. The
    /// box's MaxLength of 3 fits the largest value, 100.
    /// </summary>
    private int minValue = 1;
    private int maxValue = 100;
    public TextEditorFormattingGeneralOptions(string groupId)
    {
      this.id = groupId;
      this.InitializeComponent();
      this.InitializeUi();
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }
    public override string HelpKeyword
    {
      get
      {
        return CommonHelpKeywords.OptionsTextEditorFormattingGeneral;
      }
    }
    public override void LoadToControls()
    {
      this.instance = ((FormattingOptionGroup) ServiceManager.Options.StartEditGroup(this.id));
      this.chkFormatOnPaste.Checked = this.instance.FormatOnPaste;
      this.chkFormatOnDelimeter.Checked = this.instance.FormatOnDelimeter;
      this.tbRightMargin.Text = this.instance.RightMargin.ToString();
    }
    public override void ApplyChanges()
    {
      this.instance.FormatOnPaste = this.chkFormatOnPaste.Checked;
      this.instance.FormatOnDelimeter = this.chkFormatOnDelimeter.Checked;
      // The text is parsed again here, so text that fails ValidateControls would throw at this
      // point.
      this.instance.RightMargin = Convert.ToInt32(this.tbRightMargin.Text);
      ServiceManager.Options.FinishEditGroup(this.id, true);
    }
    public override void DiscardChanges()
    {
      base.DiscardChanges();
      ServiceManager.Options.FinishEditGroup(this.id, false);
    }
    /// <summary>
    /// Failure is reported by throwing, not by returning false. For example, "0" parses but is
    /// below 1, and "abc" fails to parse, so the box gets focus and a DbToolsException is thrown
    /// carrying any parse error inside. "80" returns true.
    /// </summary>
    public override bool ValidateControls()
    {
      int num = 0;
      try
      {
        num = Convert.ToInt32(this.tbRightMargin.Text);
      }
      catch (OverflowException ex)
      {
        this.ShowInvalidValueException((Exception) ex);
      }
      catch (FormatException ex)
      {
        this.ShowInvalidValueException((Exception) ex);
      }
      if (num < this.minValue || num > this.maxValue)
        this.ShowInvalidValueException((Exception) null);
      return true;
    }
    /// <summary>
    /// This always throws, so no caller goes on past it.
    /// </summary>
    private void ShowInvalidValueException(Exception ex)
    {
      this.tbRightMargin.Focus();
      throw new DbToolsException(string.Format(SR.EnterValidValue, (object) this.minValue, (object) this.maxValue), ex);
    }
    private void InitializeComponent()
    {
      this.lbSettings = new Label();
      this.lbSettingsPan = new LineControl();
      this.chkFormatOnPaste = new CheckBox();
      this.chkFormatOnDelimeter = new CheckBox();
      this.lbRightMargin = new Label();
      this.tbRightMargin = new TextBox();
      this.SuspendLayout();
      this.lbSettings.AutoSize = true;
      this.lbSettings.FlatStyle = FlatStyle.System;
      this.lbSettings.Location = new System.Drawing.Point(8, 0);
      this.lbSettings.Name = "lbSettings";
      this.lbSettings.Size = new System.Drawing.Size(0, 13);
      this.lbSettings.TabIndex = 100;
      this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
      this.lbSettingsPan.Name = "lbSettingsPan";
      this.lbSettingsPan.Size = new System.Drawing.Size(352, 2);
      this.chkFormatOnPaste.AutoSize = true;
      this.chkFormatOnPaste.FlatStyle = FlatStyle.System;
      this.chkFormatOnPaste.Location = new System.Drawing.Point(16, 16);
      this.chkFormatOnPaste.Name = "chkFormatOnPaste";
      this.chkFormatOnPaste.Size = new System.Drawing.Size(16, 16);
      this.chkFormatOnPaste.TabIndex = 101;
      this.chkFormatOnPaste.UseVisualStyleBackColor = true;
      this.chkFormatOnDelimeter.AutoSize = true;
      this.chkFormatOnDelimeter.FlatStyle = FlatStyle.System;
      this.chkFormatOnDelimeter.Location = new System.Drawing.Point(16, 39);
      this.chkFormatOnDelimeter.Name = "chkFormatOnDelimeter";
      this.chkFormatOnDelimeter.Size = new System.Drawing.Size(16, 16);
      this.chkFormatOnDelimeter.TabIndex = 102;
      this.chkFormatOnDelimeter.UseVisualStyleBackColor = true;
      this.lbRightMargin.AutoSize = true;
      this.lbRightMargin.Location = new System.Drawing.Point(17, 65);
      this.lbRightMargin.Name = "lbRightMargin";
      this.lbRightMargin.Size = new System.Drawing.Size(0, 13);
      this.lbRightMargin.TabIndex = 103;
      this.tbRightMargin.Location = new System.Drawing.Point(107, 62);
      this.tbRightMargin.MaxLength = 3;
      this.tbRightMargin.Name = "tbRightMargin";
      this.tbRightMargin.Size = new System.Drawing.Size(64, 20);
      this.tbRightMargin.TabIndex = 104;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add((Control) this.lbSettings);
      this.Controls.Add((Control) this.lbSettingsPan);
      this.Controls.Add((Control) this.tbRightMargin);
      this.Controls.Add((Control) this.lbRightMargin);
      this.Controls.Add((Control) this.chkFormatOnDelimeter);
      this.Controls.Add((Control) this.chkFormatOnPaste);
      this.Name = "FormattingGeneralOptions";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    private void InitializeUi()
    {
      this.lbSettings.Text = OptionsRes.TextEditorFormattingGeneralOptions_lbSettingsText;
      this.chkFormatOnPaste.Text = OptionsRes.TextEditorFormattingGeneralOptions_chkFormatOnPasteText;
      this.chkFormatOnDelimeter.Text = OptionsRes.TextEditorFormattingGeneralOptions_chkFormatOnDelimeterText;
      this.lbRightMargin.Text = OptionsRes.TextEditorFormattingGeneralOptions_lbRightMarginText;
    }
  }
}
