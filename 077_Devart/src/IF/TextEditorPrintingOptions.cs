/*
 * Options page with three check boxes for printing text: header, line numbers and whitespace.
 * LoadToControls opens the "Text" option group for editing and fills the boxes. ApplyChanges
 * writes the boxes back and finishes the group with true, while DiscardChanges finishes it with
 * false. The group object is kept between these calls, so LoadToControls has to run before
 * ApplyChanges.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;

namespace IF
{
    [OptionPage(Id = "TextPrinting", Category = "TextEditor", Name = "OptionsForm_Printing", Resource = typeof(TextEditorSR), Order = 50)]
    [TextEditorOptionPageCategory]
    internal class TextEditorPrintingOptions : BaseOptionsControl
    {
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel layoutPanel;
        private CheckEdit chkPrintHeader;
        private CheckEdit chkPrintLineNumbers;
        private CheckEdit chkPrintWhitespace;
        /// <summary>
        /// Assigned in LoadToControls and used by ApplyChanges; null until LoadToControls runs.
        /// </summary>
        private IOptionGroup optionGroup;

        public TextEditorPrintingOptions()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the resource captions replace the designer's
            // literal ones.
            LocalizeStrings();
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
            get { return CommonHelpKeywords.OptionsTextEditorPrinting; }
        }

        public override void LoadToControls()
        {
            optionGroup = ServiceManager.Options.StartEditGroup("Text");

            // Each value is unboxed with (bool), so a stored non-bool value throws
            // InvalidCastException and a null value throws NullReferenceException.
            chkPrintHeader.Checked = (bool)optionGroup.GetValue("PrintTextHeader");
            chkPrintLineNumbers.Checked = (bool)optionGroup.GetValue("PrintLinenumbers");
            chkPrintWhitespace.Checked = (bool)optionGroup.GetValue("PrintWhitespace");
        }

        public override void ApplyChanges()
        {
            optionGroup.SetValue("PrintTextHeader", chkPrintHeader.Checked);
            optionGroup.SetValue("PrintWhitespace", chkPrintWhitespace.Checked);
            optionGroup.SetValue("PrintLinenumbers", chkPrintLineNumbers.Checked);
            // true commits the values set above to the group.
            ServiceManager.Options.FinishEditGroup("Text", true);
        }

        public override void DiscardChanges()
        {
            base.DiscardChanges();
            // false closes the group opened in LoadToControls without keeping the edits.
            ServiceManager.Options.FinishEditGroup("Text", false);
        }

        private void InitializeComponent()
        {
            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chkPrintHeader = new CheckEdit();
            this.chkPrintLineNumbers = new CheckEdit();
            this.chkPrintWhitespace = new CheckEdit();
            this.layoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintHeader.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintLineNumbers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintLineNumbers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintWhitespace.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintWhitespace)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutPanel
            // 
            this.layoutPanel.ColumnCount = 1;
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutPanel.Controls.Add(this.chkPrintHeader, 0, 0);
            this.layoutPanel.Controls.Add(this.chkPrintLineNumbers, 0, 1);
            this.layoutPanel.Controls.Add(this.chkPrintWhitespace, 0, 2);
            this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutPanel.Location = new System.Drawing.Point(0, 0);
            this.layoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.RowCount = 3;
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.layoutPanel.Size = new System.Drawing.Size(408, 304);
            this.layoutPanel.TabIndex = 0;
            // 
            // chkPrintHeader
            // 
            this.chkPrintHeader.Location = new System.Drawing.Point(0, 0);
            this.chkPrintHeader.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.chkPrintHeader.Name = "chkPrintHeader";
            this.chkPrintHeader.Properties.AutoWidth = true;
            this.chkPrintHeader.Properties.Caption = "Print &header";
            this.chkPrintHeader.Size = new System.Drawing.Size(81, 19);
            this.chkPrintHeader.TabIndex = 1;
            // 
            // chkPrintLineNumbers
            // 
            this.chkPrintLineNumbers.Location = new System.Drawing.Point(0, 27);
            this.chkPrintLineNumbers.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.chkPrintLineNumbers.Name = "chkPrintLineNumbers";
            this.chkPrintLineNumbers.Properties.AutoWidth = true;
            this.chkPrintLineNumbers.Properties.Caption = "Print &line numbers";
            this.chkPrintLineNumbers.Size = new System.Drawing.Size(107, 19);
            this.chkPrintLineNumbers.TabIndex = 2;
            // 
            // chkPrintWhitespace
            // 
            this.chkPrintWhitespace.Location = new System.Drawing.Point(0, 54);
            this.chkPrintWhitespace.Margin = new System.Windows.Forms.Padding(0);
            this.chkPrintWhitespace.Name = "chkPrintWhitespace";
            this.chkPrintWhitespace.Properties.AutoWidth = true;
            this.chkPrintWhitespace.Properties.Caption = "Print &white space";
            this.chkPrintWhitespace.Size = new System.Drawing.Size(104, 19);
            this.chkPrintWhitespace.TabIndex = 3;
            // 
            // TextEditorPrintingOptions
            // 
            this.Controls.Add(this.layoutPanel);
            this.Name = "TextEditorPrintingOptions";
            this.Size = new System.Drawing.Size(408, 304);
            this.layoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintHeader.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintLineNumbers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintLineNumbers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintWhitespace.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintWhitespace)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the three captions with strings from the TextEditorRes resources.
        /// </summary>
        private void LocalizeStrings()
        {
            this.chkPrintHeader.Properties.Caption = TextEditorRes.TextEditorPrintingOptions_chkPrintHeader_Properties_Caption;
            this.chkPrintLineNumbers.Properties.Caption = TextEditorRes.TextEditorPrintingOptions_chkPrintLineNumbers_Properties_Caption;
            this.chkPrintWhitespace.Properties.Caption = TextEditorRes.TextEditorPrintingOptions_chkPrintWhitespace_Properties_Caption;
        }
    }
}
