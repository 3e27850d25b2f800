using System.Windows.Forms;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.ZalbeLia.Integration
{
    partial class TitleOptionsPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// </summary>
        private void InitializeComponent()
        {
            this.tlpOptions = new System.Windows.Forms.TableLayoutPanel();
            this.lbDocumentTab = new DevExpress.XtraEditors.LabelControl();
            this.cbChangeWindowTitle = new DevExpress.XtraEditors.CheckEdit();
            this.lbMainWindowTemplate = new DevExpress.XtraEditors.LabelControl();
            this.teMainWindowTemplate = new DevExpress.XtraEditors.TextEdit();
            this.btnWindowTitlePattern = new Devart.Shell.Controls.TransparentButton();
            this.cbChangeDocumentTitle = new DevExpress.XtraEditors.CheckEdit();
            this.lbMainWindowTitle = new DevExpress.XtraEditors.LabelControl();
            this.lbDocumentTabTemplate = new DevExpress.XtraEditors.LabelControl();
            this.teDocumentTabTemplate = new DevExpress.XtraEditors.TextEdit();
            this.btnDocumentTitlePattern = new Devart.Shell.Controls.TransparentButton();
            this.chkAutoAdjustTabsWidth = new DevExpress.XtraEditors.CheckEdit();
            this.lbRestrinctionNote = new DevExpress.XtraEditors.LabelControl();
            this.tlpOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbChangeWindowTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbChangeWindowTitle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teMainWindowTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teMainWindowTemplate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbChangeDocumentTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbChangeDocumentTitle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teDocumentTabTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teDocumentTabTemplate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoAdjustTabsWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoAdjustTabsWidth.Properties)).BeginInit();
            this.SuspendLayout();
            //
            // tlpOptions
            //
            this.tlpOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpOptions.ColumnCount = 2;
            this.tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpOptions.Controls.Add(this.lbDocumentTab, 0, 4);
            this.tlpOptions.Controls.Add(this.cbChangeWindowTitle, 0, 1);
            this.tlpOptions.Controls.Add(this.lbMainWindowTemplate, 0, 2);
            this.tlpOptions.Controls.Add(this.teMainWindowTemplate, 0, 3);
            this.tlpOptions.Controls.Add(this.btnWindowTitlePattern, 1, 3);
            this.tlpOptions.Controls.Add(this.cbChangeDocumentTitle, 0, 5);
            this.tlpOptions.Controls.Add(this.lbMainWindowTitle, 0, 0);
            this.tlpOptions.Controls.Add(this.lbDocumentTabTemplate, 0, 6);
            this.tlpOptions.Controls.Add(this.teDocumentTabTemplate, 0, 7);
            this.tlpOptions.Controls.Add(this.btnDocumentTitlePattern, 1, 7);
            this.tlpOptions.Controls.Add(this.lbRestrinctionNote, 0, 9);
            this.tlpOptions.Controls.Add(this.chkAutoAdjustTabsWidth, 0, 8);
            this.tlpOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpOptions.Location = new System.Drawing.Point(0, 0);
            this.tlpOptions.Margin = new System.Windows.Forms.Padding(0);
            this.tlpOptions.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.tlpOptions.Name = "tlpOptions";
            this.tlpOptions.RowCount = 10;
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tlpOptions.Size = new System.Drawing.Size(786, 419);
            this.tlpOptions.TabIndex = 0;
            //
            // lbDocumentTab
            //
            this.lbDocumentTab.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lbDocumentTab.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbDocumentTab.Appearance.Options.UseFont = true;
            this.lbDocumentTab.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.tlpOptions.SetColumnSpan(this.lbDocumentTab, 2);
            this.lbDocumentTab.LineVisible = true;
            this.lbDocumentTab.Location = new System.Drawing.Point(0, 95);
            this.lbDocumentTab.Margin = new System.Windows.Forms.Padding(0, 8, 0, 8);
            this.lbDocumentTab.Name = "lbDocumentTab";
            this.lbDocumentTab.Size = new System.Drawing.Size(786, 13);
            this.lbDocumentTab.TabIndex = 4;
            this.lbDocumentTab.Text = "SSMS SQL Document Tab";
            //
            // cbChangeWindowTitle
            //
            this.tlpOptions.SetColumnSpan(this.cbChangeWindowTitle, 2);
            this.cbChangeWindowTitle.Location = new System.Drawing.Point(8, 21);
            this.cbChangeWindowTitle.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbChangeWindowTitle.Name = "cbChangeWindowTitle";
            this.cbChangeWindowTitle.Properties.AutoWidth = true;
            this.cbChangeWindowTitle.Properties.Caption = "Change default SQL Server Management Studio &title";
            this.cbChangeWindowTitle.Size = new System.Drawing.Size(272, 19);
            this.cbChangeWindowTitle.TabIndex = 1;
            this.cbChangeWindowTitle.CheckedChanged += new System.EventHandler(this.cbChange_CheckedChanged);
            //
            // lbMainWindowTemplate
            //
            this.lbMainWindowTemplate.Location = new System.Drawing.Point(8, 48);
            this.lbMainWindowTemplate.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
            this.lbMainWindowTemplate.Name = "lbMainWindowTemplate";
            this.lbMainWindowTemplate.Size = new System.Drawing.Size(48, 13);
            this.lbMainWindowTemplate.TabIndex = 2;
            this.lbMainWindowTemplate.Text = "Te&mplate:";
            //
            // teMainWindowTemplate
            //
            this.teMainWindowTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.teMainWindowTemplate.Location = new System.Drawing.Point(8, 65);
            this.teMainWindowTemplate.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.teMainWindowTemplate.Name = "teMainWindowTemplate";
            this.teMainWindowTemplate.Size = new System.Drawing.Size(754, 20);
            this.teMainWindowTemplate.TabIndex = 3;
            //
            // btnWindowTitlePattern
            //
            this.btnWindowTitlePattern.AllowFocus = false;
            this.btnWindowTitlePattern.Appearance.Options.UseFont = true;
            this.btnWindowTitlePattern.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.DropDown;
            this.btnWindowTitlePattern.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnWindowTitlePattern.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph;
            this.btnWindowTitlePattern.Location = new System.Drawing.Point(766, 65);
            this.btnWindowTitlePattern.Margin = new System.Windows.Forms.Padding(4, 0, 0, 2);
            this.btnWindowTitlePattern.Name = "btnWindowTitlePattern";
            this.btnWindowTitlePattern.Pushed = false;
            this.btnWindowTitlePattern.Size = new System.Drawing.Size(20, 20);
            this.btnWindowTitlePattern.TabIndex = 14;
            this.btnWindowTitlePattern.TabStop = false;
            this.btnWindowTitlePattern.TextColor = System.Drawing.Color.Empty;
            this.btnWindowTitlePattern.ToolTip = "Expression Builder";
            this.btnWindowTitlePattern.Transparent = false;
            this.btnWindowTitlePattern.Click += new System.EventHandler(this.btnWindowTitlePattern_Click);
            //
            // cbChangeDocumentTitle
            //
            this.cbChangeDocumentTitle.AutoSizeInLayoutControl = true;
            this.tlpOptions.SetColumnSpan(this.cbChangeDocumentTitle, 2);
            this.cbChangeDocumentTitle.Location = new System.Drawing.Point(8, 116);
            this.cbChangeDocumentTitle.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbChangeDocumentTitle.Name = "cbChangeDocumentTitle";
            this.cbChangeDocumentTitle.Properties.AutoWidth = true;
            this.cbChangeDocumentTitle.Properties.Caption = "Change default SQL Server Management Studio SQL &document tab name";
            this.cbChangeDocumentTitle.Size = new System.Drawing.Size(371, 19);
            this.cbChangeDocumentTitle.TabIndex = 5;
            this.cbChangeDocumentTitle.CheckedChanged += new System.EventHandler(this.cbChangeQuery_CheckedChanged);
            //
            // lbMainWindowTitle
            //
            this.lbMainWindowTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lbMainWindowTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbMainWindowTitle.Appearance.Options.UseFont = true;
            this.lbMainWindowTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.tlpOptions.SetColumnSpan(this.lbMainWindowTitle, 2);
            this.lbMainWindowTitle.LineVisible = true;
            this.lbMainWindowTitle.Location = new System.Drawing.Point(0, 0);
            this.lbMainWindowTitle.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.lbMainWindowTitle.Name = "lbMainWindowTitle";
            this.lbMainWindowTitle.Size = new System.Drawing.Size(786, 13);
            this.lbMainWindowTitle.TabIndex = 0;
            this.lbMainWindowTitle.Text = "SSMS Main Window Title";
            //
            // lbDocumentTabTemplate
            //
            this.lbDocumentTabTemplate.Location = new System.Drawing.Point(8, 143);
            this.lbDocumentTabTemplate.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
            this.lbDocumentTabTemplate.Name = "lbDocumentTabTemplate";
            this.lbDocumentTabTemplate.Size = new System.Drawing.Size(48, 13);
            this.lbDocumentTabTemplate.TabIndex = 6;
            this.lbDocumentTabTemplate.Text = "Templ&ate:";
            //
            // teDocumentTabTemplate
            //
            this.teDocumentTabTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.teDocumentTabTemplate.Location = new System.Drawing.Point(8, 160);
            this.teDocumentTabTemplate.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.teDocumentTabTemplate.Name = "teDocumentTabTemplate";
            this.teDocumentTabTemplate.Size = new System.Drawing.Size(754, 20);
            this.teDocumentTabTemplate.TabIndex = 7;
            //
            // btnDocumentTitlePattern
            //
            this.btnDocumentTitlePattern.AllowFocus = false;
            this.btnDocumentTitlePattern.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.DropDown;
            this.btnDocumentTitlePattern.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnDocumentTitlePattern.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph;
            this.btnDocumentTitlePattern.Location = new System.Drawing.Point(766, 160);
            this.btnDocumentTitlePattern.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btnDocumentTitlePattern.Name = "btnDocumentTitlePattern";
            this.btnDocumentTitlePattern.Pushed = false;
            this.btnDocumentTitlePattern.Size = new System.Drawing.Size(20, 20);
            this.btnDocumentTitlePattern.TabIndex = 8;
            this.btnDocumentTitlePattern.TabStop = false;
            this.btnDocumentTitlePattern.TextColor = System.Drawing.Color.Empty;
            this.btnDocumentTitlePattern.ToolTip = "Expression Builder";
            this.btnDocumentTitlePattern.Transparent = false;
            this.btnDocumentTitlePattern.Click += new System.EventHandler(this.btnDocumentTitlePattern_Click);
            //
            // chkAutoAdjustTabsWidth
            //
            this.tlpOptions.SetColumnSpan(this.chkAutoAdjustTabsWidth, 2);
            this.chkAutoAdjustTabsWidth.Dock = System.Windows.Forms.DockStyle.Top;
            this.chkAutoAdjustTabsWidth.Location = new System.Drawing.Point(8, 188);
            this.chkAutoAdjustTabsWidth.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
            this.chkAutoAdjustTabsWidth.Name = "chkAutoAdjustTabsWidth";
            this.chkAutoAdjustTabsWidth.Properties.Caption = "Adjust tab &width by caption";
            this.chkAutoAdjustTabsWidth.Size = new System.Drawing.Size(778, 19);
            this.chkAutoAdjustTabsWidth.TabIndex = 15;
            //
            // lbRestrinctionNote
            //
            this.lbRestrinctionNote.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lbRestrinctionNote.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbRestrinctionNote.Appearance.Options.UseImageAlign = true;
            this.lbRestrinctionNote.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbRestrinctionNote.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.lbRestrinctionNote.Location = new System.Drawing.Point(8, 398);
            this.lbRestrinctionNote.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.lbRestrinctionNote.Name = "lbRestrinctionNote";
            this.lbRestrinctionNote.Size = new System.Drawing.Size(310, 13);
            this.lbRestrinctionNote.TabIndex = 9;
            this.lbRestrinctionNote.Text = "Note: this functionality works on SQL Server Management Studio";
            //
            // TitleOptionsPage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpOptions);
            this.Name = "TitleOptionsPage";
            this.Size = new System.Drawing.Size(786, 419);
            this.tlpOptions.ResumeLayout(false);
            this.tlpOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbChangeWindowTitle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbChangeWindowTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teMainWindowTemplate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teMainWindowTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbChangeDocumentTitle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbChangeDocumentTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teDocumentTabTemplate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teDocumentTabTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoAdjustTabsWidth.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoAdjustTabsWidth)).EndInit();
            this.ResumeLayout(false);
        }

        private void InitializeRegionResources()
        {
            this.btnDocumentTitlePattern.ToolTip = MsZalbeLiaRes.TitleOptionsPage_btnDocumentTitlePattern_ToolTip;
            this.lbDocumentTabTemplate.Text = MsZalbeLiaRes.TitleOptionsPage_lbDocumentTabTemplate_Text;
            this.lbMainWindowTitle.Text = MsZalbeLiaRes.TitleOptionsPage_lbMainWindowTitle_Text;
            this.cbChangeWindowTitle.Properties.Caption = MsZalbeLiaRes.TitleOptionsPage_cbChangeWindowTitle_Properties_Caption;
            this.btnWindowTitlePattern.ToolTip = MsZalbeLiaRes.TitleOptionsPage_btnWindowTitlePattern_ToolTip;
            this.lbDocumentTab.Text = MsZalbeLiaRes.TitleOptionsPage_lbDocumentTab_Text;
            this.lbMainWindowTemplate.Text = MsZalbeLiaRes.TitleOptionsPage_lbMainWindowTemplate_Text;
            this.cbChangeDocumentTitle.Properties.Caption = MsZalbeLiaRes.TitleOptionsPage_cbChangeDocumentTitle_Properties_Caption;
            this.lbRestrinctionNote.Text = MsZalbeLiaRes.TitleOptionsPage_lbRestrinctionNote_Text;
            this.chkAutoAdjustTabsWidth.Properties.Caption = MsZalbeLiaRes.TitleOptionsPage_chkAutoAdjustTabsWidth_Properties_Caption;
        }
        #endregion

        private TableLayoutPanel tlpOptions;
        private DevExpress.XtraEditors.LabelControl lbDocumentTab;
        private DevExpress.XtraEditors.CheckEdit cbChangeWindowTitle;
        private DevExpress.XtraEditors.LabelControl lbMainWindowTemplate;
        private DevExpress.XtraEditors.TextEdit teMainWindowTemplate;
        private DevExpress.XtraEditors.CheckEdit cbChangeDocumentTitle;
        private DevExpress.XtraEditors.LabelControl lbMainWindowTitle;
        private DevExpress.XtraEditors.LabelControl lbDocumentTabTemplate;
        private DevExpress.XtraEditors.TextEdit teDocumentTabTemplate;
        private DevExpress.XtraEditors.LabelControl lbRestrinctionNote;
        private Devart.Shell.Controls.TransparentButton btnWindowTitlePattern;
        private Devart.Shell.Controls.TransparentButton btnDocumentTitlePattern;
        private DevExpress.XtraEditors.CheckEdit chkAutoAdjustTabsWidth;
    }
}
