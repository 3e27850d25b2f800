/*
 * Modal dialog for editing the DbObjectNodesFilter held in a FilterViewModel.
 * ShowDialog(FilterViewModel) copies the model's criteria into a BindingList bound to the grid, so
 * edits touch only the copies. It then configures the column editors and shows the form. On OK, a
 * new filter is built from the rows that have a pattern and is handed to the view model, which
 * decides whether anything changed. A shared flag keeps the All and Any check boxes mutually
 * exclusive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Devart.SytaTor.Utils;
using Devart.Shell.Controls;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor
{
	public class FilterSettings : SizeableDialog
	{
		private CheckEdit checkEditAll;
		private SimpleButton simpleButtonCancel;
		private SimpleButton simpleButtonClear;
		private IContainer components = null;
		private LabelControl labelServer;
		private LabelControl labelDatabase;
		private LineControl simpleLine;
		private LabelControl labelServerName;
		private LabelControl labelDatabaseName;
		private SimpleButton simpleButtonOk;
		private GridControl gridControlCriterias;
		private GridView gridViewCriterias;
		private CheckEdit checkEditAny;
        private LabelControl labelCriterias;
		/// <summary>
		/// Set by ShowDialog(FilterViewModel); the OK handler writes the new filter into it.
		/// </summary>
		private FilterViewModel _viewModel;
		/// <summary>
		/// True while one check box handler is setting the other box, so that the second
		/// CheckedChanged returns at once instead of bouncing back.
		/// </summary>
		private bool _ignoreEvents;

		/// <summary>
		/// Handlers are attached after InitializeComponent because the controls only exist from
		/// then on. AssignResources must also follow it, or the designer texts would win.
		/// </summary>
		public FilterSettings()
		{
			InitializeComponent();
			AssignResources();
			HelpKeyword = DbHelpKeywords.FilterSettingsDialogBox;
			simpleButtonOk.Click += simpleButtonOk_Click;
			simpleButtonClear.Click += simpleButtonClear_Click;
			gridViewCriterias.KeyDown +=gridView_KeyDown;
			checkEditAll.CheckedChanged += checkEditAll_CheckedChanged;
			checkEditAny.CheckedChanged += checkEditAny_CheckedChanged;
		}

		#region Private methods
        public DialogResult ShowDialog(FilterViewModel model)
		{
			Guard.ArgumentNotNull(model, "model");
            labelServerName.Text = model.ServerName;
            labelDatabaseName.Text = model.DatabaseName;
			_viewModel = model;
			BindingList<DbObjectFilterCriteria> criterias;
			// With no existing filter the dialog starts in All mode with one Name-Contains row
			// whose pattern is still null.
			if (model.Filter == null)
			{
				checkEditAll.Checked = true;
				criterias = new BindingList<DbObjectFilterCriteria>
				{
					new DbObjectFilterCriteria { Property = DbObjectProperties.Name, Operator = StringOperators.Contains }
				};
			}
			else
			{
				switch (model.Filter.MatchType)
				{
					case MatchTypes.All:
						checkEditAll.Checked = true;
						break;
					case MatchTypes.Any:
						checkEditAny.Checked = true;
						break;
					default:
						throw new InvalidOperationException("Unknown the type of satisfy.");
				}
				criterias = new BindingList<DbObjectFilterCriteria>();
				List<DbObjectFilterCriteria> criteriaList = model.Filter.Criterias;
				for (int i = 0; i < criteriaList.Count; ++i)
				{
					DbObjectFilterCriteria criteria = criteriaList[i];
					// Each criterion is cloned, so grid edits do not alter the model's current
					// filter before OK, and the view model can compare the old filter with the new
					// one.
					criterias.Add(new DbObjectFilterCriteria { Property = criteria.Property, Operator = criteria.Operator, Pattern = criteria.Pattern });
				}
			}
			// The data source is bound before the columns are looked up by the bound type's
			// property names "Property", "Operator" and "Pattern".
			gridControlCriterias.DataSource = criterias;
			GridColumn colProperty = gridViewCriterias.Columns["Property"];
			colProperty.VisibleIndex = 0;
			colProperty.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
			colProperty.Caption = CommonServicesSR.Property;
			RepositoryItemImageComboBox riMathTypeCombobox = new RepositoryItemImageComboBox();
			// DisableTextEditor restricts the cell to the listed items; each item pairs a display
			// text with the enum value stored in the criterion.
			riMathTypeCombobox.TextEditStyle = TextEditStyles.DisableTextEditor;
			riMathTypeCombobox.Items.Add(new ImageComboBoxItem(CommonServicesSR.PropertyName, DbObjectProperties.Name));
			riMathTypeCombobox.Items.Add(new ImageComboBoxItem(CommonServicesSR.PropertySchemaName, DbObjectProperties.SchemaName));
			riMathTypeCombobox.Items.Add(new ImageComboBoxItem(CommonServicesSR.PropertyOwner, DbObjectProperties.Owner));
			colProperty.ColumnEdit = riMathTypeCombobox;
			GridColumn colOperator = gridViewCriterias.Columns["Operator"];
			colOperator.VisibleIndex = 1;
			colOperator.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
			colOperator.Caption = CommonServicesSR.Operator;
			RepositoryItemImageComboBox riOperatorCombobox = new RepositoryItemImageComboBox();
			riOperatorCombobox.TextEditStyle = TextEditStyles.DisableTextEditor;
			riOperatorCombobox.Items.Add(new ImageComboBoxItem(CommonServicesSR.OperatorEquals, StringOperators.Equals));
			riOperatorCombobox.Items.Add(new ImageComboBoxItem(CommonServicesSR.OperatorNotEquals, StringOperators.NotEquals));
			riOperatorCombobox.Items.Add(new ImageComboBoxItem(CommonServicesSR.OperatorContains, StringOperators.Contains));
            riOperatorCombobox.Items.Add(new ImageComboBoxItem(CommonServicesSR.OperatorStartsWith, StringOperators.StartsWith));
            riOperatorCombobox.Items.Add(new ImageComboBoxItem(CommonServicesSR.OperatorEndsWith, StringOperators.EndsWith));
			colOperator.ColumnEdit = riOperatorCombobox;
			GridColumn colPattern = gridViewCriterias.Columns["Pattern"];
			colPattern.VisibleIndex = 2;
			colPattern.Caption = CommonServicesSR.Pattern;
            // Focuses the Pattern cell of the first row, so typing starts there.
            gridViewCriterias.FocusedRowHandle = 0;
            gridViewCriterias.FocusedColumn = colPattern;
			return ShowDialog();
		}

		/// <summary>
		/// Empties the bound list; pressing OK afterwards stores a filter with no criteria.
		/// </summary>
		private void simpleButtonClear_Click(object sender, EventArgs e)
		{
			((BindingList<DbObjectFilterCriteria>)gridControlCriterias.DataSource).Clear();
		}

		/// <summary>
		/// Runs when OK is clicked, before the form closes through the button's DialogResult. Rows
		/// whose pattern is still null are dropped because MatchesObject throws on a null pattern;
		/// an empty-string pattern is kept.
		/// </summary>
		private void simpleButtonOk_Click(object sender, EventArgs e)
		{
			DbObjectNodesFilter filter = new DbObjectNodesFilter();
			filter.MatchType = checkEditAll.Checked ? MatchTypes.All : MatchTypes.Any;
			BindingList<DbObjectFilterCriteria> filterCriterias = (BindingList<DbObjectFilterCriteria>)gridControlCriterias.DataSource;
			for (int i = 0; i < filterCriterias.Count; ++i)
			{
				DbObjectFilterCriteria criteria = filterCriterias[i];
				if (criteria.Pattern != null) 
					filter.Criterias.Add(criteria);
			}
			// The view model compares this filter with its current one and sets HasChanges
			// accordingly.
			_viewModel.Filter = filter;
		}

		/// <summary>
		/// Checking one box unchecks the other and unchecking one checks the other, so exactly one
		/// stays checked once ShowDialog has set the first.
		/// </summary>
		private void checkEditAny_CheckedChanged(object sender, EventArgs e)
		{
			if (_ignoreEvents)
				return;
			_ignoreEvents = true;
			checkEditAll.Checked = !checkEditAny.Checked;
			_ignoreEvents = false;
		}

		private void checkEditAll_CheckedChanged(object sender, EventArgs e)
		{
			if (_ignoreEvents)
				return;
			_ignoreEvents = true;
			checkEditAny.Checked = !checkEditAll.Checked;
			_ignoreEvents = false;
		}
        
        /// <summary>
        /// The Delete key removes the focused criterion row.
        /// </summary>
        private void gridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                gridViewCriterias.DeleteRow(gridViewCriterias.FocusedRowHandle);
            }
        }

		#endregion
		#region Windows Form Designer generated code
        
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The grid adds rows through a new-item row at the bottom, and sorting,
		/// grouping and filtering are off, so the grid order is the list order that filter equality
		/// compares. The captions set here are replaced by AssignResources.
		/// </summary>
		private void InitializeComponent()
		{
            this.gridControlCriterias = new DevExpress.XtraGrid.GridControl();
            this.gridViewCriterias = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
            this.checkEditAll = new DevExpress.XtraEditors.CheckEdit();
            this.checkEditAny = new DevExpress.XtraEditors.CheckEdit();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonClear = new DevExpress.XtraEditors.SimpleButton();
            this.labelServer = new DevExpress.XtraEditors.LabelControl();
            this.labelDatabase = new DevExpress.XtraEditors.LabelControl();
            this.labelServerName = new DevExpress.XtraEditors.LabelControl();
            this.labelDatabaseName = new DevExpress.XtraEditors.LabelControl();
            this.labelCriterias = new DevExpress.XtraEditors.LabelControl();
            this.simpleLine = new Devart.Shell.Controls.LineControl();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlCriterias)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCriterias)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAll.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAny.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControlCriterias
            // 
            this.gridControlCriterias.Location = new System.Drawing.Point(8, 79);
            this.gridControlCriterias.MainView = this.gridViewCriterias;
            this.gridControlCriterias.Size = new System.Drawing.Size(608, 215);
            this.gridControlCriterias.TabIndex = 0;
            this.gridControlCriterias.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewCriterias});
            // 
            // gridViewCriterias
            // 
            this.gridViewCriterias.GridControl = this.gridControlCriterias;
            this.gridViewCriterias.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            this.gridViewCriterias.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            this.gridViewCriterias.OptionsBehavior.FocusLeaveOnTab = true;
            this.gridViewCriterias.OptionsNavigation.UseTabKey = false;
            this.gridViewCriterias.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewCriterias.OptionsCustomization.AllowFilter = false;
            this.gridViewCriterias.OptionsCustomization.AllowGroup = false;
            this.gridViewCriterias.OptionsCustomization.AllowSort = false;
            this.gridViewCriterias.OptionsMenu.EnableColumnMenu = false;
            this.gridViewCriterias.OptionsMenu.EnableFooterMenu = false;
            this.gridViewCriterias.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gridViewCriterias.OptionsView.ShowGroupPanel = false;
            // 
            // simpleLine
            // 
            this.simpleLine.Location = new System.Drawing.Point(8, 319);
            this.simpleLine.Size = new System.Drawing.Size(608, 2);
            // 
            // simpleButtonOk
            // 
            this.simpleButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonOk.Location = new System.Drawing.Point(458, 332);
            this.simpleButtonOk.Size = new System.Drawing.Size(75, 23);
            this.simpleButtonOk.TabIndex = 1;
            this.simpleButtonOk.Text = "&OK";
            // 
            // checkEditAll
            // 
            this.checkEditAll.Location = new System.Drawing.Point(254, 300);
            this.checkEditAll.Properties.AutoWidth = true;
            this.checkEditAll.Properties.Caption = "&All";
            this.checkEditAll.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Style3D;
            this.checkEditAll.Size = new System.Drawing.Size(37, 21);
            this.checkEditAll.TabIndex = 4;
            this.checkEditAll.ToolTip = "The filtered object must comply with ALL criteria.";
            // 
            // checkEditAny
            // 
            this.checkEditAny.Location = new System.Drawing.Point(339, 300);
            this.checkEditAny.Properties.AutoWidth = true;
            this.checkEditAny.Properties.Caption = "A&ny";
            this.checkEditAny.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Style3D;
            this.checkEditAny.Size = new System.Drawing.Size(44, 21);
            this.checkEditAny.TabIndex = 5;
            this.checkEditAny.ToolTip = "The filtered object must comply with ANY criteria.";
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Location = new System.Drawing.Point(541, 332);
            this.simpleButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.simpleButtonCancel.TabIndex = 2;
            this.simpleButtonCancel.Text = "&Cancel";
            // 
            // simpleButtonClear
            // 
            this.simpleButtonClear.Location = new System.Drawing.Point(375, 332);
            this.simpleButtonClear.Size = new System.Drawing.Size(75, 23);
            this.simpleButtonClear.TabIndex = 3;
            this.simpleButtonClear.Text = "C&lear";
            // 
            // labelServer
            // 
            this.labelServer.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelServer.Location = new System.Drawing.Point(8, 13);
            this.labelServer.Size = new System.Drawing.Size(43, 16);
            this.labelServer.TabIndex = 9;
            this.labelServer.Text = "Server:";
            // 
            // labelDatabase
            // 
            this.labelDatabase.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelDatabase.Location = new System.Drawing.Point(8, 35);
            this.labelDatabase.Size = new System.Drawing.Size(58, 16);
            this.labelDatabase.TabIndex = 10;
            this.labelDatabase.Text = "Database:";
            // 
            // labelServerName
            // 
            this.labelServerName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelServerName.Location = new System.Drawing.Point(77, 13);
            this.labelServerName.Size = new System.Drawing.Size(0, 16);
            this.labelServerName.TabIndex = 11;
            // 
            // labelDatabaseName
            // 
            this.labelDatabaseName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelDatabaseName.Location = new System.Drawing.Point(77, 36);
            this.labelDatabaseName.Size = new System.Drawing.Size(0, 16);
            this.labelDatabaseName.TabIndex = 12;
            // 
            // labelCriterias
            // 
            this.labelCriterias.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelCriterias.Location = new System.Drawing.Point(8, 57);
            this.labelCriterias.Size = new System.Drawing.Size(58, 16);
            this.labelCriterias.TabIndex = 13;
            this.labelCriterias.Text = "Criteria:";
            // 
            // FilterSettings
            // 
            this.ClientSize = new System.Drawing.Size(624, 365);
            this.Controls.Add(this.labelDatabaseName);
            this.Controls.Add(this.labelServerName);
            this.Controls.Add(this.labelDatabase);
            this.Controls.Add(this.labelServer);
            this.Controls.Add(this.labelCriterias);
            this.Controls.Add(this.simpleButtonClear);
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.simpleButtonOk);
            this.Controls.Add(this.gridControlCriterias);
            this.Controls.Add(this.checkEditAll);
            this.Controls.Add(this.checkEditAny);
            this.Controls.Add(this.simpleLine);
            this.AcceptButton = this.simpleButtonOk;
            this.CancelButton = this.simpleButtonCancel;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.ShowInTaskbar = false;
            this.Text = "Filter Settings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.gridControlCriterias)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCriterias)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAll.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAny.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		/// <summary>
		/// Replaces the designer captions, texts and tooltips with resource strings; it must run
		/// after InitializeComponent.
		/// </summary>
		private void AssignResources()
		{
			this.checkEditAll.Properties.Caption = CommonServicesRes.FilterSettings_checkEditAll_Properties_Caption;
			this.checkEditAny.Properties.Caption = CommonServicesRes.FilterSettings_checkEditAny_Properties_Caption;
			simpleButtonCancel.Text = CommonServicesRes.FilterSettings_simpleButtonCancel_Text;
			simpleButtonClear.Text = CommonServicesRes.FilterSettings_simpleButtonClear_Text;
			labelServer.Text = CommonServicesRes.FilterSettings_labelServer_Text;
			labelDatabase.Text = CommonServicesRes.FilterSettings_labelDatabase_Text;
			Text = CommonServicesRes.FilterSettings_this_Text;
			checkEditAll.ToolTip = CommonServicesRes.FilterSettings_checkEditAll_ToolTip;
			checkEditAny.ToolTip = CommonServicesRes.FilterSettings_checkEditAny_ToolTip;
			simpleButtonOk.Text = CommonServicesRes.FilterSettings_simpleButtonOk_Text;
			this.labelCriterias.Text = CommonServicesRes.FilterSettings_labelCriterias_Text;
		}
		#endregion
	}
}
