/*
 * Options page whose four drop-down lists set the letter case for keywords, identifiers, built-in
 * names, and variables and parameters in a formatting option group. LoadToControls opens the group
 * for editing and shows each TextCase value as a list index. ApplyChanges casts the indexes back
 * and commits, while DiscardChanges ends the edit without committing. LoadToControls has to run
 * before ApplyChanges, because it sets the edited instance.
 */
using System.Windows.Forms;
using System.ComponentModel;
using Devart.SytaTor.Wizards;
using Devart.SytaTor.Utils;
using Devart.Shell.Controls;
using Devart.Shell;
using Devart.Shell.Utils;
namespace Devart.SytaTor
{
  public class TextEditorFormattingCaseOptions : BaseOptionsControl
  {
    private IContainer components;
    private Label lbSettings;
    private LineControl lbSettingsPan;
    private ComboBox cbKeywordCase;
    private Label lbKeywordCase;
    private ComboBox cbIdentifierCase;
    private Label lbIdentifierCase;
    private ComboBox cbBuiltInCase;
    private Label lbBuiltInCase;
    private ComboBox cbVarParamCase;
    private Label lbVarParamCase;
    private string id;
    private FormattingOptionGroup instance;
    /// <summary>
    /// InitializeComponent creates the controls, so it must come before InitializeUi and the item
    /// fills. Item order must follow TextCase values, since each index is cast straight to and from
    /// TextCase. The keyword list gets only three entries, so index 3 is not offered for keywords.
    /// </summary>
    public TextEditorFormattingCaseOptions(string groupId)
    {
      this.id = groupId;
      this.InitializeComponent();
      this.InitializeUi();
      this.cbKeywordCase.Items.AddRange((object[])new string[3]{ GlossaryRes.Upper, GlossaryRes.Lower, GlossaryRes.Caps });
      this.cbIdentifierCase.Items.AddRange((object[])new string[4]{ GlossaryRes.Upper, GlossaryRes.Lower, GlossaryRes.Caps, GlossaryRes.Original });
      this.cbBuiltInCase.Items.AddRange((object[])new string[4]{ GlossaryRes.Upper, GlossaryRes.Lower, GlossaryRes.Caps, GlossaryRes.Original });
      this.cbVarParamCase.Items.AddRange((object[])new string[4]{ GlossaryRes.Upper, GlossaryRes.Lower, GlossaryRes.Caps, GlossaryRes.Original });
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
        return CommonHelpKeywords.OptionsTextEditorFormattingCase;
      }
    }
    public override void LoadToControls()
    {
      this.instance = ((FormattingOptionGroup) ServiceManager.Options.StartEditGroup(this.id));
      this.cbKeywordCase.SelectedIndex = (int) this.instance.KeywordCase;
      this.cbIdentifierCase.SelectedIndex = (int) this.instance.IdentifierCase;
      this.cbBuiltInCase.SelectedIndex = (int) this.instance.BuiltinCase;
      this.cbVarParamCase.SelectedIndex = (int) this.instance.VariableAndParameterCase;
    }
    public override void ApplyChanges()
    {
      this.instance.KeywordCase = (TextCase) this.cbKeywordCase.SelectedIndex;
      this.instance.IdentifierCase = (TextCase) this.cbIdentifierCase.SelectedIndex;
      this.instance.BuiltinCase = (TextCase) this.cbBuiltInCase.SelectedIndex;
      this.instance.VariableAndParameterCase = (TextCase) this.cbVarParamCase.SelectedIndex;
      // Passing true commits the edits made on the instance, and DiscardChanges passes false
      // instead.
      ServiceManager.Options.FinishEditGroup(this.id, true);
    }
    public override void DiscardChanges()
    {
      base.DiscardChanges();
      ServiceManager.Options.FinishEditGroup(this.id, false);
    }
    /// <summary>
    /// Lays out two columns of label and list pairs, with the lists' tab order following their
    /// labels. The label texts are left empty here and filled by InitializeUi.
    /// </summary>
    private void InitializeComponent()
    {
      this.lbSettingsPan = new LineControl();
      this.lbSettings = new Label();
      this.cbKeywordCase = new ComboBox();
      this.lbKeywordCase = new Label();
      this.cbIdentifierCase = new ComboBox();
      this.lbIdentifierCase = new Label();
      this.cbBuiltInCase = new ComboBox();
      this.lbBuiltInCase = new Label();
      this.cbVarParamCase = new ComboBox();
      this.lbVarParamCase = new Label();
      this.SuspendLayout();
      this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
      this.lbSettingsPan.Name = "lbSettingsPan";
      this.lbSettingsPan.Size = new System.Drawing.Size(352, 2);
      this.lbSettings.AutoSize = true;
      this.lbSettings.FlatStyle = FlatStyle.System;
      this.lbSettings.Location = new System.Drawing.Point(8, 0);
      this.lbSettings.Name = "lbSettings";
      this.lbSettings.Size = new System.Drawing.Size(0, 13);
      this.lbSettings.TabIndex = 1;
      this.cbKeywordCase.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cbKeywordCase.Location = new System.Drawing.Point(16, 38);
      this.cbKeywordCase.Name = "cbKeywordCase";
      this.cbKeywordCase.Size = new System.Drawing.Size(121, 21);
      this.cbKeywordCase.TabIndex = 3;
      this.lbKeywordCase.AutoSize = true;
      this.lbKeywordCase.FlatStyle = FlatStyle.System;
      this.lbKeywordCase.Location = new System.Drawing.Point(16, 23);
      this.lbKeywordCase.Name = "lbKeywordCase";
      this.lbKeywordCase.Size = new System.Drawing.Size(0, 13);
      this.lbKeywordCase.TabIndex = 2;
      this.cbIdentifierCase.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cbIdentifierCase.Location = new System.Drawing.Point(16, 82);
      this.cbIdentifierCase.Name = "cbIdentifierCase";
      this.cbIdentifierCase.Size = new System.Drawing.Size(121, 21);
      this.cbIdentifierCase.TabIndex = 5;
      this.lbIdentifierCase.AutoSize = true;
      this.lbIdentifierCase.FlatStyle = FlatStyle.System;
      this.lbIdentifierCase.Location = new System.Drawing.Point(16, 67);
      this.lbIdentifierCase.Name = "lbIdentifierCase";
      this.lbIdentifierCase.Size = new System.Drawing.Size(0, 13);
      this.lbIdentifierCase.TabIndex = 4;
      this.cbBuiltInCase.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cbBuiltInCase.Location = new System.Drawing.Point(178, 38);
      this.cbBuiltInCase.Name = "cbBuiltInCase";
      this.cbBuiltInCase.Size = new System.Drawing.Size(121, 21);
      this.cbBuiltInCase.TabIndex = 7;
      this.lbBuiltInCase.AutoSize = true;
      this.lbBuiltInCase.FlatStyle = FlatStyle.System;
      this.lbBuiltInCase.Location = new System.Drawing.Point(178, 23);
      this.lbBuiltInCase.Name = "lbBuiltInCase";
      this.lbBuiltInCase.Size = new System.Drawing.Size(0, 13);
      this.lbBuiltInCase.TabIndex = 6;
      this.cbVarParamCase.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cbVarParamCase.Location = new System.Drawing.Point(178, 82);
      this.cbVarParamCase.Name = "cbVarParamCase";
      this.cbVarParamCase.Size = new System.Drawing.Size(121, 21);
      this.cbVarParamCase.TabIndex = 9;
      this.lbVarParamCase.AutoSize = true;
      this.lbVarParamCase.FlatStyle = FlatStyle.System;
      this.lbVarParamCase.Location = new System.Drawing.Point(178, 67);
      this.lbVarParamCase.Name = "lbVarParamCase";
      this.lbVarParamCase.Size = new System.Drawing.Size(0, 13);
      this.lbVarParamCase.TabIndex = 8;
      this.Controls.Add((Control) this.cbVarParamCase);
      this.Controls.Add((Control) this.lbVarParamCase);
      this.Controls.Add((Control) this.cbBuiltInCase);
      this.Controls.Add((Control) this.lbBuiltInCase);
      this.Controls.Add((Control) this.cbKeywordCase);
      this.Controls.Add((Control) this.lbSettings);
      this.Controls.Add((Control) this.lbSettingsPan);
      this.Controls.Add((Control) this.cbIdentifierCase);
      this.Controls.Add((Control) this.lbKeywordCase);
      this.Controls.Add((Control) this.lbIdentifierCase);
      this.Name = "TextEditorFormattingCaseOptions";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    private void InitializeUi()
    {
      this.lbBuiltInCase.Text = OptionsRes.TextEditorFormattingCaseOptions_lbBuiltInCaseText;
      this.lbVarParamCase.Text = OptionsRes.TextEditorFormattingCaseOptions_lbVarParamCaseText;
      this.lbSettings.Text = OptionsRes.TextEditorFormattingCaseOptions_lbSettingsText;
      this.lbKeywordCase.Text = OptionsRes.TextEditorFormattingCaseOptions_lbKeywordCaseText;
      this.lbIdentifierCase.Text = OptionsRes.TextEditorFormattingCaseOptions_lbIdentifierCaseText;
    }
  }
}
