/*
 * Options control for the SqlServerOptions group, with one drop-down of ADO.NET providers filled
 * once at construction. LoadToControls opens an edit of the group and selects the stored provider.
 * ApplyChanges writes the selection and finishes the edit with true, DiscardChanges with false.
 * Either one must follow LoadToControls, which sets options.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Devart.Shell;
using Devart.SytaTor.SqlServer.Vs;

class SqlServerOptionsControl : BaseOptionsControl
{
	private IContainer components;
	private ComboBox cbCurrentProvider;
	private Label lbCurrentProvider;
	private Label lbSettings;
	private LineControl lbSettingsPan;

	SqlServerOptionGroup options;

	public SqlServerOptionsControl()
	{
		InitializeComponent();
		cbCurrentProvider.BeginUpdate();
		cbCurrentProvider.Items.AddRange(SqlServerOptionGroup.AdoNetProviders);
		cbCurrentProvider.EndUpdate();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	public override void LoadToControls()
	{
		options = (SqlServerOptionGroup)ServiceManager.Options.StartEditGroup("SqlServerOptions");
		// If the stored provider is not in the list, IndexOf gives -1 and nothing is selected; a
		// later ApplyChanges then stores null.
		cbCurrentProvider.SelectedIndex = cbCurrentProvider.Items.IndexOf(options.CurrentProvider);
	}

	public override void ApplyChanges()
	{
		options.CurrentProvider = (string)cbCurrentProvider.SelectedItem;
		ServiceManager.Options.FinishEditGroup("SqlServerOptions", true);
	}

	public override void DiscardChanges()
	{
		ServiceManager.Options.FinishEditGroup("SqlServerOptions", false);
	}

	private void InitializeComponent()
	{
			this.cbCurrentProvider = new System.Windows.Forms.ComboBox();
			this.lbCurrentProvider = new System.Windows.Forms.Label();
			this.lbSettings = new System.Windows.Forms.Label();
			this.lbSettingsPan = new Devart.Shell.Controls.LineControl();
			this.SuspendLayout();
			// 
			// cbCurrentProvider
			// 
			cbCurrentProvider.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCurrentProvider.Location = new System.Drawing.Point(144, 28);
			this.cbCurrentProvider.Name = "cbCurrentProvider";
			this.cbCurrentProvider.Size = new System.Drawing.Size(180, 21);
			this.cbCurrentProvider.TabIndex = 1;
			// 
			// lbCurrentProvider
			// 
			this.lbCurrentProvider.AutoSize = true;
			this.lbCurrentProvider.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbCurrentProvider.Location = new System.Drawing.Point(8, 32);
			this.lbCurrentProvider.Name = "lbCurrentProvider";
			this.lbCurrentProvider.Size = new System.Drawing.Size(136, 13);
			this.lbCurrentProvider.TabIndex = 0;
			this.lbCurrentProvider.Text = "Generate components for:";
			// 
			// lbSettings
			// 
			this.lbSettings.AutoSize = true;
			this.lbSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbSettings.Location = new System.Drawing.Point(8, 0);
			this.lbSettings.Name = "lbSettings";
			this.lbSettings.Size = new System.Drawing.Size(45, 13);
			this.lbSettings.TabIndex = 2;
			this.lbSettings.Text = "Settings";
			// 
			// lbSettingsPan
			// 
			this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
			this.lbSettingsPan.Name = "lbSettingsPan";
			this.lbSettingsPan.Size = new System.Drawing.Size(419, 2);
			// 
			// OracleOptionsPage
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lbSettings,
			this.cbCurrentProvider,
            this.lbCurrentProvider,
			this.lbSettingsPan,
        });
			this.Name = "OracleOptionsPage";
			this.ResumeLayout(false);

	}
}
