/*
 * Options page that lets the user choose which file types are restored with open documents and how
 * often restore information is saved, in minutes. LoadToControls fills the checklist from the
 * document service's supported extensions, then UpdateFromGroup checks the items that match the
 * stored pipe-separated extension list and sets the spinner. ApplyChanges reverses this: it joins
 * the checked items' extensions into the same format, derives RestoreOpenDocuments from whether
 * any were chosen, and writes all three values in one edit of the RestoreDocuments group. The
 * interval controls are enabled only while a file type is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.IdeServices;

namespace Devart.Shell
{
	[OptionPage(Id = "EnvRestoreDocument",
		Name = "OptionsForm_RestoreDocuments",
		Resource = typeof(ShellSR),
		Category = "Documents",
		Feature = "RestoreDocuments",
		Order = 30)]
	[DocumentsOptionPageCategory]
	[EnvironmentOptionPageCategory]
	internal class RestoreDocumentsOptionsPage : BaseOptionsControl
	{
		/// <summary>
		/// InitComponent must run first, because InitResources assigns text to the labels it
		/// creates.
		/// </summary>
		public RestoreDocumentsOptionsPage()
		{
			InitComponent();
			InitResources();
		}


		public override bool CanResetPageDefaults => true;

		public override string OptionGroupId => "RestoreDocuments";

		/// <summary>
		/// RestoreOpenDocuments is not listed, because ApplyChanges derives it from the checked
		/// types.
		/// </summary>
		public override IEnumerable<string> PageOptions => new[]
		{
			"RestorableFileTypes",
			"AutoSaveInterval"
		};

		public override string HelpKeyword => CommonHelpKeywords.OptionsEnvironmentRestore;


		public override void LoadToControls()
		{
			// The checklist must be filled before UpdateFromGroup runs, since checking only works
			// on items already in the list.
			RestoreDocuments();

			this.UpdateFromGroup(ServiceManager.Options.GetOptionGroup(this.OptionGroupId));

			base.LoadToControls();
		}

		public override void ApplyChanges()
		{
			// All SetValue calls below go into a single group edit, and the finally block closes
			// that edit even if reading a control throws.
			IOptionGroup options = ServiceManager.Options.StartEditGroup(this.OptionGroupId);
			try
			{
				var value = new System.Text.StringBuilder();

				// Each item's Value holds semicolon-separated patterns, and the leading '*' and
				// '.' characters are trimmed from each one, so an item holding "*.sql;*.pkb" adds
				// "sql|pkb|".
				foreach (CheckedListBoxItem item in lbxExstencions.Items)
				{
					if (item.CheckState == System.Windows.Forms.CheckState.Checked)
					{
						foreach (var extencion in ((string)item.Value).Split(';'))
							value.Append(extencion.TrimStart(new[] { '*', '.' })).Append('|');
					}
				}
				// Drops the trailing separator, turning "sql|pkb|" into "sql|pkb"; an empty
				// builder is left as it is and gives an empty string.
				if (value.Length > 0)
					value.Remove(value.Length - 1, 1);

				// Restoring is switched on only when at least one file type is selected.
				options.SetValue("RestoreOpenDocuments", value.Length > 0);
				options.SetValue("RestorableFileTypes", value.ToString());
				// The spinner holds a decimal, which Convert.ToInt32 rounds to an integer;
				// InitComponent limits it to 1 through 60.
				options.SetValue("AutoSaveInterval", Convert.ToInt32(edAutosaveInterval.Value));
			}
			finally
			{
				ServiceManager.Options.FinishEditGroup(this.OptionGroupId, true);
				base.ApplyChanges();
			}

		}

		public override void UpdateFromGroup(IOptionGroup optionGroup)
		{
			// Everything is unchecked first, so types missing from the stored list end up cleared.
			lbxExstencions.UnCheckAll();

			// A stored value such as "sql|txt" is split, and each part becomes a pattern such as
			// "*.sql"; empty parts are skipped, including the single part an empty string
			// produces.
			var values = optionGroup.GetValue<string>("RestorableFileTypes").Split('|');
			foreach (var extencion in values)
			{
				if (string.IsNullOrEmpty(extencion)) continue;
				CheckExtensions("*." + extencion);
			}
			edAutosaveInterval.Value = optionGroup.GetValue<int>("AutoSaveInterval");
			// Calling the handler directly refreshes the enabled state of the interval controls
			// after the checks made in code; it reads only CheckedItemsCount, so these arguments
			// have no effect.
			OnListBoxExstencionsItemCheck(this.lbxExstencions, new ItemCheckEventArgs(0, System.Windows.Forms.CheckState.Checked));

			base.UpdateFromGroup(optionGroup);
		}


		/// <summary>
		/// Checks the first still-unchecked item whose patterns contain the given one exactly.
		/// Matching is case-sensitive, and a pattern that no item holds is ignored.
		/// </summary>
		void CheckExtensions(string extension)
		{
			for (int i = 0; i < lbxExstencions.Items.Count; i++)
			{
				var item = lbxExstencions.Items[i];
				// Checked items are skipped, so if the same pattern appears twice in the stored
				// list, the second occurrence checks the next item that contains it.
				if (item.CheckState == System.Windows.Forms.CheckState.Checked)
					continue;
				var extensions = item.Value.ToString().Split(';');
				if (extensions?.Contains(extension) != true)
					continue;

				lbxExstencions.SetItemChecked(i, true);
				return;
			}
		}

		/// <summary>
		/// Adds one item per supported extension entry: the first tuple element becomes the item
		/// value, later split as a semicolon-separated pattern list, and the second becomes the
		/// text shown.
		/// </summary>
		void RestoreDocuments()
		{
			var documentService = (DocumentService)ServiceManager.GetService<IDocumentService>();

			// Redrawing is deferred until all items are added, and the finally block unfreezes the
			// list even if enumeration fails.
			lbxExstencions.BeginUpdate();
			try
			{
				foreach (var item in documentService.GetSupportedExtensions())
					lbxExstencions.Items.Add(new CheckedListBoxItem(item.Item1, item.Item2, System.Windows.Forms.CheckState.Unchecked));
			}
			finally
			{
				lbxExstencions.EndUpdate();
			}
		}

		/// <summary>
		/// The spinner and its two labels are enabled only while at least one item is checked,
		/// since the save interval matters only when some file types are restored.
		/// </summary>
		void OnListBoxExstencionsItemCheck(object sender, ItemCheckEventArgs e)
		{
			edAutosaveInterval.Enabled = lbMin.Enabled = lbAutosaveInterval.Enabled = lbxExstencions.CheckedItemsCount > 0;
		}

		/// <summary>
		/// Releases the designer container when managed resources are disposed, then lets the base
		/// control dispose its children.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Resources

		private void InitComponent()
		{
			this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.lbRestoreSettings = new DevExpress.XtraEditors.LabelControl();
			this.lbRestorableDocuments = new DevExpress.XtraEditors.LabelControl();
			this.lbAutosaveInterval = new DevExpress.XtraEditors.LabelControl();
			this.edAutosaveInterval = new DevExpress.XtraEditors.SpinEdit();
			this.lbMin = new DevExpress.XtraEditors.LabelControl();
			this.lbxExstencions = new DevExpress.XtraEditors.CheckedListBoxControl();
			// Layout is suspended and the editors are held in initialization while their
			// properties are set; all of this resumes at the end of the method.
			this.layoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edAutosaveInterval)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edAutosaveInterval.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lbxExstencions)).BeginInit();
			this.SuspendLayout();
			// 
			// layoutPanel
			// 
			this.layoutPanel.ColumnCount = 5;
			// Four auto-sized columns are followed by a percent column that takes the remaining
			// width, which keeps the spinner row packed to the left.
			this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			// Placement is (column, row): row 0 holds the General header, row 1 the interval
			// label, spinner and unit label, row 2 the file types header, and row 3 the checklist.
			this.layoutPanel.Controls.Add(this.lbRestoreSettings, 0, 0);
			this.layoutPanel.Controls.Add(this.lbRestorableDocuments, 0, 2);
			this.layoutPanel.Controls.Add(this.lbAutosaveInterval, 0, 1);
			this.layoutPanel.Controls.Add(this.edAutosaveInterval, 1, 1);
			this.layoutPanel.Controls.Add(this.lbMin, 2, 1);
			this.layoutPanel.Controls.Add(this.lbxExstencions, 0, 3);
			this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutPanel.Location = new System.Drawing.Point(0, 0);
			this.layoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.layoutPanel.Name = "layoutPanel";
			this.layoutPanel.RowCount = 4;
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.layoutPanel.Size = new System.Drawing.Size(615, 340);
			this.layoutPanel.TabIndex = 0;
			// 
			// lbRestoreSettings
			// 
			this.lbRestoreSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lbRestoreSettings.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbRestoreSettings.Appearance.Options.UseFont = true;
			this.lbRestoreSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			// The section headers span all five columns and draw a separator line.
			this.layoutPanel.SetColumnSpan(this.lbRestoreSettings, 5);
			this.lbRestoreSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
			this.lbRestoreSettings.LineVisible = true;
			this.lbRestoreSettings.Location = new System.Drawing.Point(0, 0);
			this.lbRestoreSettings.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.lbRestoreSettings.Name = "lbRestoreSettings";
			this.lbRestoreSettings.Size = new System.Drawing.Size(615, 13);
			this.lbRestoreSettings.TabIndex = 0;
			this.lbRestoreSettings.Text = "General";
			// 
			// lbRestorableDocuments
			// 
			this.lbRestorableDocuments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lbRestorableDocuments.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbRestorableDocuments.Appearance.Options.UseFont = true;
			this.lbRestorableDocuments.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.layoutPanel.SetColumnSpan(this.lbRestorableDocuments, 5);
			this.lbRestorableDocuments.LineVisible = true;
			this.lbRestorableDocuments.Location = new System.Drawing.Point(0, 57);
			this.lbRestorableDocuments.Margin = new System.Windows.Forms.Padding(0, 16, 0, 8);
			this.lbRestorableDocuments.Name = "lbRestorableDocuments";
			this.lbRestorableDocuments.Size = new System.Drawing.Size(615, 13);
			this.lbRestorableDocuments.TabIndex = 4;
			this.lbRestorableDocuments.Text = "Restorable File Types";
			// 
			// lbAutosaveInterval
			// 
			this.lbAutosaveInterval.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lbAutosaveInterval.Location = new System.Drawing.Point(8, 24);
			this.lbAutosaveInterval.Margin = new System.Windows.Forms.Padding(8, 0, 4, 0);
			this.lbAutosaveInterval.Name = "lbAutosaveInterval";
			this.lbAutosaveInterval.Size = new System.Drawing.Size(150, 13);
			this.lbAutosaveInterval.TabIndex = 1;
			this.lbAutosaveInterval.Text = "&Save restore information every";
			// 
			// edAutosaveInterval
			// 
			this.edAutosaveInterval.EditValue = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.edAutosaveInterval.Location = new System.Drawing.Point(162, 21);
			this.edAutosaveInterval.Margin = new System.Windows.Forms.Padding(0);
			this.edAutosaveInterval.Name = "edAutosaveInterval";
			this.edAutosaveInterval.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			// The numeric mask has no fractional part, so only whole minutes can be typed.
			this.edAutosaveInterval.Properties.Mask.EditMask = "#0;";
			this.edAutosaveInterval.Properties.Mask.ShowPlaceHolders = false;
			// The spinner starts at 1 and is limited to 1 through 60. The decimal(int[]) form
			// lists the low, middle and high bits and then the flags, so {60,0,0,0} is just 60.
			this.edAutosaveInterval.Properties.MaxValue = new decimal(new int[] {
			60,
			0,
			0,
			0});
			this.edAutosaveInterval.Properties.MinValue = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.edAutosaveInterval.Properties.ValidateOnEnterKey = true;
			this.edAutosaveInterval.Size = new System.Drawing.Size(40, 20);
			this.edAutosaveInterval.TabIndex = 2;
			// 
			// lbMin
			// 
			this.lbMin.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lbMin.Location = new System.Drawing.Point(206, 24);
			this.lbMin.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.lbMin.Name = "lbMin";
			this.lbMin.Size = new System.Drawing.Size(16, 13);
			this.lbMin.TabIndex = 3;
			this.lbMin.Text = "min";
			// 
			// lbxExstencions
			// 
			this.lbxExstencions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lbxExstencions.CheckOnClick = true;
			this.layoutPanel.SetColumnSpan(this.lbxExstencions, 5);
			this.lbxExstencions.Cursor = System.Windows.Forms.Cursors.Default;
			this.lbxExstencions.HorizontalScrollbar = true;
			this.lbxExstencions.Location = new System.Drawing.Point(8, 78);
			this.lbxExstencions.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.lbxExstencions.Name = "lbxExstencions";
			this.lbxExstencions.Size = new System.Drawing.Size(607, 262);
			this.lbxExstencions.TabIndex = 7;
			// This handler keeps the enabled state of the interval controls in step with the
			// user's checks.
			this.lbxExstencions.ItemCheck += OnListBoxExstencionsItemCheck;
			// 
			// RestoreDocumentsOptionsPage
			// 
			this.Controls.Add(this.layoutPanel);
			this.Name = "RestoreDocumentsOptionsPage";
			this.Size = new System.Drawing.Size(615, 340);
			this.layoutPanel.ResumeLayout(false);
			this.layoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.edAutosaveInterval.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edAutosaveInterval)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lbxExstencions)).EndInit();
			this.ResumeLayout(false);
		}

		void InitResources()
		{
			// Localized texts replace the design-time strings set in InitComponent.
			this.lbRestoreSettings.Text = ShellRes.RestoreDocumentsOptionsPage_lbRestoreSettings_Text;
			this.lbAutosaveInterval.Text = ShellRes.RestoreDocumentsOptionsPage_lbAutosaveInterval_Text;
			this.lbMin.Text = ShellRes.RestoreDocumentsOptionsPage_lbMin_Text;
			this.lbRestorableDocuments.Text = ShellRes.RestoreDocumentsOptionsPage_lbRestorableDocuments_Text;
		}
		#endregion

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TableLayoutPanel layoutPanel;
		private LabelControl lbRestoreSettings;
		private LabelControl lbRestorableDocuments;
		private LabelControl lbAutosaveInterval;
		private SpinEdit edAutosaveInterval;
		private LabelControl lbMin;
		/// <summary>
		/// Each item's value is a semicolon-separated pattern string read by ApplyChanges and
		/// CheckExtensions.
		/// </summary>
		private CheckedListBoxControl lbxExstencions;
	}
}
