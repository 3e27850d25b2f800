/*
 * An options page that edits one option group, chosen by the id passed to the constructor.
 * LoadToControls opens an edit session on that group through ServiceManager.Options and copies its
 * values into the check boxes and radio buttons. ApplyChanges writes the controls back and closes
 * the session with true; DiscardChanges closes it with false. The group field is set only in
 * LoadToControls, so PageOptions and ApplyChanges need it to have run first. Virtual members let
 * subclasses change the captions of the qualification, quoting and default-schema controls.
 */
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia
{
	public class ZalbeLiaAdvancedOptionPage : BaseOptionsControl
	{
		private IContainer components;
		private LabelControl lbSettings;
		private CheckEdit rbQuoteAllways;
		private CheckEdit rbQuoteIfConcursWithSystem;
		private LabelControl lbQuoteIdenitifers;
		private LineControl lcQuoteIdenitifersPan;
		private LineControl lbSettingsPan;
		private TableLayoutPanel tlpContent;
		private TableLayoutPanel panel1;
		private CheckEdit chkQualifyColumnNameWithAlias;
		private CheckEdit chkQualifyColumnName;
		private CheckEdit rbWithTable;
		private CheckEdit rbWithSchema;
		private CheckEdit rbWithDatabase;
		private CheckEdit chkInclussDefaultSchema;
		private CheckEdit chkReverseOrderInJoinCondition;
		private CheckEdit chkInsertingParentheses;
		private LabelControl lbWithTableExample;
		private LabelControl lbWithSchemaExample;
		private LabelControl lbWithDatabaseExample;
		private CheckEdit rbQuoteIfRequired;
		/// <summary>
		/// Key passed to StartEditGroup and FinishEditGroup, and returned by OptionGroupId.
		/// </summary>
		protected string groupId;
		/// <summary>
		/// The group returned by StartEditGroup; CopyFrom reads from it and CopyTo writes into it
		/// during the open session.
		/// </summary>
		private ZalbeLiaOptionGroup group;
		/// <summary>
		/// Built on first read of PageOptions and kept from then on.
		/// </summary>
		private IEnumerable<string> pageOptions;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				global::System.ComponentModel.IContainer container = this.components;
				if (container != null)
				{
					container.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lbSettings = new global::DevExpress.XtraEditors.LabelControl();
			this.lbSettingsPan = new global::Devart.Shell.Controls.LineControl();
			this.tlpContent = new global::System.Windows.Forms.TableLayoutPanel();
			this.panel1 = new global::System.Windows.Forms.TableLayoutPanel();
			this.rbQuoteAllways = new global::DevExpress.XtraEditors.CheckEdit();
			this.rbQuoteIfConcursWithSystem = new global::DevExpress.XtraEditors.CheckEdit();
			this.rbQuoteIfRequired = new global::DevExpress.XtraEditors.CheckEdit();
			this.chkQualifyColumnName = new global::DevExpress.XtraEditors.CheckEdit();
			this.chkQualifyColumnNameWithAlias = new global::DevExpress.XtraEditors.CheckEdit();
			this.rbWithDatabase = new global::DevExpress.XtraEditors.CheckEdit();
			this.rbWithSchema = new global::DevExpress.XtraEditors.CheckEdit();
			this.rbWithTable = new global::DevExpress.XtraEditors.CheckEdit();
			this.chkInclussDefaultSchema = new global::DevExpress.XtraEditors.CheckEdit();
			this.chkInsertingParentheses = new global::DevExpress.XtraEditors.CheckEdit();
			this.chkReverseOrderInJoinCondition = new global::DevExpress.XtraEditors.CheckEdit();
			this.lbWithTableExample = new global::DevExpress.XtraEditors.LabelControl();
			this.lbWithSchemaExample = new global::DevExpress.XtraEditors.LabelControl();
			this.lbWithDatabaseExample = new global::DevExpress.XtraEditors.LabelControl();
			this.lbQuoteIdenitifers = new global::DevExpress.XtraEditors.LabelControl();
			this.lcQuoteIdenitifersPan = new global::Devart.Shell.Controls.LineControl();
			this.tlpContent.SuspendLayout();
			base.SuspendLayout();
			this.lbSettings.AutoSizeMode = global::DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbSettings.Location = new global::System.Drawing.Point(8, 0);
			this.lbSettings.Margin = new global::System.Windows.Forms.Padding(0);
			this.lbSettings.Name = "lbSettings";
			this.lbSettings.Size = new global::System.Drawing.Size(45, 13);
			this.lbSettings.TabIndex = 0;
			this.lbSettings.Text = "Settings";
			this.lbSettingsPan.Location = new global::System.Drawing.Point(52, 6);
			this.lbSettingsPan.Name = "lbSettingsPan";
			this.lbSettingsPan.Size = new global::System.Drawing.Size(419, 2);
			this.lbSettingsPan.TabIndex = 1;
			this.tlpContent.ColumnCount = 4;
			this.tlpContent.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 12f));
			this.tlpContent.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.AutoSize));
			this.tlpContent.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 15f));
			this.tlpContent.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.AutoSize));
			this.tlpContent.Controls.Add(this.chkQualifyColumnNameWithAlias, 0, 0);
			this.tlpContent.Controls.Add(this.chkQualifyColumnName, 0, 1);
			this.tlpContent.Controls.Add(this.rbWithTable, 1, 2);
			this.tlpContent.Controls.Add(this.lbWithTableExample, 3, 2);
			this.tlpContent.Controls.Add(this.rbWithSchema, 1, 3);
			this.tlpContent.Controls.Add(this.lbWithSchemaExample, 3, 3);
			this.tlpContent.Controls.Add(this.rbWithDatabase, 1, 4);
			this.tlpContent.Controls.Add(this.lbWithDatabaseExample, 3, 4);
			this.tlpContent.Controls.Add(this.chkInclussDefaultSchema, 0, 5);
			this.tlpContent.Controls.Add(this.chkReverseOrderInJoinCondition, 0, 6);
			this.tlpContent.Controls.Add(this.chkInsertingParentheses, 0, 7);
			this.tlpContent.Location = new global::System.Drawing.Point(16, 16);
			this.tlpContent.Name = "tlpContent";
			this.tlpContent.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
			this.tlpContent.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
			this.tlpContent.Size = new global::System.Drawing.Size(420, 185);
			this.tlpContent.TabIndex = 2;
			this.panel1.Anchor = (global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
			this.panel1.Controls.Add(this.rbQuoteAllways);
			this.panel1.Controls.Add(this.rbQuoteIfConcursWithSystem);
			this.panel1.Controls.Add(this.rbQuoteIfRequired);
			this.panel1.TabIndex = 13;
			this.panel1.Location = new global::System.Drawing.Point(16, 230);
			this.lbQuoteIdenitifers.Name = "lbQuoteIdenitifers";
		    this.lbQuoteIdenitifers.Location = new global::System.Drawing.Point(8, 214);
		    this.lbQuoteIdenitifers.Size = new System.Drawing.Size(120, 13);
			this.lbQuoteIdenitifers.AutoSizeMode = global::DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbQuoteIdenitifers.Margin = new global::System.Windows.Forms.Padding(4, 6, 0, 4);
			this.lcQuoteIdenitifersPan.Name = "lcQuoteIdenitifersPan";
			this.lcQuoteIdenitifersPan.Location = new global::System.Drawing.Point(50, 220);
			this.lcQuoteIdenitifersPan.Size = new global::System.Drawing.Size(419, 2);
			this.rbQuoteAllways.Properties.CheckStyle = global::DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbQuoteAllways.Properties.RadioGroupIndex = 1;
			this.rbQuoteAllways.Properties.AutoWidth = true;
			this.rbQuoteAllways.Margin = new global::System.Windows.Forms.Padding(0, 3, 0, 3);
			this.rbQuoteAllways.Location = new global::System.Drawing.Point(12, 0);
			this.rbQuoteAllways.Name = "rbQuoteAllways";
			this.rbQuoteIfConcursWithSystem.Properties.CheckStyle = global::DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbQuoteIfConcursWithSystem.Properties.RadioGroupIndex = 1;
			this.rbQuoteIfConcursWithSystem.Properties.AutoWidth = true;
			this.rbQuoteIfConcursWithSystem.Margin = new global::System.Windows.Forms.Padding(0, 3, 0, 3);
			this.rbQuoteIfConcursWithSystem.Location = new global::System.Drawing.Point(12, 0);
			this.rbQuoteIfConcursWithSystem.Name = "rbQuoteIfConcursWithSystem";
			this.rbQuoteIfRequired.Properties.CheckStyle = global::DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbQuoteIfRequired.Properties.RadioGroupIndex = 1;
			this.rbQuoteIfRequired.Margin = new global::System.Windows.Forms.Padding(0, 3, 0, 3);
			this.rbQuoteIfRequired.Properties.AutoWidth = true;
			this.rbQuoteIfRequired.Name = "rbQuoteIfRequired";
			this.rbWithTable.Enabled = false;
			this.rbWithTable.Properties.CheckStyle = global::DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbWithTable.Properties.RadioGroupIndex = 0;
			this.rbWithTable.Location = new global::System.Drawing.Point(12, 26);
			this.rbWithTable.Margin = new global::System.Windows.Forms.Padding(0, 3, 0, 3);
			this.rbWithTable.Name = "rbWithTable";
			this.rbWithTable.TabIndex = 5;
			this.rbWithTable.TabStop = true;
			this.rbWithTable.Properties.AutoWidth = true;
			this.rbWithSchema.Enabled = false;
			this.rbWithSchema.Properties.CheckStyle = global::DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbWithSchema.Properties.RadioGroupIndex = 0;
			this.rbWithSchema.Location = new global::System.Drawing.Point(12, 49);
			this.rbWithSchema.Margin = new global::System.Windows.Forms.Padding(0, 3, 0, 3);
			this.rbWithSchema.Name = "rbWithSchema";
			this.rbWithSchema.TabIndex = 6;
			this.rbWithSchema.TabStop = true;
			this.rbWithSchema.Properties.AutoWidth = true;
			this.rbWithDatabase.Enabled = false;
			this.rbWithDatabase.Properties.CheckStyle = global::DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbWithDatabase.Properties.RadioGroupIndex = 0;
			this.rbWithDatabase.Location = new global::System.Drawing.Point(12, 72);
			this.rbWithDatabase.Margin = new global::System.Windows.Forms.Padding(0, 3, 0, 3);
			this.rbWithDatabase.Name = "rbWithDatabase";
			this.rbWithDatabase.TabIndex = 7;
			this.rbWithDatabase.TabStop = true;
			this.rbWithDatabase.Properties.AutoWidth = true;
			this.tlpContent.SetColumnSpan(this.chkInclussDefaultSchema, 4);
			this.chkInclussDefaultSchema.Location = new global::System.Drawing.Point(0, 95);
			this.chkInclussDefaultSchema.Margin = new global::System.Windows.Forms.Padding(0, 3, 0, 3);
			this.chkInclussDefaultSchema.Name = "chkIncludeDefaultSchema";
			this.chkInclussDefaultSchema.TabIndex = 11;
			this.chkInclussDefaultSchema.Properties.AutoWidth = true;
			this.lbWithTableExample.ForeColor = global::System.Drawing.SystemColors.ControlDark;
			this.lbWithTableExample.AutoSizeMode = global::DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbWithTableExample.Location = new global::System.Drawing.Point(184, 27);
			this.lbWithTableExample.Margin = new global::System.Windows.Forms.Padding(0, 4, 0, 4);
			this.lbWithTableExample.Name = "lbWithTableExample";
			this.lbWithTableExample.Size = new global::System.Drawing.Size(120, 13);
			this.lbWithTableExample.TabIndex = 8;
			this.lbWithSchemaExample.ForeColor = global::System.Drawing.SystemColors.ControlDark;
			this.lbWithSchemaExample.AutoSizeMode = global::DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbWithSchemaExample.Location = new global::System.Drawing.Point(184, 50);
			this.lbWithSchemaExample.Margin = new global::System.Windows.Forms.Padding(0, 4, 0, 4);
			this.lbWithSchemaExample.Name = "lbWithSchemaExample";
			this.lbWithSchemaExample.Size = new global::System.Drawing.Size(116, 13);
			this.lbWithSchemaExample.TabIndex = 9;
			this.lbWithDatabaseExample.ForeColor = global::System.Drawing.SystemColors.ControlDark;
			this.lbWithDatabaseExample.AutoSizeMode = global::DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbWithDatabaseExample.Location = new global::System.Drawing.Point(184, 75);
			this.lbWithDatabaseExample.Margin = new global::System.Windows.Forms.Padding(0, 4, 0, 4);
			this.lbWithDatabaseExample.Name = "lbWithDatabaseExample";
			this.lbWithDatabaseExample.Size = new global::System.Drawing.Size(123, 13);
			this.lbWithDatabaseExample.TabIndex = 10;
			this.tlpContent.SetColumnSpan(this.chkQualifyColumnNameWithAlias, 4);
			this.chkQualifyColumnNameWithAlias.Location = new global::System.Drawing.Point(0, 0);
			this.chkQualifyColumnNameWithAlias.Margin = new global::System.Windows.Forms.Padding(0, 0, 0, 3);
			this.chkQualifyColumnNameWithAlias.Name = "chkQualifyColumnNameWithAlias";
			this.chkQualifyColumnNameWithAlias.Size = new global::System.Drawing.Size(139, 17);
			this.chkQualifyColumnNameWithAlias.TabIndex = 3;
			this.chkQualifyColumnNameWithAlias.Text = "Qualify column name with table &alias";
			this.chkQualifyColumnNameWithAlias.Properties.AutoWidth = true;
			this.tlpContent.SetColumnSpan(this.chkQualifyColumnName, 4);
			this.chkQualifyColumnName.Location = new global::System.Drawing.Point(0, 0);
			this.chkQualifyColumnName.Margin = new global::System.Windows.Forms.Padding(0, 0, 0, 3);
			this.chkQualifyColumnName.Name = "chkQualifyColumnName";
			this.chkQualifyColumnName.Size = new global::System.Drawing.Size(139, 17);
			this.chkQualifyColumnName.TabIndex = 4;
			this.chkQualifyColumnName.Text = "&Qualify column name (no table alias)";
			this.chkQualifyColumnName.CheckedChanged += new global::System.EventHandler(this.OnCheckSelectionCheckedChanged);
			this.chkQualifyColumnName.Properties.AutoWidth = true;
			this.tlpContent.SetColumnSpan(this.chkInsertingParentheses, 4);
			this.chkInsertingParentheses.Location = new global::System.Drawing.Point(0, 0);
			this.chkInsertingParentheses.Margin = new global::System.Windows.Forms.Padding(0, 0, 0, 3);
			this.chkInsertingParentheses.Name = "chkInsertingParentheses";
			this.chkInsertingParentheses.Size = new global::System.Drawing.Size(139, 17);
			this.chkInsertingParentheses.TabIndex = 13;
			this.chkInsertingParentheses.Text = "Add &parentheses when inserting functions";
			this.chkInsertingParentheses.Properties.AutoWidth = true;
			this.tlpContent.SetColumnSpan(this.chkReverseOrderInJoinCondition, 4);
			this.chkReverseOrderInJoinCondition.Location = new global::System.Drawing.Point(0, 0);
			this.chkReverseOrderInJoinCondition.Margin = new global::System.Windows.Forms.Padding(0, 0, 0, 3);
			this.chkReverseOrderInJoinCondition.Name = "chkReverseOrderInJoinCondition";
			this.chkReverseOrderInJoinCondition.Size = new global::System.Drawing.Size(139, 17);
			this.chkReverseOrderInJoinCondition.TabIndex = 12;
			this.chkReverseOrderInJoinCondition.Text = "&Reverse order in 'JOIN' condition";
			this.chkReverseOrderInJoinCondition.Properties.AutoWidth = true;
			base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.tlpContent);
			base.Controls.Add(this.lbSettings);
			base.Controls.Add(this.lbSettingsPan);
			base.Controls.Add(this.lbQuoteIdenitifers);
			base.Controls.Add(this.lcQuoteIdenitifersPan);
			base.Controls.Add(this.panel1);
			base.Size = new global::System.Drawing.Size(366, 266);
			this.tlpContent.ResumeLayout(false);
			this.tlpContent.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Replaces the literal captions from InitializeComponent with resource strings, so it has
		/// to run after it. The radio buttons, the quoting label and the default-schema box get
		/// their captions later, in CopyFrom.
		/// </summary>
		private void SetTextForControls()
		{
			this.lbSettings.Text = ZalbeLiaRes.ZalbeLiaAdvancedOptionPage_lbSettings_Text;
			this.chkQualifyColumnNameWithAlias.Text = ZalbeLiaRes.ZalbeLiaAdvancedOptionPage_chkQualifyColumnNameWithAlias_Text;
			this.chkQualifyColumnName.Text = ZalbeLiaRes.ZalbeLiaAdvancedOptionPage_chkQualifyColumnName_Text;
			this.chkReverseOrderInJoinCondition.Text = ZalbeLiaRes.ZalbeLiaAdvancedOptionPage_chkReverseOrderInJoinCondition_Text;
			this.chkInsertingParentheses.Text = ZalbeLiaRes.ZalbeLiaAdvancedOptionPage_chkInsertingParentheses_Text;
		}

		public ZalbeLiaAdvancedOptionPage(string id)
		{
			this.groupId = id;
			this.InitializeComponent();
			this.SetTextForControls();
		}

		/// <summary>
		/// Lists six fixed option names and adds IncludeDefaultSchema only when the group supports
		/// it, giving seven. It reads this.group, so it needs LoadToControls to have run first.
		/// </summary>
		private IEnumerable<string> GetPageOptions()
		{
			List<string> list = new List<string>();
			list.Add("QualifyColumnNameWithAlias");
			list.Add("QualifyColumnName");
			list.Add("QualificationType");
			list.Add("QuoteIdentifiers");
			list.Add("EnableInsertingParentheses");
			list.Add("ReverseOrderInJoinCondition");
			List<string> list2 = list;
			if (this.group.IsOptionSupported("IncludeDefaultSchema"))
			{
				list2.Add("IncludeDefaultSchema");
			}
			return list2;
		}

		public override bool CanResetPageDefaults
		{
			get
			{
				return true;
			}
		}

		public override string OptionGroupId
		{
			get
			{
				return this.groupId;
			}
		}

		public override IEnumerable<string> PageOptions
		{
			get
			{
				// Later changes in what the group supports are not picked up, because the first
				// list is cached.
				if (this.pageOptions == null)
				{
					this.pageOptions = this.GetPageOptions();
				}
				return this.pageOptions;
			}
		}

		protected virtual string QuoteIdentifiersLabelText
		{
			get
			{
				return ZalbeLiaSR.ZalbeLiaAdvancedPage_QuoteIdentifiers;
			}
		}

		public override string HelpKeyword
		{
			get
			{
				return "sytator.zalbelia.zalbeliaadvancedoptionpage";
			}
		}

		/// <summary>
		/// Refreshes the controls from a caller-supplied group without replacing this.group or
		/// touching the edit session.
		/// </summary>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			base.UpdateFromGroup(group);
			// The cast assumes every group passed here is a ZalbeLiaOptionGroup, and fails with
			// InvalidCastException otherwise.
			ZalbeLiaOptionGroup group2 = (ZalbeLiaOptionGroup)(object)group;
			this.CopyFrom(group2);
		}

		public override void LoadToControls()
		{
			this.group = (ZalbeLiaOptionGroup)(object)ServiceManager.Options.StartEditGroup(this.groupId);
			this.CopyFrom(this.group);
		}

		public override void ApplyChanges()
		{
			// The values must be copied into the group before FinishEditGroup commits it with
			// true.
			this.CopyTo(this.group);
			ServiceManager.Options.FinishEditGroup(this.groupId, true);
		}

		public override void DiscardChanges()
		{
			// Control values are not copied back; the session is closed with false.
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup(this.groupId, false);
		}

		/// <summary>
		/// Here it returns true for every type, so all three qualification rows stay visible. Any
		/// type other than AppendTable or AppendSchema gets the database texts. An override can
		/// return false to hide a row.
		/// </summary>
		protected virtual bool GetQualificationState(QualificationType type, out string text, out string example)
		{
			if (type == QualificationType.AppendTable)
			{
				text = ZalbeLiaSR.ZalbeLiaAdvancedPage_WithTableName;
				example = ZalbeLiaSR.ZalbeLiaAdvancedPage_WithTableExample;
				return true;
			}
			if (type == QualificationType.AppendSchema)
			{
				text = ZalbeLiaSR.ZalbeLiaAdvancedPage_WithSchemaName;
				example = ZalbeLiaSR.ZalbeLiaAdvancedPage_WithSchemaExample;
				return true;
			}
			text = ZalbeLiaSR.ZalbeLiaAdvancedPage_WithDatabaseName;
			example = ZalbeLiaSR.ZalbeLiaAdvancedPage_WithDatabaseExample;
			return true;
		}

		/// <summary>
		/// With this null default, the default-schema box shows a null caption unless a subclass
		/// overrides it.
		/// </summary>
		protected virtual string GetIncludeSchemaText()
		{
			return null;
		}

		private void CopyFrom(ZalbeLiaOptionGroup group)
		{
			ZalbeLiaOptionGroup zalbeLiaOptionGroup = group;
			this.chkQualifyColumnNameWithAlias.Checked = zalbeLiaOptionGroup.QualifyColumnNameWithAlias;
			this.chkQualifyColumnName.Checked = zalbeLiaOptionGroup.QualifyColumnName;
			// The assignment sets Visible and tests it in one step. When the option is
			// unsupported, the box is hidden and its Checked state is left unchanged.
			if ((this.chkInclussDefaultSchema.Visible = zalbeLiaOptionGroup.IsOptionSupported("IncludeDefaultSchema")))
			{
				this.chkInclussDefaultSchema.Text = this.GetIncludeSchemaText();
				this.chkInclussDefaultSchema.Checked = (bool)zalbeLiaOptionGroup.GetValue("IncludeDefaultSchema");
			}
			this.SetQualification(zalbeLiaOptionGroup.QualificationType);
			this.chkReverseOrderInJoinCondition.Checked = zalbeLiaOptionGroup.ReverseOrderInJoinCondition;
			this.chkInsertingParentheses.Checked = zalbeLiaOptionGroup.EnableInsertingParentheses;
			this.SetQuoting(zalbeLiaOptionGroup.QuoteIdentifiers);
		}

		private void SetQualification(QualificationType qualification)
		{
			string text;
			string text2;
			// The returned flag sets the visibility of both the radio button and its example
			// label. Text and Checked are set only for visible rows. For AppendSchema, only
			// rbWithSchema ends up checked; all three share RadioGroupIndex 0.
			if ((this.rbWithTable.Visible = (this.lbWithTableExample.Visible = this.GetQualificationState(QualificationType.AppendTable, out text, out text2))))
			{
				this.rbWithTable.Text = text;
				this.rbWithTable.Checked = (qualification == QualificationType.AppendTable);
				this.lbWithTableExample.Text = text2;
			}
			if ((this.rbWithSchema.Visible = (this.lbWithSchemaExample.Visible = this.GetQualificationState(QualificationType.AppendSchema, out text, out text2))))
			{
				this.rbWithSchema.Text = text;
				this.rbWithSchema.Checked = (qualification == QualificationType.AppendSchema);
				this.lbWithSchemaExample.Text = text2;
			}
			if ((this.rbWithDatabase.Visible = (this.lbWithDatabaseExample.Visible = this.GetQualificationState(QualificationType.AppendDatabase, out text, out text2))))
			{
				this.rbWithDatabase.Text = text;
				this.rbWithDatabase.Checked = (qualification == QualificationType.AppendDatabase);
				this.lbWithDatabaseExample.Text = text2;
			}
		}

		protected virtual string GetQuotesRequiredText()
		{
			return ZalbeLiaSR.ZalbeLiaAdvancedPage_QuoteWhenNeeded;
		}

		/// <summary>
		/// Captions are reset on every call. The switch checks exactly one of the three radio
		/// buttons, which share RadioGroupIndex 1. A value outside the three cases leaves them as
		/// they were.
		/// </summary>
		private void SetQuoting(QuoteCondition quoteIdentifiers)
		{
			this.rbQuoteAllways.Text = ZalbeLiaSR.ZalbeLiaAdvancedPage_QuoteAllways;
			this.rbQuoteIfConcursWithSystem.Text = ZalbeLiaSR.ZalbeLiaAdvancedPage_QuoteWhenIntersectsWithReserved;
			this.rbQuoteIfRequired.Text = this.GetQuotesRequiredText();
			this.lbQuoteIdenitifers.Text = this.QuoteIdentifiersLabelText;
			switch (quoteIdentifiers)
			{
			case QuoteCondition.Allways:
				this.rbQuoteAllways.Checked = true;
				return;
			case QuoteCondition.WhenConcursWithKeyword:
				this.rbQuoteIfConcursWithSystem.Checked = true;
				return;
			case QuoteCondition.WhenRequired:
				this.rbQuoteIfRequired.Checked = true;
				return;
			default:
				return;
			}
		}

		private void CopyTo(ZalbeLiaOptionGroup group)
		{
			ZalbeLiaOptionGroup zalbeLiaOptionGroup = group;
			zalbeLiaOptionGroup.QualifyColumnName = this.chkQualifyColumnName.Checked;
			zalbeLiaOptionGroup.QualifyColumnNameWithAlias = this.chkQualifyColumnNameWithAlias.Checked;
			// AppendTable is the fallback whenever neither the schema nor the database radio
			// button is checked, including when none of the three is.
			QualificationType qualificationType = QualificationType.AppendTable;
			if (this.rbWithSchema.Checked)
			{
				qualificationType = QualificationType.AppendSchema;
			}
			else if (this.rbWithDatabase.Checked)
			{
				qualificationType = QualificationType.AppendDatabase;
			}
			zalbeLiaOptionGroup.QualificationType = qualificationType;
			// WhenRequired is the fallback when neither of the other two quoting radio buttons is
			// checked.
			QuoteCondition quoteIdentifiers = QuoteCondition.WhenRequired;
			if (this.rbQuoteAllways.Checked)
			{
				quoteIdentifiers = QuoteCondition.Allways;
			}
			else if (this.rbQuoteIfConcursWithSystem.Checked)
			{
				quoteIdentifiers = QuoteCondition.WhenConcursWithKeyword;
			}
			zalbeLiaOptionGroup.QuoteIdentifiers = quoteIdentifiers;
			// Mirrors CopyFrom: the value is written only when the group supports the option.
			if (zalbeLiaOptionGroup.IsOptionSupported("IncludeDefaultSchema"))
			{
				zalbeLiaOptionGroup.SetValue("IncludeDefaultSchema", this.chkInclussDefaultSchema.Checked);
			}
			zalbeLiaOptionGroup.ReverseOrderInJoinCondition = this.chkReverseOrderInJoinCondition.Checked;
			zalbeLiaOptionGroup.EnableInsertingParentheses = this.chkInsertingParentheses.Checked;
		}

		/// <summary>
		/// Wired only to chkQualifyColumnName.CheckedChanged. The three qualification radio buttons
		/// start disabled and follow that box's state after each change, including changes made by
		/// CopyFrom.
		/// </summary>
		private void OnCheckSelectionCheckedChanged(object sender, EventArgs e)
		{
			this.rbWithTable.Enabled = (this.rbWithSchema.Enabled = (this.rbWithDatabase.Enabled = this.chkQualifyColumnName.Checked));
		}
	}
}
