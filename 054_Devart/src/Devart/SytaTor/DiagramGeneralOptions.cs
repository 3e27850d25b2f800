/*
 * Edits the "Diagram" option group: shadows, grid display, grid snapping, grid size and background
 * color. LoadToControls opens an edit of the group with ServiceManager.Options.StartEditGroup and
 * copies its values into the controls. ApplyChanges copies them back and finishes the edit with
 * commit, while DiscardChanges finishes it without. The checkbox handlers keep the snap and
 * grid-size controls enabled only while the grid is on, and the color editor only while the
 * background is on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.Utils;
using Devart.Shell.Controls;
namespace Devart.SytaTor
{
	public class DiagramGeneralOptions : BaseOptionsControl
	{
		#region Control Declarations

		private LineControl lbSettingsPan;
		private Label lbSettings;
		private CheckBox chkEnableGrid;
		private CheckBox chkEnableShadows;
		private CheckBox chkEnableSnapGrid;
		private Label lbGridSize;

		private DevExpress.XtraEditors.SpinEdit edGridSize;
        private DevExpress.XtraEditors.ColorEdit cbBackgroundColor;
        private Label lbBackgroundColor;
        private CheckBox chkEnableBackground;
        private IContainer components = null;
		/// <summary>
		/// Group returned by StartEditGroup in LoadToControls; it is null until then, yet
		/// ApplyChanges and the defaults button both dereference it.
		/// </summary>
		private DiagramOptionGroup options;
		private Button btDefaults;

		/// <summary>
		/// Resets the group under edit, not the stored settings; the defaults are committed only if
		/// ApplyChanges runs later.
		/// </summary>
		private void btDefaults_Click(object sender, EventArgs e)
		{
			this.options.SetDefaults();
			LoadControlsFromOptions();
        }
		#endregion

		#region Constructor

		/// <summary>
		/// Only the grid and background checkboxes get handlers, because only they govern other
		/// controls; shadows and snapping drive nothing.
		/// </summary>
		public DiagramGeneralOptions()
		{
			InitializeComponent();
			LocalizeForm();

			chkEnableGrid.CheckedChanged += new EventHandler(Common_CheckedChanged);
            chkEnableBackground.CheckedChanged += new EventHandler(chkEnableBackground_CheckedChanged);
        }

        void chkEnableBackground_CheckedChanged(object sender, EventArgs e)
        {
            bool enable = chkEnableBackground.Checked;
            cbBackgroundColor.Enabled = enable;
            lbBackgroundColor.Enabled = enable;
        }

        #endregion

        #region Clean up

        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        #endregion

        #region BaseOptionsControl Override Members

        public override string HelpKeyword
        {
            get { return CommonHelpKeywords.OptionsDiagramGeneral; }
        }

        public override void LoadToControls()
        {
            options = (DiagramOptionGroup)ServiceManager.Options.StartEditGroup("Diagram");

            LoadControlsFromOptions();
        }

        /// <summary>
        /// GridSize comes from the spin editor's decimal, which InitializeComponent limits to whole
        /// numbers from 8 to 200 in steps of 4, so 24m converts to 24 with nothing lost. Committing
        /// with true ends the edit LoadToControls began.
        /// </summary>
        public override void ApplyChanges()
        {
            options.EnableGrid = chkEnableGrid.Checked;
            options.EnableShadows = chkEnableShadows.Checked;
            options.EnableGridSnap = chkEnableSnapGrid.Checked;
            options.BackgroundColor = cbBackgroundColor.Color;
            options.EnableBackground = chkEnableBackground.Checked;
            options.GridSize = Convert.ToInt32(edGridSize.Value);
            ServiceManager.Options.FinishEditGroup("Diagram", true);
        }
        /// <summary>
        /// Passing false ends the edit that LoadToControls began without committing the group's
        /// values.
        /// </summary>
        public override void DiscardChanges()
		{
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup("Diagram", false);
		}
        #endregion

        #region Private methods
        /// <summary>
        /// Setting Checked raises CheckedChanged only when the value changes, so the Enabled states
        /// are set directly as well; otherwise a page opened with the grid off and the box already
        /// unchecked would leave the grid-size and snap controls enabled.
        /// </summary>
        private void LoadControlsFromOptions()
        {
            chkEnableShadows.Checked = options.EnableShadows;
            chkEnableGrid.Checked = options.EnableGrid;
            chkEnableSnapGrid.Checked = options.EnableGridSnap;
            edGridSize.Value = options.GridSize;
            chkEnableBackground.Checked = options.EnableBackground;
            cbBackgroundColor.Color = options.BackgroundColor;
            chkEnableSnapGrid.Enabled = options.EnableGrid;
            edGridSize.Enabled = options.EnableGrid;
            lbGridSize.Enabled = options.EnableGrid;
            cbBackgroundColor.Enabled = options.EnableBackground;
            lbBackgroundColor.Enabled = options.EnableBackground;
        }

        #endregion
        #region Event Handlers
		/// <summary>
		/// Wired only to chkEnableGrid, so snapping and grid size are editable only while the grid
		/// is on.
		/// </summary>
		private void Common_CheckedChanged(object sender, EventArgs e)
		{
			bool enable = chkEnableGrid.Checked;
			chkEnableSnapGrid.Enabled = enable;
			edGridSize.Enabled = enable;
			lbGridSize.Enabled = enable;
		}
        #endregion

        #region Component Designer Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.lbSettingsPan = new Devart.SytaTor.LineControl();
			this.lbSettings = new System.Windows.Forms.Label();
			this.chkEnableShadows = new System.Windows.Forms.CheckBox();
			this.chkEnableGrid = new System.Windows.Forms.CheckBox();
			this.chkEnableSnapGrid = new System.Windows.Forms.CheckBox();
			this.lbGridSize = new System.Windows.Forms.Label();
			this.edGridSize = new DevExpress.XtraEditors.SpinEdit();
            this.cbBackgroundColor = new DevExpress.XtraEditors.ColorEdit();
            this.lbBackgroundColor = new System.Windows.Forms.Label();
            this.chkEnableBackground = new System.Windows.Forms.CheckBox();
			this.btDefaults = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.cbBackgroundColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edGridSize.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lbSettings
            // 
            this.lbSettings.AutoSize = true;
            this.lbSettings.Location = new System.Drawing.Point(6, 0);
            this.lbSettings.Name = "lbSettings";
            this.lbSettings.Size = new System.Drawing.Size(45, 13);
            this.lbSettings.TabIndex = 0;
            // 
            // lbSettingsPan
            // 
            this.lbSettingsPan.Location = new System.Drawing.Point(54, 6);
            this.lbSettingsPan.Name = "lbTextSettingsPan";
            this.lbSettingsPan.Size = new System.Drawing.Size(350, 2);
            // 
            // chkEnableShadows
            // 
            this.chkEnableShadows.AutoSize = true;
            this.chkEnableShadows.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkEnableShadows.Location = new System.Drawing.Point(16, 20);
            this.chkEnableShadows.Name = "chkEnableShadows";
            this.chkEnableShadows.Size = new System.Drawing.Size(130, 18);
            this.chkEnableShadows.TabIndex = 2;
            // 
            // chkEnableGrid
            // 
            this.chkEnableGrid.AutoSize = true;
            this.chkEnableGrid.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkEnableGrid.Location = new System.Drawing.Point(16, 43);
            this.chkEnableGrid.Name = "chkEnableGrid";
            this.chkEnableGrid.Size = new System.Drawing.Size(130, 18);
            this.chkEnableGrid.TabIndex = 3;
            // 
            // chkEnableSnapGrid
            // 
            this.chkEnableSnapGrid.AutoSize = true;
            this.chkEnableSnapGrid.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkEnableSnapGrid.Location = new System.Drawing.Point(32, 97);
            this.chkEnableSnapGrid.Name = "chkEnableGridSnap";
            this.chkEnableSnapGrid.Size = new System.Drawing.Size(83, 18);
            this.chkEnableSnapGrid.TabIndex = 6;
            // 
            // lbGridSize
            // 
            this.lbGridSize.AutoSize = true;
            this.lbGridSize.Location = new System.Drawing.Point(32, 70);
            this.lbGridSize.Name = "lbGridSize";
            this.lbGridSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbGridSize.Size = new System.Drawing.Size(50, 13);
            this.lbGridSize.TabIndex = 4;
            // 
            // edGridSize
            // 
            this.edGridSize.Location = new System.Drawing.Point(130, 66);
            this.edGridSize.Name = "edGridSize";
            this.edGridSize.Size = new System.Drawing.Size(155, 22);
            this.edGridSize.Properties.EditMask = "d";
            this.edGridSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {new DevExpress.XtraEditors.Controls.EditorButton()});
            this.edGridSize.Properties.IsFloatValue = false;
            this.edGridSize.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.edGridSize.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.edGridSize.Properties.Increment = new decimal(new int[] {4, 0, 0, 0});
            this.edGridSize.Properties.MinValue = new decimal(new int[] {8, 0, 0, 0});
            this.edGridSize.Properties.MaxValue = new decimal(new int[] {200, 0, 0, 0});
            this.edGridSize.Properties.Style.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.edGridSize.TabIndex = 5;
            // 
            // chkEnableBackground
            // 
            this.chkEnableBackground.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkEnableBackground.Location = new System.Drawing.Point(16, 126);
            this.chkEnableBackground.Name = "chkEnableBackground";
            this.chkEnableBackground.AutoSize = true;
            this.chkEnableBackground.Size = new System.Drawing.Size(150, 18);
            this.chkEnableBackground.TabIndex = 7;
            // 
            // lbBackgroundColor
            // 
            this.lbBackgroundColor.Location = new System.Drawing.Point(32, 153);
            this.lbBackgroundColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbBackgroundColor.Name = "lbBackgroundColor";
            this.lbBackgroundColor.AutoSize = true;
            this.lbBackgroundColor.Size = new System.Drawing.Size(94, 13);
            this.lbBackgroundColor.TabIndex = 8;
            // 
            // cbBackgroundColor
            // 
            this.cbBackgroundColor.EditValue = System.Drawing.Color.Empty;
            this.cbBackgroundColor.Location = new System.Drawing.Point(130, 149);
            this.cbBackgroundColor.Name = "cbBackgroundColor";
            this.cbBackgroundColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbBackgroundColor.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.cbBackgroundColor.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.cbBackgroundColor.Size = new System.Drawing.Size(155, 18);
            this.cbBackgroundColor.TabIndex = 9;
            // 
            // btDefaults
            // 
            this.btDefaults.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btDefaults.Location = new System.Drawing.Point(204, 180);
            this.btDefaults.Name = "btDefaults";
            this.btDefaults.Size = new System.Drawing.Size(80, 23);
            this.btDefaults.TabIndex = 10;
            this.btDefaults.Click += new System.EventHandler(this.btDefaults_Click);
            // 
            // DiagramGeneralOptions
            // 
            this.Controls.Add(this.lbSettings);
            this.Controls.Add(this.lbSettingsPan);
            this.Controls.Add(this.cbBackgroundColor);
            this.Controls.Add(this.lbBackgroundColor);
            this.Controls.Add(this.chkEnableBackground);
            this.Controls.Add(this.edGridSize);
            this.Controls.Add(this.lbGridSize);
            this.Controls.Add(this.chkEnableSnapGrid);
            this.Controls.Add(this.chkEnableShadows);
            this.Controls.Add(this.chkEnableGrid);
            this.Controls.Add(this.btDefaults);
            this.Name = "DiagramGeneralOptions";
            ((System.ComponentModel.ISupportInitialize)(this.cbBackgroundColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edGridSize.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        void LocalizeForm()
        {
            this.btDefaults.Text = OptionsRes.DiagramGeneralOptions_btDefaultsText;
            this.chkEnableBackground.Text = OptionsRes.DiagramGeneralOptions_chkEnableBackgroundText;
            this.lbSettings.Text = OptionsRes.DiagramGeneralOptions_lbSettingsText;
            this.chkEnableGrid.Text = OptionsRes.DiagramGeneralOptions_chkEnableGridText;
            this.chkEnableShadows.Text = OptionsRes.DiagramGeneralOptions_chkEnableShadowsText;
            this.chkEnableSnapGrid.Text = OptionsRes.DiagramGeneralOptions_chkEnableGridSnapText;
            this.lbGridSize.Text = OptionsRes.DiagramGeneralOptions_lbGridSizeText;
            this.edGridSize.Text = OptionsRes.DiagramGeneralOptions_edGridSizeText;
            this.lbBackgroundColor.Text = OptionsRes.DiagramGeneralOptions_lbBackgroundColorText;
        }
        #endregion
    }
}
