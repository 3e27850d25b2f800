/*
 * Edits six pairs of data-editor grid colors on an options page. LoadToControls opens the
 * "DataEditor" option group for editing and copies its twelve colors into shadowValues. The style
 * combo picks a pair, and the two color editors change that pair inside shadowValues while tinting
 * a sample label. ApplyChanges copies the array back into the group and commits it, while
 * DiscardChanges closes the group without committing. LoadToControls has to run first, because
 * ApplyChanges writes into the group it stores and both methods finish the group it starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Devart.SytaTor.Utils;
using Devart.Shell; using Devart.Shell.Controls; using Devart.Shell.Utils;
using Devart.SytaTor.Vs;

namespace Devart.SytaTor
{
	public class DataEditorColorsOptions : BaseOptionsControl
	{
		private System.ComponentModel.IContainer components;


		/// <summary>
		/// Clearing shadowApplyChanges after setup lets AdjustControls run its layout pass once.
		/// </summary>
		public DataEditorColorsOptions()
		{
			InitializeComponent();
			Localize();
			shadowApplyChanges = false;
		}


		/// <summary>
		/// Designer components are released only on explicit disposal, and the base class then
		/// finishes its own cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Properties

		public override string HelpKeyword
		{
			get { return CommonHelpKeywords.OptionsDataEditorColors; }
		}

		#endregion Properties


		#region Overrides

		public override void LoadToControls()
		{
			// The returned group is what ApplyChanges later writes into, and it stays open until
			// ApplyChanges or DiscardChanges finishes it.
			dataEditorOptions = (DataEditorOptionGroup) ServiceManager.Options.StartEditGroup("DataEditor");

			// Each style takes two slots: back color at 2*i and fore color at 2*i+1, where i is
			// its combo index from FillCboItems. For example, the focused row is item 2, so it
			// uses slots 4 and 5.
			shadowValues[0] = dataEditorOptions.EvenRowBackColor;
			shadowValues[1] = dataEditorOptions.EvenRowForeColor;

			shadowValues[2] = dataEditorOptions.FocusedCellBackColor;
			shadowValues[3] = dataEditorOptions.FocusedCellForeColor;

			shadowValues[4] = dataEditorOptions.FocusedRowBackColor;
			shadowValues[5] = dataEditorOptions.FocusedRowForeColor;
			
			shadowValues[6] = dataEditorOptions.InactiveRowBackColor;
			shadowValues[7] = dataEditorOptions.InactiveRowForeColor;
			
			shadowValues[8] = dataEditorOptions.OddRowBackColor;
			shadowValues[9] = dataEditorOptions.OddRowForeColor;
			
			shadowValues[10] = dataEditorOptions.SelectedRowBackColor;
			shadowValues[11] = dataEditorOptions.SelectedRowForeColor;

			// Filling the combo selects item 0, and through edStyle_SelectedIndexChanged this
			// shows the even-row pair.
			FillCboItems();
		}


		public override void ApplyChanges()
		{
			dataEditorOptions.EvenRowBackColor = shadowValues[0];
			dataEditorOptions.EvenRowForeColor = shadowValues[1];

			dataEditorOptions.FocusedCellBackColor = shadowValues[2];
			dataEditorOptions.FocusedCellForeColor = shadowValues[3];

			dataEditorOptions.FocusedRowBackColor = shadowValues[4];
			dataEditorOptions.FocusedRowForeColor = shadowValues[5];

			dataEditorOptions.InactiveRowBackColor = shadowValues[6];
			dataEditorOptions.InactiveRowForeColor = shadowValues[7];

			dataEditorOptions.OddRowBackColor = shadowValues[8];
			dataEditorOptions.OddRowForeColor = shadowValues[9];

			dataEditorOptions.SelectedRowBackColor = shadowValues[10];
			dataEditorOptions.SelectedRowForeColor = shadowValues[11];

			// Passing true commits the colors just copied into the group.
			ServiceManager.Options.FinishEditGroup("DataEditor", true);
		}


		public override void DiscardChanges()
		{
			base.DiscardChanges();
			// Passing false ends the edit session opened in LoadToControls without committing it.
			ServiceManager.Options.FinishEditGroup("DataEditor", false);
		}


		protected override void AdjustControls()
		{
			// The layout pass runs only inside Visual Studio and only once per instance, because
			// the last line sets shadowApplyChanges.
			if (ServiceManager.Shell.IdeType != IdeType.Microsoft_VisualStudio || shadowApplyChanges)
				return;

			// Each side has a 16-pixel margin. For a 400-wide page, w = 368, each editor is
			// (368-16)/2 = 176 wide, and the right column starts at 400-16-176 = 208, so both
			// columns end 16 pixels from the page edges.
			Size size = DefaultPageSize;
			int w = size.Width - 2 * 16;
			edStyle.Left = edBackColor.Left = lbBackColor.Left = lbStyle.Left = 16;
			edStyle.Width = edBackColor.Width = edForeColor.Width = (w - 16)/2;
			lbForeColor.Left = edForeColor.Left = (DefaultPageSize.Width - 16 - edForeColor.Width);

			lbSampleText.Left = lbItemSample.Left = 16;
			lbItemSample.Width = w;

			shadowApplyChanges = true;
		}


		#endregion Overrides


		#region Private Methods

		private void FillCboItems()
		{
			edStyle.Properties.Items.Add(SR.DataEditorColorsOptions_EvenRows);
			edStyle.Properties.Items.Add(SR.DataEditorColorsOptions_FocusedCell);
			edStyle.Properties.Items.Add(SR.DataEditorColorsOptions_FocusedRow);
			edStyle.Properties.Items.Add(SR.DataEditorColorsOptions_InactiveSelectedRow);
			edStyle.Properties.Items.Add(SR.DataEditorColorsOptions_OddRows);
			edStyle.Properties.Items.Add(SR.DataEditorColorsOptions_SelectedRow);
			// Setting the index raises SelectedIndexChanged, which loads the first pair into the
			// editors.
			edStyle.SelectedIndex = 0;
		}

		#endregion Private Methods


		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label17 = new System.Windows.Forms.Label();
			this.label18 = new LineControl();
			this.edStyle = new DevExpress.XtraEditors.ComboBoxEdit();
			this.lbStyle = new System.Windows.Forms.Label();
			this.edBackColor = new DevExpress.XtraEditors.ColorEdit();
			this.lbBackColor = new System.Windows.Forms.Label();
			this.edForeColor = new DevExpress.XtraEditors.ColorEdit();
			this.lbForeColor = new System.Windows.Forms.Label();
			this.lbItemSample = new System.Windows.Forms.Label();
			this.lbSampleText = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.edStyle.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edBackColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edForeColor.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label17.Location = new System.Drawing.Point(8, 0);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(45, 13);
			this.label17.TabIndex = 15;
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(52, 6);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(352, 2);
			// 
			// edStyle
			// 
			this.edStyle.Location = new System.Drawing.Point(16, 40);
			this.edStyle.Name = "edStyle";
			this.edStyle.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
			this.edStyle.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.edStyle.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
			this.edStyle.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.edStyle.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.edStyle.Size = new System.Drawing.Size(180, 20);
			this.edStyle.TabIndex = 1;
			this.edStyle.SelectedIndexChanged += new System.EventHandler(this.edStyle_SelectedIndexChanged);
			// 
			// lbStyle
			// 
			this.lbStyle.AutoSize = true;
			this.lbStyle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbStyle.Location = new System.Drawing.Point(16, 22);
			this.lbStyle.Name = "lbStyle";
			this.lbStyle.Size = new System.Drawing.Size(66, 13);
			this.lbStyle.TabIndex = 0;
			// 
			// edBackColor
			// 
			this.edBackColor.EditValue = System.Drawing.Color.Empty;
			this.edBackColor.Location = new System.Drawing.Point(16, 88);
			this.edBackColor.Name = "edBackColor";
			this.edBackColor.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
			this.edBackColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.edBackColor.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
			this.edBackColor.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.edBackColor.Size = new System.Drawing.Size(180, 20);
			this.edBackColor.TabIndex = 3;
			this.edBackColor.EditValueChanged += new System.EventHandler(this.edBackColor_EditValueChanged);
			// 
			// lbBackColor
			// 
			this.lbBackColor.AutoSize = true;
			this.lbBackColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbBackColor.Location = new System.Drawing.Point(16, 70);
			this.lbBackColor.Name = "lbBackColor";
			this.lbBackColor.Size = new System.Drawing.Size(90, 13);
			this.lbBackColor.TabIndex = 2;
			// 
			// edForeColor
			// 
			this.edForeColor.EditValue = System.Drawing.Color.Empty;
			this.edForeColor.Location = new System.Drawing.Point(212, 88);
			this.edForeColor.Name = "edForeColor";
			this.edForeColor.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
			this.edForeColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.edForeColor.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
			this.edForeColor.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.edForeColor.Size = new System.Drawing.Size(180, 20);
			this.edForeColor.TabIndex = 5;
			this.edForeColor.EditValueChanged += new System.EventHandler(this.edForeColor_EditValueChanged);
			// 
			// lbForeColor
			// 
			this.lbForeColor.AutoSize = true;
			this.lbForeColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbForeColor.Location = new System.Drawing.Point(212, 70);
			this.lbForeColor.Name = "lbForeColor";
			this.lbForeColor.Size = new System.Drawing.Size(84, 13);
			this.lbForeColor.TabIndex = 4;
			// 
			// lbItemSample
			// 
			this.lbItemSample.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbItemSample.Location = new System.Drawing.Point(16, 152);
			this.lbItemSample.Name = "lbItemSample";
			this.lbItemSample.Size = new System.Drawing.Size(376, 48);
			this.lbItemSample.TabIndex = 7;
			this.lbItemSample.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbSampleText
			// 
			this.lbSampleText.AutoSize = true;
			this.lbSampleText.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbSampleText.Location = new System.Drawing.Point(16, 134);
			this.lbSampleText.Name = "lbSampleText";
			this.lbSampleText.Size = new System.Drawing.Size(45, 13);
			this.lbSampleText.TabIndex = 6;
			// 
			// DataEditorColorsOptions
			// 
			this.Controls.Add(this.label17);
			this.Controls.Add(this.label18);
			this.Controls.Add(this.edStyle);
			this.Controls.Add(this.lbStyle);
			this.Controls.Add(this.edBackColor);
			this.Controls.Add(this.lbBackColor);
			this.Controls.Add(this.edForeColor);
			this.Controls.Add(this.lbForeColor);
			this.Controls.Add(this.lbItemSample);
			this.Controls.Add(this.lbSampleText);
			this.Name = "DataEditorColorsOptions";
			((System.ComponentModel.ISupportInitialize)(this.edStyle.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edBackColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edForeColor.Properties)).EndInit();
			this.ResumeLayout(false);

		}


		/// <summary>
		/// Visible texts come from resources, so the designer leaves these labels blank.
		/// </summary>
		private void Localize()
		{
			label17.Text = OptionsRes.DataEditorColorsOptions_label17Text;
			lbStyle.Text = OptionsRes.DataEditorColorsOptions_lbStyleText;
			lbBackColor.Text = OptionsRes.DataEditorColorsOptions_lbBackColorText;
			lbForeColor.Text = OptionsRes.DataEditorColorsOptions_lbForeColorText;
			lbItemSample.Text = OptionsRes.DataEditorColorsOptions_lbItemSampleText;
			lbSampleText.Text = OptionsRes.DataEditorColorsOptions_lbSampleTextText;
		}


		#endregion

		#region Localized Controls

		private System.Windows.Forms.Label label17;
		private LineControl label18;
		private DevExpress.XtraEditors.ComboBoxEdit edStyle;
		private System.Windows.Forms.Label lbStyle;
		private DevExpress.XtraEditors.ColorEdit edBackColor;
		private System.Windows.Forms.Label lbBackColor;
		private DevExpress.XtraEditors.ColorEdit edForeColor;
		private System.Windows.Forms.Label lbForeColor;
		private System.Windows.Forms.Label lbItemSample;
		private System.Windows.Forms.Label lbSampleText;

		#endregion Localized Controls


		#region Event Handlers

		/// <summary>
		/// Stores the chosen back color in the even slot of the selected style's pair and previews
		/// it on the sample. Switching styles also passes through here, so the sample follows the
		/// selection.
		/// </summary>
		private void edBackColor_EditValueChanged(object sender, EventArgs e)
		{
			shadowValues[edStyle.SelectedIndex * 2] = edBackColor.Color;
			lbItemSample.BackColor = edBackColor.Color;
		}


		/// <summary>
		/// Puts the stored pair into the editors. Their EditValueChanged handlers then write the
		/// same values back and refresh the sample.
		/// </summary>
		private void edStyle_SelectedIndexChanged(object sender, EventArgs e)
		{
			edBackColor.EditValue = shadowValues[edStyle.SelectedIndex * 2];
			edForeColor.EditValue = shadowValues[edStyle.SelectedIndex * 2 + 1];
		}


		/// <summary>
		/// Fore-color counterpart of edBackColor_EditValueChanged, writing to the odd slot of the
		/// selected pair.
		/// </summary>
		private void edForeColor_EditValueChanged(object sender, EventArgs e)
		{
			shadowValues[edStyle.SelectedIndex * 2 + 1] = edForeColor.Color;
			lbItemSample.ForeColor = edForeColor.Color;
		}

		#endregion Event Handlers


		#region Private Variables

		/// <summary>
		/// Twelve working colors, one back/fore pair per combo item. They are edited in place and
		/// reach the option group only through ApplyChanges.
		/// </summary>
		Color[] shadowValues = new Color[12] {Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty };
		/// <summary>
		/// Starts true so AdjustControls does nothing until the constructor clears it, and becomes
		/// true again after the first layout pass.
		/// </summary>
		bool shadowApplyChanges = true;
		/// <summary>
		/// Option group opened by LoadToControls, which is null until that method runs.
		/// </summary>
		DataEditorOptionGroup dataEditorOptions;

		#endregion Private Variables

	}
}
