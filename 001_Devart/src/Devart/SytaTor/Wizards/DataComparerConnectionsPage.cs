/*
 * Collects the source and target connections and schemas plus five comparison options, and moves
 * them between the controls and the DataComparer taken from the wizard. LoadStateInternal copies
 * comparer values into the controls, SaveState copies them back, and every checkbox and the
 * source-target control route changes to UpdateButtons so the wizard rereads CanContinue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Devart.SytaTor.Wizards;
using Devart.SytaTor.Controls;
using Devart.Shell;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards
{
	public class DataComparerConnectionsPage : WizardPage
	{
		private SourceTargetControl sourceTargetControl;
		private CheckBox chkCompareViews;
		private GroupBox gbDisplay;
		private CheckBox chkDifference;
		private CheckBox chkNew;
		private CheckBox chkMissing;
		private CheckBox chkIdentical;
		private DataComparer _dataComparer;
		private IContainer components;

		public DataComparerConnectionsPage(IWizard wizard)
			: base(wizard)
		{
			InitializeComponent();
			InitializeText();
			// The cast throws if the wizard passed in is not a DataComparerWizard.
			_dataComparer = ((DataComparerWizard)wizard).DataComparer;

			sourceTargetControl.SourceCaption = StringsRes.SourceDatabase;
			sourceTargetControl.TargetCaption = StringsRes.TargetDatabase;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Both sides must be valid and at least one of the four result filters checked; the views
		/// checkbox does not count, so checking only it still blocks the page.
		/// </summary>
		protected override bool CanContinue
		{
			get
			{
				return 
					sourceTargetControl.SourceValid && 
					sourceTargetControl.TargetValid &&
					(chkIdentical.Checked || chkDifference.Checked || chkMissing.Checked || chkNew.Checked);
			}
		}

		/// <summary>
		/// A missing connection on either side is stored as null support instead of being
		/// dereferenced.
		/// </summary>
		public override void SaveState()
		{
			((Comparer)_dataComparer).SourceConnectionSupport = sourceTargetControl.SourceConnection == null ? null : sourceTargetControl.SourceConnection.ConnectionSupport;
			((Comparer)_dataComparer).TargetConnectionSupport = sourceTargetControl.TargetConnection == null ? null : sourceTargetControl.TargetConnection.ConnectionSupport;
			_dataComparer.SourceSchema = sourceTargetControl.SourceSchema;
			_dataComparer.TargetSchema = sourceTargetControl.TargetSchema;
			_dataComparer.CompareViews = chkCompareViews.Checked;
			_dataComparer.CheckIdentical = chkIdentical.Checked;
			_dataComparer.CheckDifferent = chkDifference.Checked;
			_dataComparer.CheckOnlyInSource = chkNew.Checked;
			_dataComparer.CheckOnlyInTarget = chkMissing.Checked;

			base.SaveState();
		}

		protected override void LoadStateInternal(bool reload)
		{
			// With reload false the controls keep what the user already entered, but the buttons
			// are still refreshed below.
			if (reload)
			{
				sourceTargetControl.SourceConnection = _dataComparer.SourceConnectionSupport == null ? null : _dataComparer.SourceConnectionSupport.DataConnection;
				sourceTargetControl.TargetConnection = _dataComparer.TargetConnectionSupport == null ? null : _dataComparer.TargetConnectionSupport.DataConnection;
				sourceTargetControl.SourceSchema = _dataComparer.SourceSchema;
				sourceTargetControl.TargetSchema = _dataComparer.TargetSchema;
				chkCompareViews.Checked = _dataComparer.CompareViews;
				chkIdentical.Checked = _dataComparer.CheckIdentical;
				chkDifference.Checked = _dataComparer.CheckDifferent;
				chkNew.Checked = _dataComparer.CheckOnlyInSource;
				chkMissing.Checked = _dataComparer.CheckOnlyInTarget;
			}

			UpdateButtons();

			base.LoadStateInternal(reload);
		}

		protected override void AdjustControls()
		{
			// The guard matters because the field stays null until InitializeComponent has run.
			if (sourceTargetControl != null)
				sourceTargetControl.Width = this.Width;
		}

		private void InitializeComponent()
		{
			components = new Container();
			sourceTargetControl = new SourceTargetControl();
			chkCompareViews = new CheckBox();
			chkDifference = new CheckBox();
			chkNew = new CheckBox();
			chkMissing = new CheckBox();
			chkIdentical = new CheckBox();
			gbDisplay = new GroupBox();
			sourceTargetControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// sourceTargetControl
			// 
			sourceTargetControl.ShowProjectsPane = false;
			sourceTargetControl.TabIndex = 0;
			sourceTargetControl.Location = new Point(0, 5);
			sourceTargetControl.Size = new Size(488, 151);
			sourceTargetControl.Name = "sourceTargetControl";
			sourceTargetControl.PropertyChanged += new EventHandler(control_CheckedChanged);
			// 
			// chkCompareViews
			// 
			chkCompareViews.AutoSize = true;
			chkCompareViews.FlatStyle = FlatStyle.System;
			chkCompareViews.Location = new Point(25, 25);
			chkCompareViews.Name = "chkCompareViews";
			chkCompareViews.Size = new Size(112, 17);
			chkCompareViews.TabIndex = 0;
			chkCompareViews.CheckedChanged += new EventHandler(control_CheckedChanged);
			// 
			// chkDifference
			// 
			chkDifference.AutoSize = true;
			chkDifference.FlatStyle = FlatStyle.System;
			chkDifference.Location = new Point(25, 45);
			chkDifference.Name = "chkDifference";
			chkDifference.Size = new Size(112, 17);
			chkDifference.TabIndex = 1;
			chkDifference.CheckedChanged += new EventHandler(control_CheckedChanged);
			// 
			// chkMissing
			// 
			chkMissing.AutoSize = true;
			chkMissing.FlatStyle = FlatStyle.System;
			chkMissing.Location = new Point(25, 65);
			chkMissing.Name = "chkMissing";
			chkMissing.Size = new Size(144, 19);
			chkMissing.TabIndex = 2;
			chkMissing.CheckedChanged += new EventHandler(control_CheckedChanged);
			// 
			// chkIdentical
			// 
			chkIdentical.AutoSize = true;
			chkIdentical.FlatStyle = FlatStyle.System;
			chkIdentical.Location = new Point(285, 25);
			chkIdentical.Name = "chkIdentical";
			chkIdentical.Size = new Size(144, 17);
			chkIdentical.TabIndex = 3;
			chkIdentical.CheckedChanged += new EventHandler(control_CheckedChanged);
			// 
			// chkNew
			// 
			chkNew.AutoSize = true;
			chkNew.FlatStyle = FlatStyle.System;
			chkNew.Location = new Point(285, 45);
			chkNew.Name = "chkNew";
			chkNew.Size = new Size(128, 19);
			chkNew.TabIndex = 4;
			chkNew.CheckedChanged += new EventHandler(control_CheckedChanged);
			// 
			// gbDisplay
			// 
			gbDisplay.FlatStyle = FlatStyle.System;
			gbDisplay.Controls.Add(chkDifference);
			gbDisplay.Controls.Add(chkNew);
			gbDisplay.Controls.Add(chkMissing);
			gbDisplay.Controls.Add(chkIdentical);
			gbDisplay.Controls.Add(chkCompareViews);
			gbDisplay.Location = new Point(5, 165);
			gbDisplay.Name = "gbDisplay";
			gbDisplay.Size = new Size(487, 95);
			gbDisplay.TabIndex = 2;
			gbDisplay.TabStop = false;
			// 
			// DataComparerConnectionsPage
			// 
			this.Controls.Add(sourceTargetControl);
			this.Controls.Add(gbDisplay);
			this.Name = "DataComparerConnectionsPage";
			sourceTargetControl.ResumeLayout(false);
			sourceTargetControl.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void InitializeText()
		{
			chkCompareViews.Text = WizardsRes.DataComparerConnectionsPage_chkCompareViewsText;
			chkDifference.Text = WizardsRes.DataComparerConnectionsPage_chkDifferenceText;
			chkMissing.Text = WizardsRes.DataComparerConnectionsPage_chkInTargetText;
			chkIdentical.Text = WizardsRes.DataComparerConnectionsPage_chkIdenticalText;
			chkNew.Text = WizardsRes.DataComparerConnectionsPage_chkInSourceText;
			gbDisplay.Text = WizardsRes.DataComparerConnectionsPage_gbDisplayText;
		}

		/// <summary>
		/// Shared by all five checkboxes and the source-target control's PropertyChanged, so any
		/// edit re-evaluates CanContinue.
		/// </summary>
		private void control_CheckedChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}
	}
}
