/*
 * Options page that copies the "DataEditor" option group into checkboxes and a page-size text box,
 * then copies the control values back. LoadToControls opens the group with StartEditGroup and
 * keeps it in the options field. ApplyChanges writes the control values into that same object and
 * closes the edit with FinishEditGroup(true); DiscardChanges closes it with false and copies
 * nothing. LoadToControls must run first, because options is assigned nowhere else.
 * ValidateControls checks only the page-size text, and the redirect checkbox keeps the activate
 * checkbox enabled only while it is checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Devart.SytaTor.Utils;
using Devart.Shell; using Devart.Shell.Controls; using Devart.Shell.Utils;

namespace Devart.SytaTor
{
	/// <summary>
	/// Overrides BaseOptionsControl's load, apply, discard, validate and help-keyword members, and
	/// builds its layout in code in InitComponent.
	/// </summary>
	public class DataEditorGeneralOptions : BaseOptionsControl
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lbSettings;
		private System.Windows.Forms.CheckBox chkShowDataView;
		private System.Windows.Forms.CheckBox chkRedirectData;
        private System.Windows.Forms.CheckBox chkActivateData;
        private LineControl lbSettingsPan;
		private System.Windows.Forms.CheckBox chkShowTableDataView;
		private System.Windows.Forms.CheckBox chkCachedMode;
		private System.Windows.Forms.CheckBox chkAutoSearchMode;
        private System.Windows.Forms.CheckBox chkUsePaginalMode;
		private System.Windows.Forms.TextBox edPageSize;
		private System.Windows.Forms.Label lbPageSize;
		private LineControl lbDataViewPan;
		private System.Windows.Forms.Label lbDataView;
		private System.Windows.Forms.CheckBox chkBestFitColumns;
        /// <summary>
        /// The edit copy returned by StartEditGroup; it stays null until LoadToControls runs, so
        /// ApplyChanges before that call throws NullReferenceException.
        /// </summary>
        private DataEditorOptionGroup options;

		public DataEditorGeneralOptions() 
		{
            // Controls must exist before InitResString sets their Text; if the order were
            // reversed, each assignment there would dereference a null field.
            InitComponent();
			InitResString();
        }

		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on explicit disposal; the finalizer path
			// (disposing false) goes straight to the base class.
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
        }

        public override string HelpKeyword
        {
            get
            { return CommonHelpKeywords.OptionsDataEditorGeneral; }
        }

		public override void LoadToControls()
		{
			// The cast assumes the group registered as "DataEditor" is a DataEditorOptionGroup;
			// any other type throws InvalidCastException here.
			options						= (DataEditorOptionGroup)ServiceManager.Options.StartEditGroup("DataEditor");
			chkShowDataView.Checked		= options.ShowDataView;   
			chkShowTableDataView.Checked= options.ShowTableDataView;
			chkAutoSearchMode.Checked	= options.DefaultAutoSearchMode;
			chkCachedMode.Checked		= options.DefaultCachedUpdates;
			chkRedirectData.Checked		= options.RedirectToDataWindow;
            // Set explicitly because assigning Checked raises CheckedChanged only when the value
            // changes: if the box is already unchecked and the option is false,
            // RedirectData_CheckedChanged never runs and the enabled state would be left as it
            // was.
            chkActivateData.Enabled     = chkRedirectData.Checked;
			// The stored value is shown even while the box is disabled, and ApplyChanges writes it
			// back unchanged in that case.
			chkActivateData.Checked		= options.ActivateDataWindow;
			chkUsePaginalMode.Checked	= options.DefaultPaginalMode;
			// The page length is shown as plain integer text, so 100 becomes "100"; whatever the
			// user types here is what ValidateControls checks.
			edPageSize.Text				= options.DefaultPageLength.ToString();
			chkBestFitColumns.Checked	= options.BestFitColumns;
		}

		public override void ApplyChanges()
		{
			options.ShowDataView			= chkShowDataView.Checked;	
			options.ShowTableDataView		= chkShowTableDataView.Checked;
			options.DefaultCachedUpdates	= chkCachedMode.Checked;	
			options.DefaultAutoSearchMode	= chkAutoSearchMode.Checked;
			options.RedirectToDataWindow	= chkRedirectData.Checked;
			options.ActivateDataWindow		= chkActivateData.Checked;
			options.DefaultPaginalMode		= chkUsePaginalMode.Checked;
			// Text such as "250" becomes 250; Convert.ToInt32 throws FormatException or
			// OverflowException for text that ValidateControls would also reject.
			options.DefaultPageLength		= Convert.ToInt32(edPageSize.Text); 
			options.BestFitColumns			= chkBestFitColumns.Checked;
			// Runs after every field has been copied, so the group holds the new values when its
			// edit is finished with true.
			ServiceManager.Options.FinishEditGroup("DataEditor", true);
		}

		public override void DiscardChanges()
		{
			// Base cleanup runs first; then the edit opened in LoadToControls is closed with
			// false, and no control value reaches the group.
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup("DataEditor", false);		
		}

		/// <summary>
		/// Accepts only text that parses as a non-negative number within the signed 32-bit range. For example, "100" passes,
		/// while "-5", "" and "abc" fail. Any parse error is replaced by a single exception
		/// carrying the SR.InvalidPageSize message.
		/// </summary>
		public override bool ValidateControls()
		{
			try{
				// The outer ToInt32 rejects values that fit 32 unsigned bits but not signed ones:
				// "3000000000" parses as a uint and then overflows here. "0" passes both steps.
				Convert.ToInt32(Convert.ToUInt32(edPageSize.Text));
			} catch{
				throw new Exception(SR.InvalidPageSize);
			}
			// Failure is reported only by throwing, so this method never returns false.
			return true;
		}

		private void InitComponent()
		{
            this.lbSettings = new System.Windows.Forms.Label();
            this.chkShowDataView = new System.Windows.Forms.CheckBox();
            this.chkRedirectData = new System.Windows.Forms.CheckBox();
            this.chkActivateData = new System.Windows.Forms.CheckBox();
            this.lbSettingsPan = new LineControl();
            this.chkShowTableDataView = new System.Windows.Forms.CheckBox();
            this.chkBestFitColumns = new System.Windows.Forms.CheckBox();
            this.chkAutoSearchMode = new System.Windows.Forms.CheckBox();
            this.chkCachedMode = new System.Windows.Forms.CheckBox();
            this.chkUsePaginalMode = new System.Windows.Forms.CheckBox();
            this.edPageSize = new System.Windows.Forms.TextBox();
            this.lbPageSize = new System.Windows.Forms.Label();
            this.lbDataViewPan = new LineControl();
            this.lbDataView = new System.Windows.Forms.Label();
            // Layout is suspended while every control is configured and is resumed with false, so
            // no layout pass runs at this point; all positions are fixed Location values.
            this.SuspendLayout();
            // 
            // lbSettings
            // 
            this.lbSettings.AutoSize = true;
            this.lbSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbSettings.Location = new System.Drawing.Point(8, 0);
            this.lbSettings.Name = "lbSettings";
            // A zero width with AutoSize set; the label takes its real size once InitResString
            // gives it text.
            this.lbSettings.Size = new System.Drawing.Size(0, 16);
            this.lbSettings.TabIndex = 2;
            // 
            // chkShowDataView
            // 
            this.chkShowDataView.AutoSize = true;
            this.chkShowDataView.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkShowDataView.Location = new System.Drawing.Point(16, 24);
            this.chkShowDataView.Name = "chkShowDataView";
            this.chkShowDataView.TabIndex = 3;
            // 
            // chkRedirectData
            // 
            this.chkRedirectData.AutoSize = true;
            this.chkRedirectData.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkRedirectData.Location = new System.Drawing.Point(16, 66);
            this.chkRedirectData.Name = "chkRedirectData";
            this.chkRedirectData.TabIndex = 5;
            // This handler keeps chkActivateData's enabled state tied to this box while the page
            // is open; LoadToControls sets the same state once at load time.
            this.chkRedirectData.CheckedChanged += new System.EventHandler(this.RedirectData_CheckedChanged);
            // 
            // chkActivateData
            // 
            this.chkActivateData.AutoSize = true;
            this.chkActivateData.FlatStyle = System.Windows.Forms.FlatStyle.System;
            // Indented 16 pixels further than chkRedirectData (x=32 against 16), the box it
            // depends on.
            this.chkActivateData.Location = new System.Drawing.Point(32, 87);
            this.chkActivateData.Name = "chkActivateData";
            this.chkActivateData.TabIndex = 6;
            // 
            // lbSettingsPan
            // 
            this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
            this.lbSettingsPan.Name = "lbSettingsPan";
            this.lbSettingsPan.Size = new System.Drawing.Size(352, 2);
            // 
            // chkShowTableDataView
            // 
            this.chkShowTableDataView.AutoSize = true;
            this.chkShowTableDataView.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkShowTableDataView.Location = new System.Drawing.Point(16, 45);
            this.chkShowTableDataView.Name = "chkShowTableDataView";
            this.chkShowTableDataView.TabIndex = 4;
            // 
            // chkBestFitColumns
            // 
            this.chkBestFitColumns.AutoSize = true;
            this.chkBestFitColumns.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkBestFitColumns.Location = new System.Drawing.Point(16, 108);
            this.chkBestFitColumns.Name = "chkBestFitColumns";
            this.chkBestFitColumns.TabIndex = 7;
            // 
            // chkCachedMode
            // 
            this.chkCachedMode.AutoSize = true;
            this.chkCachedMode.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkCachedMode.Location = new System.Drawing.Point(16, 165);
            this.chkCachedMode.Name = "chkCachedMode";
            this.chkCachedMode.TabIndex = 9;
            // 
            // chkAutoSearchMode
            // 
            this.chkAutoSearchMode.AutoSize = true;
            this.chkAutoSearchMode.FlatStyle = System.Windows.Forms.FlatStyle.System;
            // Placed at y=240, below the page-size row, with TabIndex 13, so tabbing reaches it
            // after edPageSize (12).
            this.chkAutoSearchMode.Location = new System.Drawing.Point(16, 240);
            this.chkAutoSearchMode.Name = "chkAutoSearchMode";
            this.chkAutoSearchMode.TabIndex = 13;
            // 
            // chkUsePaginalMode
            // 
            this.chkUsePaginalMode.AutoSize = true;
            this.chkUsePaginalMode.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkUsePaginalMode.Location = new System.Drawing.Point(16, 186);
            this.chkUsePaginalMode.Name = "chkUsePaginalMode";
            this.chkUsePaginalMode.TabIndex = 10;
            // 
            // edPageSize
            // 
            this.edPageSize.Location = new System.Drawing.Point(144, 213);
            this.edPageSize.Name = "edPageSize";
            this.edPageSize.Size = new System.Drawing.Size(72, 20);
            this.edPageSize.TabIndex = 12;
            this.edPageSize.Text = "";
            // 
            // lbPageSize
            // 
            this.lbPageSize.AutoSize = true;
            this.lbPageSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbPageSize.Location = new System.Drawing.Point(32, 217);
            this.lbPageSize.Name = "lbPageSize";
            this.lbPageSize.Size = new System.Drawing.Size(0, 16);
            this.lbPageSize.TabIndex = 11;
            // 
            // lbDataViewPan
            // 
            this.lbDataViewPan.Location = new System.Drawing.Point(52, 147);
            this.lbDataViewPan.Name = "lbDataViewPan";
            this.lbDataViewPan.Size = new System.Drawing.Size(352, 2);
            // 
            // lbDataView
            // 
            this.lbDataView.AutoSize = true;
            this.lbDataView.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbDataView.Location = new System.Drawing.Point(8, 141);
            this.lbDataView.Name = "lbDataView";
            this.lbDataView.Size = new System.Drawing.Size(0, 16);
            this.lbDataView.TabIndex = 22;
            // 
            // DataEditorGeneralOptions
            // 
            this.Controls.Add(this.lbDataView);
            this.Controls.Add(this.lbDataViewPan);
            this.Controls.Add(this.chkCachedMode);
            this.Controls.Add(this.chkAutoSearchMode);
            this.Controls.Add(this.chkUsePaginalMode);
            this.Controls.Add(this.edPageSize);
            this.Controls.Add(this.lbPageSize);
            this.Controls.Add(this.chkShowTableDataView);
            this.Controls.Add(this.lbSettings);
            this.Controls.Add(this.chkShowDataView);
            this.Controls.Add(this.chkRedirectData);
            this.Controls.Add(this.chkActivateData);
            this.Controls.Add(this.lbSettingsPan);
            this.Controls.Add(this.chkBestFitColumns);
            this.Name = "DataEditorGeneralOptions";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Fills each caption from OptionsRes strings; every control it touches must already exist,
        /// which the constructor's call order ensures.
        /// </summary>
        void InitResString()
        {
            lbDataView.Text = OptionsRes.DataEditorGeneralOptions_lbDataViewText;
            chkShowTableDataView.Text = OptionsRes.DataEditorGeneralOptions_chkShowTableDataViewText;
            lbSettings.Text = OptionsRes.DataEditorGeneralOptions_lbSettingsText;
            chkShowDataView.Text = OptionsRes.DataEditorGeneralOptions_chkShowDataViewText;
            chkRedirectData.Text = OptionsRes.DataEditorGeneralOptions_chkRedirectDataText;
            chkActivateData.Text = OptionsRes.DataEditorGeneralOptions_chkActivateDataText;
            chkCachedMode.Text = OptionsRes.DataEditorGeneralOptions_chkCachedModeText;
            chkAutoSearchMode.Text = OptionsRes.DataEditorGeneralOptions_chkAutoSearchModeText;
            chkUsePaginalMode.Text = OptionsRes.DataEditorGeneralOptions_chkUsePaginalModeText;
            lbPageSize.Text = OptionsRes.DataEditorGeneralOptions_lbPageSizeText;
            chkBestFitColumns.Text = OptionsRes.DataEditorGeneralOptions_chkBestFitColumnsText;
        }

		#region Event Handlers
		/// <summary>
		/// Enables chkActivateData only while chkRedirectData is checked; unchecking leaves its
		/// Checked value as it was.
		/// </summary>
		private void RedirectData_CheckedChanged(object sender, System.EventArgs e)
		{
			chkActivateData.Enabled = chkRedirectData.Checked;
		}
		#endregion
	}
}
