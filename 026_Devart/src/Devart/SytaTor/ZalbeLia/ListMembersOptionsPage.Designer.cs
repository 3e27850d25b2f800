namespace Devart.SytaTor.ZalbeLia
{
    partial class ListMembersOptionsPage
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
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ohGeneralSettings = new DevExpress.XtraEditors.LabelControl();
            this.cbSortByRelevance = new DevExpress.XtraEditors.CheckEdit();
            this.cbAllowCircular = new DevExpress.XtraEditors.CheckEdit();
            this.ohFilteringSettings = new DevExpress.XtraEditors.LabelControl();
            this.cbMatch = new DevExpress.XtraEditors.CheckEdit();
            this.cbCamelCase = new DevExpress.XtraEditors.CheckEdit();
            this.ohCommitSettings = new DevExpress.XtraEditors.LabelControl();
            this.cbUseTab = new DevExpress.XtraEditors.CheckEdit();
            this.cbUseWhitespace = new DevExpress.XtraEditors.CheckEdit();
            this.cbEnableAutoCommit = new DevExpress.XtraEditors.CheckEdit();
            this.tbSuggestionTriggerCharacters = new DevExpress.XtraEditors.TextEdit();
            this.cbBreakOnCommit = new DevExpress.XtraEditors.CheckEdit();
            this.cbAutoSelectItems = new DevExpress.XtraEditors.CheckEdit();
            this.cbImmidiateCommitSnippet = new DevExpress.XtraEditors.CheckEdit();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbSortByRelevance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAllowCircular.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMatch.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCamelCase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUseTab.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUseWhitespace.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableAutoCommit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbSuggestionTriggerCharacters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBreakOnCommit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAutoSelectItems.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbImmidiateCommitSnippet.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.ohGeneralSettings, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.cbSortByRelevance, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.cbAllowCircular, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.ohFilteringSettings, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.cbMatch, 0, 4);
            this.tableLayoutPanel.Controls.Add(this.cbCamelCase, 0, 5);
            this.tableLayoutPanel.Controls.Add(this.ohCommitSettings, 0, 6);
            this.tableLayoutPanel.Controls.Add(this.cbUseTab, 0, 7);
            this.tableLayoutPanel.Controls.Add(this.cbUseWhitespace, 0, 8);
            this.tableLayoutPanel.Controls.Add(this.cbEnableAutoCommit, 0, 9);
            this.tableLayoutPanel.Controls.Add(this.tbSuggestionTriggerCharacters, 0, 10);
            this.tableLayoutPanel.Controls.Add(this.cbBreakOnCommit, 0, 11);
            this.tableLayoutPanel.Controls.Add(this.cbAutoSelectItems, 0, 12);
            this.tableLayoutPanel.Controls.Add(this.cbImmidiateCommitSnippet, 0, 13);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(4, 0, 0, 8);
            this.tableLayoutPanel.RowCount = 13;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // ohGeneralSettings
            // 
            this.ohGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ohGeneralSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.ohGeneralSettings.LineVisible = true;
            this.ohGeneralSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            this.ohGeneralSettings.Margin = new System.Windows.Forms.Padding(2, 0, 0, 4);
            this.ohGeneralSettings.Name = "ohGeneralSettings";
            this.ohGeneralSettings.TabIndex = 1;
            this.ohGeneralSettings.Text = "Settings";
            // 
            // cbSortByRelevance
            // 
            this.cbSortByRelevance.Margin = new System.Windows.Forms.Padding(8, 2, 0, 8);
            this.cbSortByRelevance.Name = "cbSortByRelevance";
            this.cbSortByRelevance.Properties.AutoWidth = true;
            this.cbSortByRelevance.Properties.Caption = "&Sort keywords by relevance";
            this.cbSortByRelevance.TabIndex = 2;
            // 
            // cbAllowCircular
            // 
            this.cbAllowCircular.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbAllowCircular.Name = "cbAllowCircular";
            this.cbAllowCircular.Properties.AutoWidth = true;
            this.cbAllowCircular.Properties.Caption = "C&yclic movement through the suggestion list";
            this.cbAllowCircular.TabIndex = 3;
            // 
            // ohFilteringSettings
            // 
            this.ohFilteringSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ohFilteringSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.ohFilteringSettings.LineVisible = true;
            this.ohFilteringSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            this.ohFilteringSettings.Margin = new System.Windows.Forms.Padding(2, 4, 0, 8);
            this.ohFilteringSettings.Name = "ohFilteringSettings";
            this.ohFilteringSettings.TabIndex = 4;
            this.ohFilteringSettings.Text = "Filtering Rule";
            // 
            // cbMatch
            // 
            this.cbMatch.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbMatch.Name = "cbMatch";
            this.cbMatch.Properties.AutoWidth = true;
            this.cbMatch.Properties.Caption = "By &Matching";
            this.cbMatch.TabIndex = 5;
            // 
            // cbCamelCase
            // 
            this.cbCamelCase.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbCamelCase.Name = "cbCamelCase";
            this.cbCamelCase.Properties.AutoWidth = true;
            this.cbCamelCase.Properties.Caption = "&Camel Case";
            this.cbCamelCase.TabIndex = 6;
            // 
            // ohCommitSettings
            // 
            this.ohCommitSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ohCommitSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.ohCommitSettings.LineVisible = true;
            this.ohCommitSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            this.ohCommitSettings.Margin = new System.Windows.Forms.Padding(2, 4, 0, 8);
            this.ohCommitSettings.Name = "ohCommitSettings";
            this.ohCommitSettings.TabIndex = 7;
            this.ohCommitSettings.Text = "Commit selection in completion list by typing";
            // 
            // cbUseTab
            // 
            this.cbUseTab.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbUseTab.Name = "cbUseTab";
            this.cbUseTab.Properties.AutoWidth = true;
            this.cbUseTab.Properties.Caption = "&Tab";
            this.cbUseTab.TabIndex = 8;
            // 
            // cbUseWhitespace
            // 
            this.cbUseWhitespace.Name = "cbUseWhitespace";
            this.cbUseWhitespace.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbUseWhitespace.Properties.AutoWidth = true;
            this.cbUseWhitespace.Properties.Caption = "&Whitespace";
            this.cbUseWhitespace.TabIndex = 9;
            // 
            // cbEnableAutoCommit
            // 
            this.cbEnableAutoCommit.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbEnableAutoCommit.Name = "cbEnableAutoCommit";
            this.cbEnableAutoCommit.Properties.AutoWidth = true;
            this.cbEnableAutoCommit.Properties.Caption = "&Following characters:";
            this.cbEnableAutoCommit.TabIndex = 10;
            this.cbEnableAutoCommit.CheckedChanged += new System.EventHandler(this.cbEnableAutoCommit_CheckedChanged);
            // 
            // tbSuggestionTriggerCharacters
            // 
            this.tbSuggestionTriggerCharacters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSuggestionTriggerCharacters.Margin = new System.Windows.Forms.Padding(24, 0, 0, 8);
            this.tbSuggestionTriggerCharacters.Name = "tbSuggestionTriggerCharacters";
            this.tbSuggestionTriggerCharacters.TabIndex = 11;
            // 
            // cbBreakOnCommit
            // 
            this.cbBreakOnCommit.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbBreakOnCommit.Name = "cbBreakOnCommit";
            this.cbBreakOnCommit.Properties.AutoWidth = true;
            this.cbBreakOnCommit.Properties.Caption = "&Add new line on enter at end of fully typed word";
            this.cbBreakOnCommit.TabIndex = 12;
            // 
            // cbAutoSelectItems
            // 
            this.cbAutoSelectItems.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbAutoSelectItems.Name = "cbAutoSelectItems";
            this.cbAutoSelectItems.Properties.AutoWidth = true;
            this.cbAutoSelectItems.Properties.Caption = "Select items in the list even if a &user input is expected";
            this.cbAutoSelectItems.TabIndex = 13;
            // 
            // cbImmidiateCommitSnippet
            // 
            this.cbImmidiateCommitSnippet.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.cbImmidiateCommitSnippet.Name = "cbImmidiateCommitSnippet";
            this.cbImmidiateCommitSnippet.Properties.AutoWidth = true;
            this.cbImmidiateCommitSnippet.Properties.Caption = "Commit snippets immediately";
            this.cbImmidiateCommitSnippet.TabIndex = 13;
            // 
            // ListMembersOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "ListMembersOptionsPage";
            this.Size = new System.Drawing.Size(416, 306);
            ((System.ComponentModel.ISupportInitialize)(this.cbSortByRelevance.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAllowCircular.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMatch.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCamelCase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBreakOnCommit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUseTab.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUseWhitespace.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableAutoCommit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbImmidiateCommitSnippet.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAutoSelectItems.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbSuggestionTriggerCharacters.Properties)).EndInit();
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl ohGeneralSettings;
        private DevExpress.XtraEditors.CheckEdit cbSortByRelevance;
        private DevExpress.XtraEditors.CheckEdit cbAllowCircular;
        private DevExpress.XtraEditors.LabelControl ohFilteringSettings;
        private DevExpress.XtraEditors.CheckEdit cbMatch;
        private DevExpress.XtraEditors.CheckEdit cbCamelCase;
        private DevExpress.XtraEditors.LabelControl ohCommitSettings;
        private DevExpress.XtraEditors.CheckEdit cbUseTab;
        private DevExpress.XtraEditors.CheckEdit cbUseWhitespace;
        private DevExpress.XtraEditors.CheckEdit cbEnableAutoCommit;
        private DevExpress.XtraEditors.TextEdit tbSuggestionTriggerCharacters;
        private DevExpress.XtraEditors.CheckEdit cbBreakOnCommit;
        private DevExpress.XtraEditors.CheckEdit cbAutoSelectItems;
        private DevExpress.XtraEditors.CheckEdit cbImmidiateCommitSnippet;
    }
}
