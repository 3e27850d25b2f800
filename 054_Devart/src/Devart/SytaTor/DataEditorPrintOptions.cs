/*
 * Binds five print settings of the "DataEditor" option group to check boxes. LoadToControls opens
 * the group for editing and copies its flags into the boxes. ApplyChanges copies the boxes back,
 * runs the base apply and commits the group, while DiscardChanges finishes it without committing.
 * The header, footer and selected-cards boxes are hidden, and neither the load nor the apply
 * method reads or writes them.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.Vs;
using Devart.SytaTor.Utils;
using Devart.Shell; using Devart.Shell.Controls; using Devart.Shell.Utils;
using System.Drawing;

namespace Devart.SytaTor { public class DataEditorPrintOptions : BaseOptionsControl
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Texts are assigned from resources after the designer has built the controls.
		/// </summary>
		public DataEditorPrintOptions()
		{
			InitializeComponent();
			Localize();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Properties

		public override string HelpKeyword
		{
			get { return CommonHelpKeywords.OptionsDataEditorPrint; }
		}

		#endregion Properties

		#region Overrides

		public override void LoadToControls()
		{
			// The group stays open until ApplyChanges or DiscardChanges finishes it, so one of
			// them must follow this call.
			this.dataEditorOptions = (DataEditorOptionGroup) ServiceManager.Options.StartEditGroup("DataEditor");
			chkAutoWidth.Checked = this.dataEditorOptions.AutoWidth;
			chkPrintHorLines.Checked = this.dataEditorOptions.PrintHorizontalLines;
			chkPrintVertLines.Checked = this.dataEditorOptions.PrintVerticalLines;
			chkPrintEmptyFileds.Checked = this.dataEditorOptions.PrintEmptyFields;
			chkPrintCaptions.Checked = this.dataEditorOptions.PrintCardCaptions;

			// Base loading runs only after the check boxes hold the group's values.
			base.LoadToControls();
		}

		public override void ApplyChanges()
		{
			// Box states are written into the group before the base apply runs and before the
			// group is committed.
			dataEditorOptions.AutoWidth = chkAutoWidth.Checked;
			dataEditorOptions.PrintHorizontalLines = chkPrintHorLines.Checked;
			dataEditorOptions.PrintVerticalLines = chkPrintVertLines.Checked;
			dataEditorOptions.PrintEmptyFields = chkPrintEmptyFileds.Checked;
			dataEditorOptions.PrintCardCaptions = chkPrintCaptions.Checked;
			base.ApplyChanges();
			// Passing true commits the flags just copied into the group.
			ServiceManager.Options.FinishEditGroup("DataEditor", true);
		}

		public override void DiscardChanges()
		{
			base.DiscardChanges();
			// Passing false ends the edit session without committing the group.
			ServiceManager.Options.FinishEditGroup("DataEditor", false);
		}

		#endregion Overrides

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label17 = new System.Windows.Forms.Label();
			this.label18 = new LineControl();
			this.chkPrintHeader = new System.Windows.Forms.CheckBox();
			this.chkPrintFooter = new System.Windows.Forms.CheckBox();
			this.chkPrintHorLines = new System.Windows.Forms.CheckBox();
			this.chkPrintVertLines = new System.Windows.Forms.CheckBox();
			this.chkAutoWidth = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new LineControl();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new LineControl();
			this.chkPrintSelectedCards = new System.Windows.Forms.CheckBox();
			this.chkPrintEmptyFileds = new System.Windows.Forms.CheckBox();
			this.chkPrintCaptions = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label17.Location = new System.Drawing.Point(8, 46);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(0, 16);
			this.label17.TabIndex = 15;
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(52, 52);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(352, 2);
			// 
			// chkPrintHeader
			// 
			this.chkPrintHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkPrintHeader.Location = new System.Drawing.Point(16, 65);
			this.chkPrintHeader.Name = "chkPrintHeader";
			this.chkPrintHeader.TabIndex = 17;
			this.chkPrintHeader.Visible = false;
			// 
			// chkPrintFooter
			// 
			this.chkPrintFooter.AutoSize = true;
			this.chkPrintFooter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkPrintFooter.Location = new System.Drawing.Point(16, 86);
			this.chkPrintFooter.Name = "chkPrintFooter";
			this.chkPrintFooter.TabIndex = 18;
			this.chkPrintFooter.Visible = false;
			// 
			// chkPrintHorLines
			// 
			this.chkPrintHorLines.AutoSize = true;
			this.chkPrintHorLines.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkPrintHorLines.Location = new System.Drawing.Point(16, 65);
			this.chkPrintHorLines.Name = "chkPrintHorLines";
			this.chkPrintHorLines.TabIndex = 19;
			// 
			// chkPrintVertLines
			// 
			this.chkPrintVertLines.AutoSize = true;
			this.chkPrintVertLines.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkPrintVertLines.Location = new System.Drawing.Point(16, 86);
			this.chkPrintVertLines.Name = "chkPrintVertLines";
			this.chkPrintVertLines.TabIndex = 20;
			// 
			// chkAutoWidth
			// 
			this.chkAutoWidth.AutoSize = true;
			this.chkAutoWidth.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAutoWidth.Location = new System.Drawing.Point(16, 21);
			this.chkAutoWidth.Name = "chkAutoWidth";
			this.chkAutoWidth.TabIndex = 14;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(0, 16);
			this.label1.TabIndex = 22;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(52, 6);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(352, 2);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(8, 112);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(0, 16);
			this.label3.TabIndex = 24;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(52, 117);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(352, 2);
			// 
			// chkPrintSelectedCards
			// 
			this.chkPrintSelectedCards.AutoSize = true;
			this.chkPrintSelectedCards.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkPrintSelectedCards.Location = new System.Drawing.Point(16, 174);
			this.chkPrintSelectedCards.Name = "chkPrintSelectedCards";
			this.chkPrintSelectedCards.TabIndex = 28;
			this.chkPrintSelectedCards.Visible = false;
			// 
			// chkPrintEmptyFileds
			// 
			this.chkPrintEmptyFileds.AutoSize = true;
			this.chkPrintEmptyFileds.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkPrintEmptyFileds.Location = new System.Drawing.Point(16, 153);
			this.chkPrintEmptyFileds.Name = "chkPrintEmptyFileds";
			this.chkPrintEmptyFileds.TabIndex = 27;
			// 
			// chkPrintCaptions
			// 
			this.chkPrintCaptions.AutoSize = true;
			this.chkPrintCaptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkPrintCaptions.Location = new System.Drawing.Point(16, 132);
			this.chkPrintCaptions.Name = "chkPrintCaptions";
			this.chkPrintCaptions.TabIndex = 26;
			// 
			// DataEditorPrintOptions
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.chkPrintSelectedCards,
																		  this.chkPrintEmptyFileds,
																		  this.chkPrintCaptions,
																		  this.label3,
																		  this.label4,
																		  this.label1,
																		  this.label2,
																		  this.chkAutoWidth,
																		  this.chkPrintVertLines,
																		  this.chkPrintHorLines,
																		  this.chkPrintFooter,
																		  this.chkPrintHeader,
																		  this.label17,
																		  this.label18});
			this.Name = "DataEditorPrintOptions";
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Only the labels and check boxes get texts here, and the line controls get none.
		/// </summary>
		private void Localize()
		{
			label17.Text = OptionsRes.DataEditorPrintOptions_label17Text;
			chkPrintHeader.Text = OptionsRes.DataEditorPrintOptions_chkPrintHeaderText;
			chkPrintFooter.Text = OptionsRes.DataEditorPrintOptions_chkPrintFooterText;
			chkPrintHorLines.Text = OptionsRes.DataEditorPrintOptions_chkPrintHorLinesText;
			chkPrintVertLines.Text = OptionsRes.DataEditorPrintOptions_chkPrintVertLinesText;
			chkAutoWidth.Text = OptionsRes.DataEditorPrintOptions_chkAutoWidthText;
			label1.Text = OptionsRes.DataEditorPrintOptions_label1Text;
			label3.Text = OptionsRes.DataEditorPrintOptions_label3Text;
			chkPrintSelectedCards.Text = OptionsRes.DataEditorPrintOptions_chkPrintSelectedCardsText;
			chkPrintEmptyFileds.Text = OptionsRes.DataEditorPrintOptions_chkPrintEmptyFiledsText;
			chkPrintCaptions.Text = OptionsRes.DataEditorPrintOptions_chkPrintCaptionsText;
		}
		#region Localized Controls
		private System.Windows.Forms.Label label17;
		private LineControl label18;
		/// <summary>
		/// This box is hidden in the designer, and no option is bound to it by LoadToControls or
		/// ApplyChanges.
		/// </summary>
		private System.Windows.Forms.CheckBox chkPrintHeader;
		private System.Windows.Forms.CheckBox chkPrintFooter;
		private System.Windows.Forms.CheckBox chkPrintHorLines;
		private System.Windows.Forms.CheckBox chkPrintVertLines;
		private System.Windows.Forms.CheckBox chkAutoWidth;
		private System.Windows.Forms.Label label1;
		private LineControl label2;
		private System.Windows.Forms.Label label3;
		private LineControl label4;
		/// <summary>
		/// Hidden and unbound like the header and footer boxes.
		/// </summary>
		private System.Windows.Forms.CheckBox chkPrintSelectedCards;
		private System.Windows.Forms.CheckBox chkPrintEmptyFileds;
		private System.Windows.Forms.CheckBox chkPrintCaptions;
		#endregion Localized Controls
		#region Private Variables
		/// <summary>
		/// Group opened by LoadToControls and written by ApplyChanges.
		/// </summary>
		private DataEditorOptionGroup dataEditorOptions;
		#endregion Private Variables
}}
