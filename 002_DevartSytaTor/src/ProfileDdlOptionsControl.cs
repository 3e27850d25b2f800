/*
 * Options page that lets the user choose one of several named DDL option groups in a combo box and
 * edit the chosen group in an embedded options editor. LoadToControls opens every named group for
 * editing and lists the ones the option service returns. ApplyChanges or DiscardChanges then
 * finish editing each listed group, committing the changes or not, and empty both the list and the
 * combo. LoadToControls therefore has to run before either of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.UI;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
	public class ProfileDdlOptionsControl : BaseOptionsControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

	    /// <summary>
	    /// LoadToControls reads these names, and the parameterless constructor leaves them unset,
	    /// so this constructor or a subclass must supply them first.
	    /// </summary>
	    public ProfileDdlOptionsControl(string[] optionGroupNames) : this()
	    {
	        this.optionGroupNames = optionGroupNames;
	    }

        public ProfileDdlOptionsControl()
		{
			InitializeComponent();
			InitializeStrings();
		}

		public override string HelpKeyword
		{
            get { return DbHelpKeywords.OptionsGenerateDdlObjects; }
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	    #region ToControls

		private List<string> optionGroups;
        protected string[] optionGroupNames;

        public override void LoadToControls()
		{
            base.LoadToControls();
			IOptionService service = ServiceManager.Options;
            // Only groups the service actually opened are kept, in the same order as the combo
            // items, so Apply and Discard finish exactly those groups.
            optionGroups = new List<string>();
            for (int i = 0; i < optionGroupNames.Length; i++)
            {
                IOptionGroup group = service.StartEditGroup(optionGroupNames[i]);
                if (group != null)
                {
                    optionGroups.Add(optionGroupNames[i]);
                    cbOptionsProfile.Properties.Items.Add(group);
                }
            }
            // Picks the second entry when there are two or more opened groups; with one group,
            // Min(1, 0) = 0 selects the first.
            cbOptionsProfile.SelectedIndex = Math.Min(1, optionGroups.Count - 1);
            // With no opened groups the index above is -1, so no item is selected and a null group
            // reaches the editor.
            IOptionGroup optionGroup = (IOptionGroup)cbOptionsProfile.SelectedItem;
            ddlOptionsControl.LoadOptionsGroup(optionGroup, null);
		}

		#endregion ToControls

		#region FromControls, Discard, Apply

		public override void ApplyChanges()
		{
			IOptionService service = ServiceManager.Options;
            for (int i = 0; i < optionGroups.Count; i++)
                service.FinishEditGroup(optionGroups[i], true);
            ClearGroups();
		}

        public override void DiscardChanges()
		{
			base.DiscardChanges();
			IOptionService service = ServiceManager.Options;
            for (int i = 0; i < optionGroups.Count; i++)
                service.FinishEditGroup(optionGroups[i], false);
            ClearGroups();
		}

        /// <summary>
        /// Emptying both the list and the combo lets a later LoadToControls rebuild them without
        /// duplicates.
        /// </summary>
        private void ClearGroups()
        {
            optionGroups.Clear();
            cbOptionsProfile.Properties.Items.Clear();
        }


		#endregion FromControls, Discard, Apply

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbSettings = new DevExpress.XtraEditors.LabelControl();
			this.cbOptionsProfile = new DevExpress.XtraEditors.ComboBoxEdit();
			this.ddlOptionsControl = new Devart.Shell.Controls.OptionsEditControl();
			this.pnlOptionsProfile = new DevExpress.XtraEditors.PanelControl();
			((System.ComponentModel.ISupportInitialize)(this.cbOptionsProfile.Properties)).BeginInit();
			this.pnlOptionsProfile.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbSettings
			// 
			this.lbSettings.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lbSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbSettings.LineVisible = true;
			this.lbSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
			this.lbSettings.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			this.lbSettings.Name = "lbSettings";
			this.lbSettings.TabIndex = 0;
			this.lbSettings.Text = "Settings";
			// 
			// ddlOptionsControl
			// 
			this.ddlOptionsControl.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.ddlOptionsControl.VisibleButtons = OptionsEditControl.DefaultButtons.None;
			this.ddlOptionsControl.ShowDescription = true;
			// 
			// cbOptionsProfile
			// 
			this.cbOptionsProfile.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo));
			this.cbOptionsProfile.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbOptionsProfile.Location = new System.Drawing.Point(8, 8);
			this.cbOptionsProfile.Name = "cbOptionsProfile";
			this.cbOptionsProfile.Size = new System.Drawing.Size(175, 24);
			this.cbOptionsProfile.TabIndex = 1;
			this.cbOptionsProfile.SelectedIndexChanged += new System.EventHandler(this.cbOptionsProfile_SelectedIndexChanged);
			// 
			// pnlOptionsProfile
			// 
			this.pnlOptionsProfile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pnlOptionsProfile.AutoSize = true;
			this.pnlOptionsProfile.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.pnlOptionsProfile.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlOptionsProfile.Controls.Add(this.cbOptionsProfile);
			this.pnlOptionsProfile.Controls.Add(this.ddlOptionsControl);
			this.pnlOptionsProfile.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.pnlOptionsProfile.Name = "pnlOptionsProfile";
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.lbSettings, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.pnlOptionsProfile, 0, 1);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(8, 0, 0, 8);
			this.tableLayoutPanel.RowCount = 2;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			// 
			// ProfileDdlOptionsControl
			// 
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "ProfileDdlOptionsControl";
			((System.ComponentModel.ISupportInitialize)(this.cbOptionsProfile.Properties)).EndInit();
			this.pnlOptionsProfile.ResumeLayout(false);
			this.pnlOptionsProfile.PerformLayout();
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void InitializeStrings()
		{
            lbSettings.Text = ProviderRes.ProfileDdlOptionsControl_lbSettings_Text;
		}

	    /// <summary>
	    /// Switches the embedded editor to whichever group the user picked.
	    /// </summary>
	    private void cbOptionsProfile_SelectedIndexChanged(object sender, EventArgs e)
	    {
            IOptionGroup optionGroup = (IOptionGroup)cbOptionsProfile.SelectedItem;
            ddlOptionsControl.LoadOptionsGroup(optionGroup, null);  
	    }

	    private PanelControl pnlOptionsProfile;
	    private ComboBoxEdit cbOptionsProfile;
	    private LabelControl lbSettings;
		private OptionsEditControl ddlOptionsControl;
	}
}
