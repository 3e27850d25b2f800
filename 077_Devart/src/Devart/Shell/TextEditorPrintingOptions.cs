/*
 * Options page with three check boxes for the header, line-number and white-space print settings
 * of the "Text" option group. LoadToControls opens an edit session on the group and fills the
 * boxes from it. ApplyChanges writes the boxes back and closes the session with the changes kept,
 * while DiscardChanges closes it without keeping them. CustomEditorPrintDocument reads the same
 * three keys when it prepares a printout, so a key renamed here must be renamed there too.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Options;

namespace Devart.Shell
{
    [TextEditorOptionPageCategory]
    [OptionPageAttribute(Id = "TextPrinting", Order = 50, Name = "OptionsForm_Printing", Category = "TextEditor", Resource = typeof(TextEditorSR))]
    internal class TextEditorPrintingOptions : BaseOptionsControl
    {
        private DevExpress.XtraEditors.CheckEdit chkPrintHeader;
        private DevExpress.XtraEditors.CheckEdit chkPrintLineNumbers;
        private DevExpress.XtraEditors.CheckEdit chkPrintWhitespace;
        private System.Windows.Forms.TableLayoutPanel layoutPanel;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set by LoadToControls and used by ApplyChanges, so a load must come before an apply.
        /// </summary>
        private IOptionGroup optionGroup;

        public TextEditorPrintingOptions()
        {
            InitializeComponent();
            InitializeResources();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region IOptionsControl Members
        public override string HelpKeyword
        {
            get { return CommonHelpKeywords.OptionsTextEditorPrinting; }
        }

        public override void LoadToControls()
        {
            optionGroup = ServiceManager.Options.StartEditGroup("Text");

            // Each value is unboxed to bool, so a null or non-bool stored value throws here.
            chkPrintHeader.Checked = (bool)optionGroup.GetValue("PrintTextHeader");
            chkPrintLineNumbers.Checked = (bool)optionGroup.GetValue("PrintLinenumbers");
            chkPrintWhitespace.Checked = (bool)optionGroup.GetValue("PrintWhitespace");
        }

        public override void ApplyChanges()
        {
            optionGroup.SetValue("PrintTextHeader", chkPrintHeader.Checked);
            optionGroup.SetValue("PrintWhitespace", chkPrintWhitespace.Checked);
            optionGroup.SetValue("PrintLinenumbers", chkPrintLineNumbers.Checked);
            // Passing true keeps the values just set; DiscardChanges passes false to drop them.
            ServiceManager.Options.FinishEditGroup("Text", true);
        }

        public override void DiscardChanges()
        {
            base.DiscardChanges();
            ServiceManager.Options.FinishEditGroup("Text", false);
        }
        #endregion

        private void InitializeComponent()
        {
            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chkPrintHeader = new DevExpress.XtraEditors.CheckEdit();
            this.chkPrintLineNumbers = new DevExpress.XtraEditors.CheckEdit();
            this.chkPrintWhitespace = new DevExpress.XtraEditors.CheckEdit();
            this.layoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintHeader.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintLineNumbers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintLineNumbers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintWhitespace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPrintWhitespace.Properties)).BeginInit();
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
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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
        /// Replaces the captions set in InitializeComponent with resource strings, so it must run
        /// after the boxes exist.
        /// </summary>
        private void InitializeResources()
        {
            this.chkPrintHeader.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorPrintingOptions_chkPrintHeader_Properties_Caption;
            this.chkPrintLineNumbers.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorPrintingOptions_chkPrintLineNumbers_Properties_Caption;
            this.chkPrintWhitespace.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorPrintingOptions_chkPrintWhitespace_Properties_Caption;
        }
    }
}
