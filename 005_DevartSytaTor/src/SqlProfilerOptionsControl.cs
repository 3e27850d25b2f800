/*
 * Options page for the three profiler settings. The constructor only builds the layout.
 * LoadToControls opens the option group for editing and fills the controls. ApplyChanges writes
 * the values back and closes the group with true; DiscardChanges closes it with false.
 * LoadToControls must run before ApplyChanges, because the OptionGroup property is assigned only
 * there.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using Devart.Shell;
using Devart.Shell.UI.Forms.Options;
using Devart.SytaTor.Utils;
using Devart.SytaTor;

namespace Devart.SytaTor
{
	public class SqlProfilerOptionsControl : OptionPage
	{
		/// <summary>
		/// Group id used both to open editing and to finish it.
		/// </summary>
		readonly string _OptionGroupId;
		DSpinEdit _edMaxHistorySize;
		DSpinEdit _edProfilerDelta;
		DCheckEdit _chkPrintSqlQuery;

		IOptionGroup _OptionGroup;

		public SqlProfilerOptionsControl(string optionGroupName)
		{
			_OptionGroupId = optionGroupName;

			// Four rows: three content rows, plus a last row that takes the remaining height.
			DTableLayoutPanel tlpMain = new DTableLayoutPanel() { Name = "tlpMain", RowCount = 4, ColumnCount = 1 };
			tlpMain.SuspendLayout();
			FillProfilerPane(tlpMain);
			tlpMain.ResumeLayout();
			this.Controls.Add(Paddings.Indent(tlpMain, AnchorStyles.Left, 1));
		}

		protected virtual void FillProfilerPane(DTableLayoutPanel tlpMain)
		{
			tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			// With RowCount 4 this loop makes rows 0 to 2 AutoSize, and the following line makes
			// row 3 fill 100 percent.
			for (int i = 0; i < tlpMain.RowCount - 1; i++)
			{
				tlpMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}
			tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

			DTableLayoutPanel tlpHistory = new DTableLayoutPanel() { Name = "tlpHistory", RowCount = 1, ColumnCount = 2 };
			tlpHistory.SuspendLayout();
			tlpHistory.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tlpHistory.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			tlpHistory.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tlpHistory.Controls.Add(new DLabelControl() {Name = "lbMaxHistorySize", Text = QueryProfilerRes.SqlProfilerOptionsControl_lbMaxHistorySize_Text}, 0, 0);
			_edMaxHistorySize = new DSpinEdit
			{
				Name = "edMaxHistorySize",
				Anchor = AnchorStyles.Left,
				PreferredWidth = 75
			};
			// History size only accepts whole numbers from 1 to 100, which includes the default of
			// 10.
			_edMaxHistorySize.Properties.IsFloatValue = false;
			_edMaxHistorySize.Properties.MinValue = 1;
			_edMaxHistorySize.Properties.MaxValue = 100;
			tlpHistory.Controls.Add(Paddings.Stick(_edMaxHistorySize, AnchorStyles.Left), 1, 0);
			tlpHistory.ResumeLayout();
			tlpMain.Controls.Add(tlpHistory, 0, 0);

			DTableLayoutPanel tlpDelta = new DTableLayoutPanel() {Name = "tlpDelta", RowCount = 1, ColumnCount = 3};
			tlpDelta.SuspendLayout();
			tlpDelta.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tlpDelta.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tlpDelta.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			tlpDelta.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tlpDelta.Controls.Add(new DLabelControl(){Name = "lbProfilerDelta", Text = QueryProfilerRes.SqlProfilerOptionsControl_lbProfilerDelta_Text}, 0, 0);
			// The delta accepts 0.000001 and up in steps of 0.000001, and the mask shows six
			// decimals; the default 0.001 lies inside this range. The lbSeconds label next to it
			// gives the unit.
			_edProfilerDelta = new DSpinEdit()
			{
				Name = "edProfilerDelta",
				PreferredWidth = 132,
				Properties =
				{
					Mask =
					{
						EditMask = "#########0.000000",
						UseMaskAsDisplayFormat = true,
					},
					MaxValue = 2147483646.999999M,
					MinValue = 0.000001M,
					ValidateOnEnterKey = true,
					Increment = 0.000001M
				}
			};
			tlpDelta.Controls.Add(Paddings.Stick(_edProfilerDelta, AnchorStyles.Left | AnchorStyles.Right), 1, 0);
			tlpDelta.Controls.Add(new DLabelControl(){Name = "lbSeconds", Text = QueryProfilerRes.SqlProfilerOptionsControl_lbSeconds_Text}, 2, 0);
			tlpDelta.ResumeLayout();
			tlpMain.Controls.Add(tlpDelta, 0, 1);

			_chkPrintSqlQuery = new DCheckEdit { Name = "chkPrintSqlQuery", Text = QueryProfilerRes.SqlProfilerOptionsControl_chkPrintSqlQuery_Properties_Caption };
			tlpMain.Controls.Add(Paddings.Indent(_chkPrintSqlQuery, AnchorStyles.Left, 1), 0, 2);
		}

		public override string HelpKeyword
		{
			get { return DbHelpKeywords.OptionsProfiler; }
		}

		/// <summary>
		/// Assigned only in LoadToControls, where the group is opened for editing.
		/// </summary>
		protected IOptionGroup OptionGroup
		{
			get { return this._OptionGroup; }
			private set { this._OptionGroup = value; }
		}

		public override string OptionGroupId
		{
			get
			{
				return _OptionGroupId;
			}
		}

		public override void LoadToControls()
		{
			OptionGroup = ServiceManager.Options.StartEditGroup(OptionGroupId);
			// The Convert calls accept whatever type was stored; the default int 10 loads as 10,
			// and the default decimal 0.001 loads unchanged.
			_edMaxHistorySize.Value = Convert.ToInt32(OptionGroup.GetValue("MaxProfilerHistorySize"));
			_edProfilerDelta.Value = Convert.ToDecimal(OptionGroup.GetValue("ProfilerDifferenceDelta"));
			_chkPrintSqlQuery.Checked = Convert.ToBoolean(OptionGroup.GetValue("ProfilerPrintSqlQuery"));
		}

		public override void ApplyChanges()
		{
			// The cast drops any fraction, but IsFloatValue is false, so the spin edit already
			// holds a whole number.
			OptionGroup.SetValue("MaxProfilerHistorySize", (int)_edMaxHistorySize.Value);
			OptionGroup.SetValue("ProfilerDifferenceDelta", _edProfilerDelta.Value);
			OptionGroup.SetValue("ProfilerPrintSqlQuery", _chkPrintSqlQuery.Checked);
			// Passing true commits the edited values of the group.
			ServiceManager.Options.FinishEditGroup(OptionGroupId, true);
		}

		public override void DiscardChanges()
		{
			base.DiscardChanges();
			// Passing false drops the edits that were started in LoadToControls.
			ServiceManager.Options.FinishEditGroup(OptionGroupId, false);
		}
	}
}
