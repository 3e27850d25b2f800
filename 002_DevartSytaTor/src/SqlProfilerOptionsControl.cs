/*
 * Shows and edits one group of profiler options: the largest history size, the smallest time
 * difference to highlight, whether the SQL query is printed, and whether the information panel is
 * shown. The constructor builds the layout, replaces the designer texts with resource strings, and
 * appends a pane that derived pages may fill. LoadToControls opens an edit session on the option
 * group and copies its four values into the editors. ApplyChanges writes them back and finishes
 * the session with true, while DiscardChanges finishes it with false. LoadToControls must
 * therefore run before ApplyChanges, because only it assigns optionGroup.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
    public class SqlProfilerOptionsControl : BaseOptionsControl
    {
        #region Fields

        /// <summary>
        /// Group id passed to the constructor; OptionGroupId returns it to the options service.
        /// </summary>
        string optionGroupName;
        /// <summary>
        /// Null until LoadToControls assigns the group returned by StartEditGroup; ApplyChanges
        /// uses it without a check.
        /// </summary>
        IOptionGroup optionGroup;

        private LabelControl lbSettings;
        private TableLayoutPanel tlpMaxHistorySize;
        private LabelControl lbMaxHistorySize;
        private SpinEdit seMaxHistorySize;
        private TableLayoutPanel tlpProfilerDelta;
        private LabelControl lbProfilerDelta;
        private TextEdit edProfilerDelta;
        private LabelControl lbSeconds;
        private CheckEdit chkPrintSqlQuery;
        private CheckEdit chkShowHint;
        private IContainer components;

        #endregion  

        #region Constructors

        public SqlProfilerOptionsControl(string optionGroupName)
        {
            this.optionGroupName = optionGroupName;
            InitializeComponent();
            // Runs after InitializeComponent because the label and check box fields it sets are
            // created there.
            InitializeStrings();
            // A provider's page adds its own settings below the common ones (FillProfilerPane).
            DTableLayoutPanel tlpMain = new DTableLayoutPanel() { Name = "tlpMain", RowCount = 1, ColumnCount = 1, AutoSize = true, Margin = new Padding(0) };
            FillProfilerPane(tlpMain);
            // An empty pane is not added; otherwise RowCount++ places it in row 5 after the five
            // common rows and raises RowCount to 6.
            if (tlpMain.Controls.Count > 0)
                this.tableLayoutPanel.Controls.Add(tlpMain, 0, this.tableLayoutPanel.RowCount++);
        }

        /// <summary>Fills the panel that stands below the common settings with a provider's own settings (none here).</summary>
        protected virtual void FillProfilerPane(DTableLayoutPanel tlpMain)
        {
        }

        #endregion

        #region Properties

        public override string HelpKeyword { get { return DbHelpKeywords.OptionsProfiler; } }
        /// <summary>Gets group of options, loaded by the control.</summary>
        protected IOptionGroup OptionGroup
        {
            get { return optionGroup; }
        }

        public override string OptionGroupId
        {
            get { return optionGroupName; }
        }

        #endregion

        #region Methods
        #region Base

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        public override void LoadToControls()
        {
			// The edit session opened here is closed by FinishEditGroup in ApplyChanges or
			// DiscardChanges.
			optionGroup = ServiceManager.Options.StartEditGroup(OptionGroupId);
			seMaxHistorySize.Value = Convert.ToInt32(optionGroup.GetValue("MaxProfilerHistorySize"));
			float formatedProfilerDelta = Convert.ToSingle(optionGroup.GetValue("ProfilerDifferenceDelta"));
			// Uses the same pattern as the editor mask, so 2 shows as "2.0" and 0.25 as "0.25" in
			// a culture whose decimal separator is a period.
			this.edProfilerDelta.Text = formatedProfilerDelta.ToString("0.0#####", CultureInfo.CurrentCulture);
			this.chkPrintSqlQuery.Checked = Convert.ToBoolean(optionGroup.GetValue("ProfilerPrintSqlQuery"));
			this.chkShowHint.Checked = Convert.ToBoolean(optionGroup.GetValue("ProfilerShowHint"));
        }

        public override void ApplyChanges()
        {
            this.optionGroup.SetValue("MaxProfilerHistorySize", (int)this.seMaxHistorySize.Value);
            // The stored value is kept when the text is not a number, for example when
            // it is empty.
            float profilerDelta;
            // Parses with the current culture, the same culture used for display and for the mask.
            if (float.TryParse(this.edProfilerDelta.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out profilerDelta))
                this.optionGroup.SetValue("ProfilerDifferenceDelta", profilerDelta);
			this.optionGroup.SetValue("ProfilerPrintSqlQuery", this.chkPrintSqlQuery.Checked);
			this.optionGroup.SetValue("ProfilerShowHint", this.chkShowHint.Checked);

            // Passing true commits the values set above.
            ServiceManager.Options.FinishEditGroup(OptionGroupId, true);
        }

        public override void DiscardChanges()
        {
            base.DiscardChanges();
            // Passing false drops whatever the editors changed since LoadToControls.
            ServiceManager.Options.FinishEditGroup(OptionGroupId, false);
        }

        public override bool ValidateControls()
        {
            // Rejects the value with a MessageException instead of returning false.
            if (this.seMaxHistorySize.Value < 1)
                throw new MessageException(CommonServicesSR.InvalidMaxProfilerHistorySizeErrorMessage);
            return base.ValidateControls();
        }
        #endregion

        /// <summary>
        /// Builds the five common rows: heading, history size, difference delta, and the two check
        /// boxes.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbSettings = new LabelControl();
            this.tlpMaxHistorySize = new TableLayoutPanel();
            this.lbMaxHistorySize = new LabelControl();
            this.seMaxHistorySize = new SpinEdit();
            this.tlpProfilerDelta = new TableLayoutPanel();
            this.lbProfilerDelta = new LabelControl();
            this.lbSeconds = new LabelControl();
            this.edProfilerDelta = new TextEdit();
            this.chkPrintSqlQuery = new CheckEdit();
            this.chkShowHint = new CheckEdit();
            ((ISupportInitialize)this.seMaxHistorySize.Properties).BeginInit();
            ((ISupportInitialize)this.edProfilerDelta.Properties).BeginInit();
            this.tlpMaxHistorySize.SuspendLayout();
            this.tlpProfilerDelta.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // lbSettings
            this.lbSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lbSettings.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.lbSettings.LineVisible = true;
            this.lbSettings.LineLocation = LineLocation.Bottom;
            this.lbSettings.Margin = new Padding(0, 0, 0, 4);
            this.lbSettings.Name = "lbSettings";
            this.lbSettings.TabIndex = 0;
            this.lbSettings.Text = "Settings";
            // lbMaxHistorySize
            this.lbMaxHistorySize.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            this.lbMaxHistorySize.Margin = new Padding(0, 2, 2, 0);
            this.lbMaxHistorySize.Name = "lbMaxHistorySize";
            this.lbMaxHistorySize.TabIndex = 0;
            this.lbMaxHistorySize.Text = "Maximum &history size:";
            // seMaxHistorySize
            this.seMaxHistorySize.Margin = new Padding(2, 0, 4, 0);
            this.seMaxHistorySize.Name = "seMaxHistorySize";
            this.seMaxHistorySize.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            this.seMaxHistorySize.Properties.EditMask = "d";
            this.seMaxHistorySize.Properties.IsFloatValue = false;
            this.seMaxHistorySize.Properties.MinValue = 1m;
            this.seMaxHistorySize.Properties.MaxValue = 100m;
            this.seMaxHistorySize.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
            this.seMaxHistorySize.Size = new Size(56, 21);
            this.seMaxHistorySize.TabIndex = 1;
            // tlpMaxHistorySize
            this.tlpMaxHistorySize.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tlpMaxHistorySize.AutoSize = true;
            this.tlpMaxHistorySize.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpMaxHistorySize.ColumnCount = 2;
            this.tlpMaxHistorySize.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.tlpMaxHistorySize.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tlpMaxHistorySize.Controls.Add(this.lbMaxHistorySize, 0, 0);
            this.tlpMaxHistorySize.Controls.Add(this.seMaxHistorySize, 1, 0);
            this.tlpMaxHistorySize.Margin = new Padding(8, 2, 0, 4);
            this.tlpMaxHistorySize.Name = "tlpMaxHistorySize";
            this.tlpMaxHistorySize.RowCount = 1;
            this.tlpMaxHistorySize.RowStyles.Add(new RowStyle(SizeType.Absolute, 22f));
            // lbProfilerDelta
            this.lbProfilerDelta.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            this.lbProfilerDelta.Margin = new Padding(0, 2, 2, 0);
            this.lbProfilerDelta.Name = "lbProfilerDelta";
            this.lbProfilerDelta.TabIndex = 2;
            this.lbProfilerDelta.Text = "Do not highlight &differences less than ";
            // edProfilerDelta
            this.edProfilerDelta.CausesValidation = true;
            this.edProfilerDelta.Margin = new Padding(0, 0, 2, 0);
            this.edProfilerDelta.Name = "edProfilerDelta";
            this.edProfilerDelta.Properties.Mask.MaskType = MaskType.Numeric;
            this.edProfilerDelta.Properties.Mask.Culture = CultureInfo.CurrentCulture;
            this.edProfilerDelta.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.edProfilerDelta.Properties.Mask.EditMask = "0.0#####";
            this.edProfilerDelta.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
            this.edProfilerDelta.Size = new Size(60, 21);
            this.edProfilerDelta.TabIndex = 3;
            // lbSeconds
            this.lbSeconds.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            this.lbSeconds.Margin = new Padding(2, 2, 4, 0);
            this.lbSeconds.Name = "lbSeconds";
            this.lbSeconds.Text = "s. during comparison";
            this.lbSeconds.TabIndex = 4;
            // tlpProfilerDelta
            this.tlpProfilerDelta.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tlpProfilerDelta.AutoSize = true;
            this.tlpProfilerDelta.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpProfilerDelta.ColumnCount = 3;
            this.tlpProfilerDelta.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.tlpProfilerDelta.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.tlpProfilerDelta.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tlpProfilerDelta.Controls.Add(this.lbProfilerDelta, 0, 0);
            this.tlpProfilerDelta.Controls.Add(this.edProfilerDelta, 1, 0);
            this.tlpProfilerDelta.Controls.Add(this.lbSeconds, 2, 0);
            this.tlpProfilerDelta.Margin = new Padding(8, 0, 0, 4);
            this.tlpProfilerDelta.Name = "tlpProfilerDelta";
            this.tlpProfilerDelta.RowCount = 1;
            this.tlpProfilerDelta.RowStyles.Add(new RowStyle(SizeType.Absolute, 22f));
            // chkPrintSqlQuery
            this.chkPrintSqlQuery.Margin = new Padding(8, 0, 0, 4);
            this.chkPrintSqlQuery.Name = "chkPrintSqlQuery";
            this.chkPrintSqlQuery.Properties.AutoWidth = true;
            this.chkPrintSqlQuery.TabIndex = 5;
            this.chkPrintSqlQuery.Text = "Display SQL &query while printing profiling results";
            // chkShowHint
            this.chkShowHint.Margin = new Padding(8, 0, 0, 4);
            this.chkShowHint.Name = "chkShowHint";
            this.chkShowHint.Properties.AutoWidth = true;
            this.chkShowHint.TabIndex = 6;
            this.chkShowHint.Text = "Show information panel";
            // tableLayoutPanel
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel.Controls.Add(this.lbSettings, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.tlpMaxHistorySize, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.tlpProfilerDelta, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.chkPrintSqlQuery, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.chkShowHint, 0, 4);
            this.tableLayoutPanel.Margin = new Padding(0);
            this.tableLayoutPanel.Padding = new Padding(8, 0, 0, 8);
            this.tableLayoutPanel.RowCount = 5;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            // SqlProfilerOptionsControl
            this.Name = "SqlProfilerOptions";
            this.Size = new Size(420, 291);
            this.Controls.Add(this.tableLayoutPanel);
            ((ISupportInitialize)this.seMaxHistorySize.Properties).EndInit();
            ((ISupportInitialize)this.edProfilerDelta.Properties).EndInit();
            this.tlpMaxHistorySize.ResumeLayout(false);
            this.tlpMaxHistorySize.PerformLayout();
            this.tlpProfilerDelta.ResumeLayout(false);
            this.tlpProfilerDelta.PerformLayout();
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Overwrites the designer texts set in InitializeComponent with resource strings.
        /// </summary>
        private void InitializeStrings()
        {
            this.lbSettings.Text = ProviderRes.SqlProfilerOptionsControl_lbSettings_Text;

            this.lbMaxHistorySize.Text = ProviderRes.SqlProfilerOptionsControl_lbMaxHistorySize_Text;

            this.lbProfilerDelta.Text = ProviderRes.SqlProfilerOptionsControl_lbProfilerDelta_Text;

            this.lbSeconds.Text = ProviderRes.SqlProfilerOptionsControl_lbSeconds_Text;

            this.chkPrintSqlQuery.Text = ProviderRes.SqlProfilerOptionsControl_chkPrintSqlQuery_Text;

            this.chkShowHint.Text = ProviderRes.SqlProfilerOptionsControl_chkShowHint_Text;
        }

        #endregion
    }
}
