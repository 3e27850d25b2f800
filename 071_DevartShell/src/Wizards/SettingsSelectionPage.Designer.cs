using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.Shell.Wizard;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

namespace Devart.Shell.Wizards
{
	partial class SettingsSelectionPage
	{
		#region Auto-generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraTreeList.TreeList tcSettings;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn;
		private DevExpress.XtraEditors.LabelControl lbDescription;
		private DevExpress.XtraEditors.SimpleButton btnBrowse;
		private DevExpress.XtraEditors.LabelControl lbSettingsDescription;
		private DevExpress.XtraEditors.LabelControl lbHelpSelect;
		private System.Windows.Forms.TableLayoutPanel tlpLayout;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			treeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			tcSettings = new DevExpress.XtraTreeList.TreeList();
			lbHelpSelect = new DevExpress.XtraEditors.LabelControl();
			lbDescription = new DevExpress.XtraEditors.LabelControl();
			btnBrowse = new DevExpress.XtraEditors.SimpleButton();
			lbSettingsDescription = new DevExpress.XtraEditors.LabelControl();
			tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(tcSettings)).BeginInit();
			tlpLayout.SuspendLayout();
			SuspendLayout();
			// 
			// treeListColumn
			// 
			treeListColumn.FieldName = "treeListColumn";
			treeListColumn.MinWidth = 32;
			treeListColumn.Name = "treeListColumn";
			treeListColumn.Visible = true;
			treeListColumn.VisibleIndex = 0;
			// 
			// tcSettings
			// 
			tcSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tcSettings.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { treeListColumn });
			tcSettings.Location = new System.Drawing.Point(0, 0);
			tcSettings.Margin = new Padding(0, 0, 8, 0);
			tcSettings.Name = "tcSettings";
			tcSettings.OptionsBehavior.Editable = false;
			tcSettings.OptionsSelection.EnableAppearanceFocusedCell = false;
			tcSettings.OptionsView.ShowCheckBoxes = true;
			tcSettings.OptionsView.ShowColumns = false;
			tcSettings.OptionsView.ShowFocusedFrame = false;
			tcSettings.OptionsView.ShowHorzLines = false;
			tcSettings.OptionsView.ShowIndicator = false;
			tcSettings.OptionsView.ShowVertLines = false;
			tlpLayout.SetRowSpan(tcSettings, 2);
			tcSettings.Size = new System.Drawing.Size(318, 261);
			tcSettings.TabIndex = 0;
			tcSettings.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tcSettings_AfterSelect);
			tcSettings.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.tcSettings_AfterCheck);
			// 
			// lbHelpSelect
			// 
			lbHelpSelect.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			lbHelpSelect.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			lbHelpSelect.Location = new System.Drawing.Point(100, 94);
			lbHelpSelect.Name = "lbHelpSelect";
			lbHelpSelect.Size = new System.Drawing.Size(216, 13);
			lbHelpSelect.TabIndex = 6;
			lbHelpSelect.Text = "Click 'Browse...' button to select settings file.";
			lbHelpSelect.Visible = false;
			// 
			// lbDescription
			// 
			lbDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lbDescription.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			lbDescription.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			lbDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			lbDescription.Location = new System.Drawing.Point(326, 0);
			lbDescription.Margin = new Padding(0, 0, 0, 4);
			lbDescription.Name = "lbDescription";
			lbDescription.Size = new System.Drawing.Size(57, 13);
			lbDescription.TabIndex = 3;
			lbDescription.Text = "Description:";
			// 
			// btnBrowse
			// 
			btnBrowse.Location = new System.Drawing.Point(0, 269);
			btnBrowse.Margin = new Padding(0, 8, 0, 0);
			btnBrowse.Name = "btnBrowse";
			btnBrowse.Size = new System.Drawing.Size(75, 23);
			btnBrowse.TabIndex = 4;
			btnBrowse.Text = "B&rowse ...";
			btnBrowse.Visible = false;
			btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// lbSettingsDescription
			// 
			lbSettingsDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lbSettingsDescription.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			lbSettingsDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			lbSettingsDescription.Location = new System.Drawing.Point(326, 17);
			lbSettingsDescription.Margin = new Padding(0);
			lbSettingsDescription.Name = "lbSettingsDescription";
			lbSettingsDescription.Size = new System.Drawing.Size(161, 0);
			lbSettingsDescription.TabIndex = 5;
			lbSettingsDescription.UseMnemonic = false;
			// 
			// tlpLayout
			// 
			tlpLayout.ColumnCount = 2;
			tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 67.11409F));
			tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 32.88591F));
			tlpLayout.Controls.Add(lbDescription, 1, 0);
			tlpLayout.Controls.Add(tcSettings, 0, 0);
			tlpLayout.Controls.Add(btnBrowse, 0, 2);
			tlpLayout.Controls.Add(lbSettingsDescription, 1, 1);
			tlpLayout.Dock = DockStyle.Fill;
			tlpLayout.Location = new System.Drawing.Point(32, 32);
			tlpLayout.Margin = new Padding(0);
			tlpLayout.Name = "tlpLayout";
			tlpLayout.RowCount = 3;
			tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpLayout.Size = new System.Drawing.Size(487, 292);
			tlpLayout.TabIndex = 6;
			// 
			// SettingsSelectionPage
			// 
			Controls.Add(tlpLayout);
			Location = new System.Drawing.Point(0, 0);
			Name = "SettingsSelectionPage";
			Padding = new System.Windows.Forms.Padding(32);
			Size = new System.Drawing.Size(551, 356);
			((System.ComponentModel.ISupportInitialize)(tcSettings)).EndInit();
			tlpLayout.ResumeLayout(false);
			tlpLayout.PerformLayout();
			ResumeLayout(false);
		}
		#endregion

		private void InitializeStrings()
		{
			lbDescription.Text = ShellRes.SettingsSelectionPage_lbDescription_Text;
			btnBrowse.Text = ShellRes.SettingsSelectionPage_btnBrowse_Text;
			lbHelpSelect.Text = ShellRes.SettingsSelectionPage_lbHelpSelect_Text;
		}
	}
}
