/*
 * Option page for indenting style, tab size, indent size and whether tabs are kept or spaces
 * inserted. LoadToControls opens an edit session on the "Text" option group and fills the controls
 * from it. The same group is reread whenever the page becomes visible and written back whenever it
 * is hidden. ApplyChanges writes the controls once more if the page is showing and finishes the
 * session with true, while DiscardChanges finishes it with false. ValidateControls checks both
 * size fields before the base validation runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.TextEditor;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using TextEditorRes = Devart.Shell.TextEditorRes;
using TextEditorSR = Devart.Shell.TextEditorSR;

namespace Devart.Shell.UI
{
    [TextEditorOptionPageCategory]
    [OptionPage(Name = "OptionsForm_Tabs", Resource = typeof(TextEditorSR), Id = "TextTabs",
        Order = 10, Category = "TextEditor")]
    class TextEditorTabsOptions : BaseOptionsControl
    {
        IContainer components;
        TableLayoutPanel layoutPanel;
        LabelControl lbIndenting;
        LabelControl lbTabs;
        CheckEdit rbBlockIndent;
        CheckEdit rbNoneIndent;
        CheckEdit rbSmartIndent;
        SpinEdit edTabSize;
        LabelControl lbTabSize;
        CheckEdit rbInsertSpaces;
        CheckEdit rbKeepTabs;
        SpinEdit edIndentSize;
        LabelControl lbIndentSize;
        /// <summary>
        /// Set by LoadToControls. The visibility handler, ApplyChanges and UpdateFromGroup use it;
        /// UpdateFromGroup reads this field rather than its argument.
        /// </summary>
        IOptionGroup optionGroup;

        public TextEditorTabsOptions()
        {
            InitializeComponent();
            LocalizeComponent();
            // When the shell's features turn off the indent size option, its label and editor are
            // only hidden. SaveToGroup and ValidateControls still read the hidden editor.
            if (!ServiceManager.GetService<IShell>().InitParameters.Features.IndentSizeOption)
            {
                lbIndentSize.Visible = edIndentSize.Visible = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public override string HelpKeyword => CommonHelpKeywords.OptionsTextEditorTabs;

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Rereading on show and saving on hide keep the group and the controls in step when
            // the user leaves the page and comes back.
            if (Visible)
                UpdateFromGroup(optionGroup);
            else
                SaveToGroup(optionGroup);

            base.OnVisibleChanged(e);
        }

        public override void LoadToControls()
        {
            optionGroup = ServiceManager.Options.StartEditGroup("Text");
            UpdateFromGroup(optionGroup);
        }

        public override void UpdateFromGroup(IOptionGroup group)
        {
            // Any value other than Block or Smart, including None, checks the None button.
            switch ((IndentStyle)optionGroup.GetValue("IndentStyle"))
            {
                case IndentStyle.Block:
                    rbBlockIndent.Checked = true;
                    break;
                case IndentStyle.Smart:
                    rbSmartIndent.Checked = true;
                    break;
                default:
                    rbNoneIndent.Checked = true;
                    break;
            }

            edTabSize.Text = optionGroup.GetValue("TabSize").ToString();
            edIndentSize.Text = optionGroup.GetValue("IndentSize").ToString();
            rbKeepTabs.Checked = (bool)optionGroup.GetValue("KeepTabs");
            // Both tab buttons share RadioGroupIndex 1. When KeepTabs is false, the spaces button
            // is checked explicitly so that one of the two stays selected.
            if (!rbKeepTabs.Checked)
                rbInsertSpaces.Checked = true;
            base.UpdateFromGroup(group);
        }

        void SaveToGroup(IOptionGroup group)
        {
            if (rbBlockIndent.Checked)
                group.SetValue("IndentStyle", IndentStyle.Block);
            else if (rbSmartIndent.Checked)
                group.SetValue("IndentStyle", IndentStyle.Smart);
            else
                group.SetValue("IndentStyle", IndentStyle.None);

            // The spin editors hold decimals, and Convert.ToInt32 turns them into the ints the
            // group stores.
            group.SetValue("TabSize", Convert.ToInt32(edTabSize.Value));
            group.SetValue("IndentSize", Convert.ToInt32(edIndentSize.Value));
            group.SetValue("KeepTabs", rbKeepTabs.Checked);
        }

        public override void ApplyChanges()
        {
            // A hidden page was already saved by OnVisibleChanged, so only a visible page needs
            // saving before the session is finished.
            if (Visible)
                SaveToGroup(optionGroup);
            // The flag is true here and false in DiscardChanges, which is the only difference
            // between the two endings.
            ServiceManager.Options.FinishEditGroup("Text", true);
        }

        public override void DiscardChanges()
        {
            base.DiscardChanges();
            ServiceManager.Options.FinishEditGroup("Text", false);
        }

        public override bool ValidateControls()
        {
            // Tab size and indent size must each be a whole number from 1 to 60; "abc" or 0
            // focuses the field and throws. The spin editors stop at 60 as well, so typed text is
            // checked up to 60.
            int value = 0;

            try
            {
                // Any conversion failure, including overflow from a very long digit string, is
                // reported with the same message.
                value = Convert.ToInt32(edTabSize.Text, CultureInfo.InvariantCulture);
            }
            catch
            {
                edTabSize.Focus();
                throw new MessageException(TextEditorSR.EnterValidTabSize);
            }
            if (value < 1 || value > 60)
            {
                edTabSize.Focus();
                throw new MessageException(TextEditorSR.EnterValidTabSize);
            }

            try
            {
                value = Convert.ToInt32(edIndentSize.Text, CultureInfo.InvariantCulture);
            }
            catch
            {
                edIndentSize.Focus();
                // The indent size field reuses the tab-size message.
                throw new MessageException(TextEditorSR.EnterValidTabSize);
            }
            if (value < 1 || value > 60)
            {
                edIndentSize.Focus();
                throw new MessageException(TextEditorSR.EnterValidTabSize);
            }

            // The base validation runs only after both fields pass.
            return base.ValidateControls();
        }

        /// <summary>
        /// The table holds nine auto-sized rows. The size editors sit in column 1, every other
        /// control in column 0, and the two headings span both columns. The initial spin values of
        /// 0 and the checked Block button are replaced by UpdateFromGroup.
        /// </summary>
        private void InitializeComponent()
        {
            layoutPanel = new TableLayoutPanel();
            lbIndenting = new LabelControl();
            rbNoneIndent = new CheckEdit();
            rbBlockIndent = new CheckEdit();
            rbSmartIndent = new CheckEdit();
            lbTabs = new LabelControl();
            lbTabSize = new LabelControl();
            edTabSize = new SpinEdit();
            lbIndentSize = new LabelControl();
            edIndentSize = new SpinEdit();
            rbKeepTabs = new CheckEdit();
            rbInsertSpaces = new CheckEdit();
            layoutPanel.SuspendLayout();
            ((ISupportInitialize)(rbNoneIndent.Properties)).BeginInit();
            ((ISupportInitialize)(rbBlockIndent.Properties)).BeginInit();
            ((ISupportInitialize)(rbSmartIndent.Properties)).BeginInit();
            ((ISupportInitialize)(edTabSize.Properties)).BeginInit();
            ((ISupportInitialize)(edIndentSize.Properties)).BeginInit();
            ((ISupportInitialize)(rbKeepTabs.Properties)).BeginInit();
            ((ISupportInitialize)(rbInsertSpaces.Properties)).BeginInit();
            SuspendLayout();
            // 
            // layoutPanel
            // 
            layoutPanel.ColumnCount = 2;
            layoutPanel.ColumnStyles.Add(new ColumnStyle());
            layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layoutPanel.Controls.Add(lbIndenting, 0, 0);
            layoutPanel.Controls.Add(rbNoneIndent, 0, 1);
            layoutPanel.Controls.Add(rbBlockIndent, 0, 2);
            layoutPanel.Controls.Add(rbSmartIndent, 0, 3);
            layoutPanel.Controls.Add(lbTabs, 0, 4);
            layoutPanel.Controls.Add(lbTabSize, 0, 5);
            layoutPanel.Controls.Add(edTabSize, 1, 5);
            layoutPanel.Controls.Add(lbIndentSize, 0, 6);
            layoutPanel.Controls.Add(edIndentSize, 1, 6);
            layoutPanel.Controls.Add(rbKeepTabs, 0, 7);
            layoutPanel.Controls.Add(rbInsertSpaces, 0, 8);
            layoutPanel.Dock = DockStyle.Fill;
            layoutPanel.Location = new Point(0, 0);
            layoutPanel.Margin = new Padding(0);
            layoutPanel.Name = "layoutPanel";
            layoutPanel.RowCount = 9;
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.Size = new Size(408, 292);
            layoutPanel.TabIndex = 4;
            // 
            // lbIndenting
            // 
            lbIndenting.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lbIndenting.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lbIndenting.Appearance.Options.UseFont = true;
            lbIndenting.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            layoutPanel.SetColumnSpan(lbIndenting, 2);
            lbIndenting.LineLocation = LineLocation.Bottom;
            lbIndenting.LineVisible = true;
            lbIndenting.Location = new Point(0, 0);
            lbIndenting.Margin = new Padding(0, 0, 0, 8);
            lbIndenting.Name = "lbIndenting";
            lbIndenting.Size = new Size(408, 13);
            lbIndenting.TabIndex = 0;
            lbIndenting.Text = "Indenting";
            // 
            // rbNoneIndent
            // 
            rbNoneIndent.Location = new Point(8, 21);
            rbNoneIndent.Margin = new Padding(8, 0, 0, 8);
            rbNoneIndent.Name = "rbNoneIndent";
            rbNoneIndent.Properties.AutoWidth = true;
            rbNoneIndent.Properties.Caption = "&None";
            rbNoneIndent.Properties.CheckStyle = CheckStyles.Standard;
            rbNoneIndent.Properties.RadioGroupIndex = 0;
            rbNoneIndent.Size = new Size(47, 19);
            rbNoneIndent.TabIndex = 1;
            rbNoneIndent.TabStop = false;
            // 
            // rbBlockIndent
            // 
            rbBlockIndent.EditValue = true;
            rbBlockIndent.Location = new Point(8, 48);
            rbBlockIndent.Margin = new Padding(8, 0, 0, 8);
            rbBlockIndent.Name = "rbBlockIndent";
            rbBlockIndent.Properties.AutoWidth = true;
            rbBlockIndent.Properties.Caption = "&Block";
            rbBlockIndent.Properties.CheckStyle = CheckStyles.Standard;
            rbBlockIndent.Properties.RadioGroupIndex = 0;
            rbBlockIndent.Size = new Size(46, 19);
            rbBlockIndent.TabIndex = 2;
            // 
            // rbSmartIndent
            // 
            rbSmartIndent.Location = new Point(8, 75);
            rbSmartIndent.Margin = new Padding(8, 0, 0, 0);
            rbSmartIndent.Name = "rbSmartIndent";
            rbSmartIndent.Properties.AutoWidth = true;
            rbSmartIndent.Properties.Caption = "&Smart";
            rbSmartIndent.Properties.CheckStyle = CheckStyles.Standard;
            rbSmartIndent.Properties.RadioGroupIndex = 0;
            rbSmartIndent.Size = new Size(50, 19);
            rbSmartIndent.TabIndex = 3;
            rbSmartIndent.TabStop = false;
            // 
            // lbTabs
            // 
            lbTabs.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lbTabs.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            lbTabs.Appearance.Options.UseFont = true;
            lbTabs.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            layoutPanel.SetColumnSpan(lbTabs, 2);
            lbTabs.LineLocation = LineLocation.Bottom;
            lbTabs.LineVisible = true;
            lbTabs.Location = new Point(0, 110);
            lbTabs.Margin = new Padding(0, 16, 0, 8);
            lbTabs.Name = "lbTabs";
            lbTabs.Size = new Size(408, 13);
            lbTabs.TabIndex = 4;
            lbTabs.Text = "Tabs";
            // 
            // lbTabSize
            // 
            lbTabSize.Anchor = AnchorStyles.Left;
            lbTabSize.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lbTabSize.Location = new Point(8, 134);
            lbTabSize.Margin = new Padding(8, 0, 0, 8);
            lbTabSize.Name = "lbTabSize";
            lbTabSize.Size = new Size(43, 13);
            lbTabSize.TabIndex = 4;
            lbTabSize.Text = "&Tab size:";
            // 
            // edTabSize
            // 
            edTabSize.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            edTabSize.Location = new Point(99, 131);
            edTabSize.Margin = new Padding(4, 0, 0, 8);
            edTabSize.Name = "edTabSize";
            edTabSize.Properties.IsFloatValue = false;
            edTabSize.Properties.Mask.EditMask = "#0;";
            edTabSize.Properties.Mask.ShowPlaceHolders = false;
            edTabSize.Properties.MaxValue = new decimal(new int[] { 60, 0, 0, 0 });
            edTabSize.Size = new Size(40, 20);
            edTabSize.TabIndex = 5;
            // 
            // lbIndentSize
            // 
            lbIndentSize.Anchor = AnchorStyles.Left;
            lbIndentSize.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lbIndentSize.Location = new Point(8, 162);
            lbIndentSize.Margin = new Padding(8, 0, 0, 8);
            lbIndentSize.Name = "lbIndentSize";
            lbIndentSize.Size = new Size(57, 13);
            lbIndentSize.TabIndex = 6;
            lbIndentSize.Text = "Indent si&ze:";
            // 
            // edIndentSize
            // 
            edIndentSize.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            edIndentSize.Location = new Point(99, 159);
            edIndentSize.Margin = new Padding(4, 0, 0, 8);
            edIndentSize.Name = "edIndentSize";
            edIndentSize.Properties.IsFloatValue = false;
            edIndentSize.Properties.Mask.EditMask = "#0;";
            edIndentSize.Properties.Mask.ShowPlaceHolders = false;
            edIndentSize.Properties.MaxValue = new decimal(new int[] { 60, 0, 0, 0 });
            edIndentSize.Size = new Size(40, 20);
            edIndentSize.TabIndex = 7;
            // 
            // rbKeepTabs
            // 
            rbKeepTabs.Location = new Point(8, 187);
            rbKeepTabs.Margin = new Padding(8, 0, 0, 8);
            rbKeepTabs.Name = "rbKeepTabs";
            rbKeepTabs.Properties.AutoWidth = true;
            rbKeepTabs.Properties.Caption = "&Keep tabs";
            rbKeepTabs.Properties.CheckStyle = CheckStyles.Standard;
            rbKeepTabs.Properties.RadioGroupIndex = 1;
            rbKeepTabs.Size = new Size(70, 19);
            rbKeepTabs.TabIndex = 8;
            rbKeepTabs.TabStop = false;
            // 
            // rbInsertSpaces
            // 
            rbInsertSpaces.Location = new Point(8, 214);
            rbInsertSpaces.Margin = new Padding(8, 0, 0, 0);
            rbInsertSpaces.Name = "rbInsertSpaces";
            rbInsertSpaces.Properties.AutoWidth = true;
            rbInsertSpaces.Properties.Caption = "&Insert spaces";
            rbInsertSpaces.Properties.CheckStyle = CheckStyles.Standard;
            rbInsertSpaces.Properties.RadioGroupIndex = 1;
            rbInsertSpaces.Size = new Size(87, 19);
            rbInsertSpaces.TabIndex = 9;
            rbInsertSpaces.TabStop = false;
            // 
            // TextEditorTabsOptions
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(layoutPanel);
            Name = "TextEditorTabsOptions";
            layoutPanel.ResumeLayout(false);
            layoutPanel.PerformLayout();
            ((ISupportInitialize)(rbNoneIndent.Properties)).EndInit();
            ((ISupportInitialize)(rbBlockIndent.Properties)).EndInit();
            ((ISupportInitialize)(rbSmartIndent.Properties)).EndInit();
            ((ISupportInitialize)(edTabSize.Properties)).EndInit();
            ((ISupportInitialize)(edIndentSize.Properties)).EndInit();
            ((ISupportInitialize)(rbKeepTabs.Properties)).EndInit();
            ((ISupportInitialize)(rbInsertSpaces.Properties)).EndInit();
            ResumeLayout(false);

        }

        /// <summary>
        /// Replaces the fixed English texts set in InitializeComponent with resource strings. The
        /// constructor calls it right after InitializeComponent.
        /// </summary>
        private void LocalizeComponent()
        {
            lbIndenting.Text = TextEditorRes.TextEditorTabsOptions_lbIndenting_Text;
            lbTabs.Text = TextEditorRes.TextEditorTabsOptions_lbTabs_Text;
            lbTabSize.Text = TextEditorRes.TextEditorTabsOptions_lbTabSize_Text;
            lbIndentSize.Text = TextEditorRes.TextEditorTabsOptions_lbIndentSize_Text;
            rbBlockIndent.Properties.Caption = TextEditorRes.TextEditorTabsOptions_rbBlockIndent_Properties_Caption;
            rbNoneIndent.Properties.Caption = TextEditorRes.TextEditorTabsOptions_rbNoneIndent_Properties_Caption;
            rbSmartIndent.Properties.Caption = TextEditorRes.TextEditorTabsOptions_rbSmartIndent_Properties_Caption;
            rbKeepTabs.Properties.Caption = TextEditorRes.TextEditorTabsOptions_rbKeepTabs_Properties_Caption;
            rbInsertSpaces.Properties.Caption = TextEditorRes.TextEditorTabsOptions_rbInsertSpaces_Properties_Caption;
        }
    }
}
