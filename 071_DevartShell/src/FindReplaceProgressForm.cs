/*
 * Displays a modal dialog that lists the settings of a find/replace run and the name of the
 * document being processed, with a Cancel button. Show copies the parameters into the value labels
 * and then blocks in ShowDialog. While it is open, SetMessage updates the current-document line.
 * Subscribers to Cancel are attached straight to the button's Click.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Helpers;

namespace Devart.Shell
{
	class FindReplaceProgressForm : Form
	{
		private IContainer components;

		private TableLayoutPanel pnOptions;
		private DevExpress.XtraEditors.LabelControl lbFindWhat;
		private DevExpress.XtraEditors.LabelControl lbReplaceWith;
		private DevExpress.XtraEditors.LabelControl lbLookIn;
		private DevExpress.XtraEditors.LabelControl lbFileTypes;
		private DevExpress.XtraEditors.LabelControl lbOptions;
		private DevExpress.XtraEditors.LabelControl lbCurrentFile;
		private DevExpress.XtraEditors.LabelControl lbCurrentFileValue;
		private DevExpress.XtraEditors.SimpleButton btCancel;

		private DevExpress.XtraEditors.LabelControl lbFindWhatValue;
		private DevExpress.XtraEditors.LabelControl lbReplaceWithValue;
		private DevExpress.XtraEditors.LabelControl lbLookInValue;
		private DevExpress.XtraEditors.LabelControl lbFileTypesValue;
		private DevExpress.XtraEditors.LabelControl lbOptionsValue;

		public FindReplaceProgressForm()
		{
			InitializeComponent();

			// Must follow InitializeComponent, since the labels must exist first; it replaces the
			// designer's literal captions with resource strings.
			InitializeStrings();
		}

		public void SetMessage(string message)
		{
			// The label spans both columns and auto-sizes vertically, so a long path wraps instead
			// of being clipped.
			lbCurrentFileValue.Text = message;
		}

		public DialogResult Show(FindReplaceParameters parameters)
		{
			LoadControls(parameters);

			// The caller gets control back only after the dialog closes, so SetMessage must be
			// called from code running while the dialog is shown.
			return ShowDialog();
		}

		private void LoadControls(FindReplaceParameters parameters)
		{
			lbFindWhatValue.Text = parameters.Pattern;
			lbReplaceWithValue.Text = parameters.ReplacePattern;
			lbLookInValue.Text = parameters.LookInPlaceText;
			lbFileTypesValue.Text = parameters.FileMask;
			lbOptionsValue.Text = parameters.GetOptionsText();
		}

		/// <summary>
		/// The handler is attached to the button itself, so the sender it receives is the button,
		/// not this form.
		/// </summary>
		public event System.EventHandler Cancel
		{
			add
			{
				btCancel.Click += value;
			}
			remove
			{
				btCancel.Click -= value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.pnOptions = new System.Windows.Forms.TableLayoutPanel();
			this.lbFindWhat = new DevExpress.XtraEditors.LabelControl();
			this.lbReplaceWith = new DevExpress.XtraEditors.LabelControl();
			this.lbLookIn = new DevExpress.XtraEditors.LabelControl();
			this.lbFileTypes = new DevExpress.XtraEditors.LabelControl();
			this.lbOptions = new DevExpress.XtraEditors.LabelControl();
			this.lbCurrentFile = new DevExpress.XtraEditors.LabelControl();
			this.lbCurrentFileValue = new DevExpress.XtraEditors.LabelControl();
			this.btCancel = new DevExpress.XtraEditors.SimpleButton();
			this.lbFindWhatValue = new DevExpress.XtraEditors.LabelControl();
			this.lbReplaceWithValue = new DevExpress.XtraEditors.LabelControl();
			this.lbLookInValue = new DevExpress.XtraEditors.LabelControl();
			this.lbFileTypesValue = new DevExpress.XtraEditors.LabelControl();
			this.lbOptionsValue = new DevExpress.XtraEditors.LabelControl();
			this.pnOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnOptions
			// 
			this.pnOptions.ColumnCount = 2;
			this.pnOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this.pnOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 75F));
			this.pnOptions.Controls.Add(this.lbFindWhat, 0, 0);
			this.pnOptions.Controls.Add(this.lbReplaceWith, 0, 1);
			this.pnOptions.Controls.Add(this.lbLookIn, 0, 2);
			this.pnOptions.Controls.Add(this.lbFileTypes, 0, 3);
			this.pnOptions.Controls.Add(this.lbOptions, 0, 4);
			this.pnOptions.Controls.Add(this.lbCurrentFile, 0, 7);
			this.pnOptions.Controls.Add(this.lbCurrentFileValue, 0, 8);
			this.pnOptions.Controls.Add(this.btCancel, 1, 9);
			this.pnOptions.Controls.Add(this.lbFindWhatValue, 1, 0);
			this.pnOptions.Controls.Add(this.lbReplaceWithValue, 1, 1);
			this.pnOptions.Controls.Add(this.lbLookInValue, 1, 2);
			this.pnOptions.Controls.Add(this.lbFileTypesValue, 1, 3);
			this.pnOptions.Controls.Add(this.lbOptionsValue, 1, 4);
			this.pnOptions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnOptions.Location = new System.Drawing.Point(8, 8);
			this.pnOptions.Name = "pnOptions";
			this.pnOptions.RowCount = 9;
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnOptions.Size = new System.Drawing.Size(484, 235);
			this.pnOptions.TabIndex = 0;
			// 
			// lbFindWhat
			// 
			this.lbFindWhat.Location = new System.Drawing.Point(3, 3);
			this.lbFindWhat.Name = "lbFindWhat";
			this.lbFindWhat.Size = new System.Drawing.Size(51, 13);
			this.lbFindWhat.TabIndex = 0;
			this.lbFindWhat.Text = "Find what:";
			// 
			// lbReplaceWith
			// 
			this.lbReplaceWith.Location = new System.Drawing.Point(3, 22);
			this.lbReplaceWith.Name = "lbReplaceWith";
			this.lbReplaceWith.Size = new System.Drawing.Size(65, 13);
			this.lbReplaceWith.TabIndex = 1;
			this.lbReplaceWith.Text = "Replace with:";
			// 
			// lbLookIn
			// 
			this.lbLookIn.Location = new System.Drawing.Point(3, 41);
			this.lbLookIn.Name = "lbLookIn";
			this.lbLookIn.Size = new System.Drawing.Size(37, 13);
			this.lbLookIn.TabIndex = 2;
			this.lbLookIn.Text = "Look in:";
			// 
			// lbFileTypes
			// 
			this.lbFileTypes.Location = new System.Drawing.Point(3, 60);
			this.lbFileTypes.Name = "lbFileTypes";
			this.lbFileTypes.Size = new System.Drawing.Size(63, 13);
			this.lbFileTypes.TabIndex = 3;
			this.lbFileTypes.Text = "Files of type:";
			// 
			// lbOptions
			// 
			this.lbOptions.Location = new System.Drawing.Point(3, 79);
			this.lbOptions.Name = "lbOptions";
			this.lbOptions.Size = new System.Drawing.Size(41, 13);
			this.lbOptions.TabIndex = 4;
			this.lbOptions.Text = "Options:";
			// 
			// lbCurrentFile
			// 
			this.lbCurrentFile.Location = new System.Drawing.Point(3, 123);
			this.lbCurrentFile.Name = "lbCurrentFile";
			this.lbCurrentFile.Size = new System.Drawing.Size(91, 13);
			this.lbCurrentFile.TabIndex = 5;
			this.lbCurrentFile.Text = "Current document:";
			// 
			// lbCurrentFileValue
			// 
			this.lbCurrentFileValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lbCurrentFileValue.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.pnOptions.SetColumnSpan(this.lbCurrentFileValue, 2);
			this.lbCurrentFileValue.Location = new System.Drawing.Point(3, 142);
			this.lbCurrentFileValue.Name = "lbCurrentFileValue";
			this.lbCurrentFileValue.Size = new System.Drawing.Size(478, 0);
			this.lbCurrentFileValue.TabIndex = 6;
			// 
			// btCancel
			// 
			this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pnOptions.SetColumnSpan(this.btCancel, 2);
			this.btCancel.Location = new System.Drawing.Point(204, 209);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "&Cancel";
			// 
			// lbFindWhatValue
			// 
			this.lbFindWhatValue.Location = new System.Drawing.Point(124, 3);
			this.lbFindWhatValue.Name = "lbFindWhatValue";
			this.lbFindWhatValue.Size = new System.Drawing.Size(0, 13);
			this.lbFindWhatValue.TabIndex = 8;
			// 
			// lbReplaceWithValue
			// 
			this.lbReplaceWithValue.Location = new System.Drawing.Point(124, 22);
			this.lbReplaceWithValue.Name = "lbReplaceWithValue";
			this.lbReplaceWithValue.Size = new System.Drawing.Size(0, 13);
			this.lbReplaceWithValue.TabIndex = 1;
			// 
			// lbLookInValue
			// 
			this.lbLookInValue.Location = new System.Drawing.Point(124, 41);
			this.lbLookInValue.Name = "lbLookInValue";
			this.lbLookInValue.Size = new System.Drawing.Size(0, 13);
			this.lbLookInValue.TabIndex = 9;
			// 
			// lbFileTypesValue
			// 
			this.lbFileTypesValue.Location = new System.Drawing.Point(124, 60);
			this.lbFileTypesValue.Name = "lbFileTypesValue";
			this.lbFileTypesValue.Size = new System.Drawing.Size(0, 13);
			this.lbFileTypesValue.TabIndex = 10;
			// 
			// lbOptionsValue
			// 
			this.lbOptionsValue.Location = new System.Drawing.Point(124, 79);
			this.lbOptionsValue.Name = "lbOptionsValue";
			this.lbOptionsValue.Size = new System.Drawing.Size(0, 13);
			this.lbOptionsValue.TabIndex = 11;
			// 
			// FindReplaceProgressForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(500, 251);
			this.Controls.Add(this.pnOptions);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindReplaceProgressForm";
			this.Padding = new System.Windows.Forms.Padding(8);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.pnOptions.ResumeLayout(false);
			this.pnOptions.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private void InitializeStrings()
		{
			lbFindWhat.Text = ShellRes.FindReplaceProgressForm_lbFindWhat_Text;
			lbReplaceWith.Text = ShellRes.FindReplaceProgressForm_lbReplaceWith_Text;
			lbLookIn.Text = ShellRes.FindReplaceProgressForm_lbLookIn_Text;
			lbFileTypes.Text = ShellRes.FindReplaceProgressForm_lbFileTypes_Text;
			lbOptions.Text = ShellRes.FindReplaceProgressForm_lbOptions_Text;
			lbCurrentFile.Text = ShellRes.FindReplaceProgressForm_lbCurrentFile_Text;
			btCancel.Text = ShellRes.FindReplaceProgressForm_btCancel_Text;
		}
	}
}
