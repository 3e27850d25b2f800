/*
 * Options page for general DDL generation settings, shown as a property grid over the "DdlGlobal"
 * option group. LoadToControls opens an edit session on that group and loads it into the grid.
 * ApplyChanges or DiscardChanges then ends the session, committing or dropping the edits.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils; using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor.Utils;

internal class GenerateDdlGeneralOptionsControl : BaseOptionsControl
{
	private IContainer components = null;
	private LabelControl lbSettings;
	private LineControl lbSettingsPan;
	private OptionsEditControl propertyGrid;

	public GenerateDdlGeneralOptionsControl()
	{
		InitializeComponent();
		InitializeResources();

		this.MaximumSize = new System.Drawing.Size(526, 445);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	public override string HelpKeyword
	{
		get { return DbHelpKeywords.OptionsGenerateDdlGeneral; }
	}

	public override void LoadToControls()
	{
		base.LoadToControls();
		propertyGrid.LoadOptionsGroup((OptionGroup)ServiceManager.Options.StartEditGroup("DdlGlobal"), null);
	}

	public override void ApplyChanges()
	{
		base.ApplyChanges();
		ServiceManager.Options.FinishEditGroup("DdlGlobal", true);
	}

	public override void DiscardChanges()
	{
		base.DiscardChanges();
		ServiceManager.Options.FinishEditGroup("DdlGlobal", false);
	}

	protected override void OnResize(System.EventArgs e)
	{
		base.OnResize(e);

		// The grid fills the page minus the label's height; for example, a 500x400 page with a
		// 13-pixel label gives a 500x387 grid. At widths above MaximumSize (526), the grid keeps
		// its last size.
		if (this.Size.Width <= this.MaximumSize.Width)
		{
			this.SuspendLayout();
			this.propertyGrid.Size = this.Size;
			this.propertyGrid.Height = this.propertyGrid.Height - this.lbSettings.Height;
			this.ResumeLayout(false);
		}
	}

	private void InitializeComponent()
	{
		this.lbSettingsPan = new LineControl();
		this.lbSettings = new LabelControl();
		this.propertyGrid = new OptionsEditControl();
		this.SuspendLayout();
		// 
		// lbSettings
		// 
		this.lbSettings.AutoSizeMode = LabelAutoSizeMode.Horizontal;
		this.lbSettings.Location = new System.Drawing.Point(8, 0);
		this.lbSettings.Name = "lbSettings";
		this.lbSettings.Size = new System.Drawing.Size(45, 13);
		this.lbSettings.TabIndex = 0;
		this.lbSettings.Text = "Settings";
		// 
		// lbSettingsPan
		// 
		this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
		this.lbSettingsPan.Name = "lbSettingsPan";
		this.lbSettingsPan.Size = new System.Drawing.Size(419, 2);
		// 
		// propertyGrid
		// 
		this.propertyGrid.Size = new System.Drawing.Size(481, 292);
		this.propertyGrid.Location = new System.Drawing.Point(0, 10);
		this.propertyGrid.ShowDescription = false;
		this.propertyGrid.ShowFilter = false;
		// 
		// GenerateDdlGeneralOptions
		// 
		this.Controls.Add(this.lbSettings);
		this.Controls.Add(this.lbSettingsPan);
		this.Controls.Add(this.propertyGrid);
		this.Name = "GenerateDdlGeneralOptions";
		this.ResumeLayout(false);
	}

	private void InitializeResources()
	{
		// Replaces the hard-coded "Settings" caption set in InitializeComponent with the localized
		// resource text.
		this.lbSettings.Text = CommonServicesRes.GenerateDdlGeneralOptions_lbSettings_Text;
	}
}
