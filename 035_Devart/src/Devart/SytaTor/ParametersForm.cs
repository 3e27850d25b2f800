/*
 * Dialog that edits a collection of data parameters through a pluggable IParametersControl. The
 * constructor clones each parameter into a private list and docks the editor control in the
 * content panel. OnShown hands those clones to the editor, so the caller's collection changes only
 * when OK passes validation. On OK the editor applies its changes and returns a list, which
 * replaces the caller's collection contents. When the editor reports AfterExecute, OK is hidden
 * and Cancel acts as Close.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.XtraEditors;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Controls;
using System.Data;
namespace Devart.SytaTor
{
	public class ParametersForm : SizeableDialog
	{
		private System.Windows.Forms.Control pnContent;
		private LineControl line;
		private SimpleButton btOK;
		private SimpleButton btCancel;
		private CheckEdit chkShowOutParams;
        IList<IDataParameter> parameters;
        IParametersControl paramsEditor;
        IDataParameterCollection theParameters;
		bool modified;

		private System.Windows.Forms.TableLayoutPanel tlpLayout;
		private System.Windows.Forms.FlowLayoutPanel pnButtons;
		private Container components;

		public ParametersForm(IDataParameterCollection parameters, IParametersControl parametersEditor)
		{
			InitializeComponent();
			SetControlsTexts();

			this.theParameters = parameters;

			// Each parameter must implement ICloneable, or the cast throws InvalidCastException;
			// edits work on these copies until OK copies the results back.
			this.parameters = new List<IDataParameter>(parameters.Count);

			foreach (IDataParameter p in parameters)
			{
				this.parameters.Add((IDataParameter)((ICloneable)p).Clone());
			}

			paramsEditor = parametersEditor;

			// The editor must derive from Control: if the as cast yields null, setting Dock below
			// throws NullReferenceException.
			Control control = paramsEditor as Control;

			paramsEditor.EditableCollection = parametersEditor.EditableCollection;
			
			pnContent.SuspendLayout();

			control.Dock = DockStyle.Fill;
			control.Font = VisualStyleConstants.FontUI;
			control.TabIndex = 0;

			pnContent.Controls.Add(control);
			pnContent.ResumeLayout(false);
			pnContent.PerformLayout();

			// In after-execute mode there is nothing to confirm, so OK is hidden and Cancel,
			// relabelled Close, also answers the Enter key.
			if (parametersEditor.AfterExecute)
			{
				this.Text = SR.ViewOutputParameters;
				btOK.Visible = false;
				btCancel.Text = GlossaryRes.CloseButton;
				AcceptButton = btCancel;
			}
			LayoutInfo = LayoutInfo.AllowSideFormSizeChanging;
			this.HelpKeyword = parametersEditor.HelpKeyword;
		}

		/// <summary>
		/// See <see cref="Control.Dispose" /> method for details.
		/// </summary>
		/// <param name="disposing"><b>True</b> if managed resources should be disposed; otherwise, <b>false</b>.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			this.pnButtons = new System.Windows.Forms.FlowLayoutPanel();
			
			
			this.pnContent = new Control();
			this.line = new LineControl();
            this.btOK = new SimpleButton();
            this.btCancel = new SimpleButton();
			this.chkShowOutParams = new CheckEdit();

			this.tlpLayout.SuspendLayout();
			this.pnButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// tlpLayout
			// 
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tlpLayout.Controls.Add(pnContent, 0, 0);
			this.tlpLayout.SetColumnSpan(pnContent, 2);
			this.tlpLayout.Controls.Add(line, 0, 1);
			this.tlpLayout.SetColumnSpan(line, 2);
			this.tlpLayout.Controls.Add(chkShowOutParams, 0, 2);
			this.tlpLayout.Controls.Add(pnButtons, 1, 2);
			this.tlpLayout.Dock = DockStyle.Fill;
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 3;
			this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.TabIndex = 0;
			// 
			// pnButtons
			// 
			this.pnButtons.Anchor = ((AnchorStyles) ((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.pnButtons.AutoSize = true;
			this.pnButtons.WrapContents = false;
			this.pnButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnButtons.Controls.Add(this.btCancel);
			this.pnButtons.Controls.Add(this.btOK);
			this.pnButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.pnButtons.Margin = new Padding(8, 8, 8, 8);
			this.pnButtons.Name = "pnButtons";
			this.pnButtons.TabIndex = 50;

			// 
			// pnContent
			// 
			this.pnContent.Anchor = ((AnchorStyles) ((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.pnContent.Margin = new Padding(8 ,8 ,8 ,8);
			this.pnContent.Name = "pnContent";
			// 
			// line
			// 
			this.line.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.line.Margin = new Padding(0);
			this.line.Size = new System.Drawing.Size(100, 2);
			this.line.Name = "line";
			// 
			// btOK
			// 
			this.btOK.Margin = new Padding(0, 0, 0, 0);
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 25);
			this.btOK.TabIndex = 2;
			this.btOK.Click += new EventHandler(btOK_Click);
			this.btOK.Text = "OK";
			// 
			// btCancel
			// 
			this.btCancel.Margin = new Padding(8, 0, 0, 0);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			// 
			// chkShowEveryExecute
			// 
			this.chkShowOutParams.Anchor = ((AnchorStyles) (AnchorStyles.Bottom 
				| AnchorStyles.Left));
			this.chkShowOutParams.Margin = new Padding(8, 8, 8, 8);
			this.chkShowOutParams.Name = "chkShowEveryExecute";
			this.chkShowOutParams.AutoSize = true;
			this.chkShowOutParams.Properties.AutoWidth = true;
			this.chkShowOutParams.TabIndex = 1;
			this.chkShowOutParams.Text = "S&how after execute";
			this.chkShowOutParams.Visible = false;
			// 
			// ParametersForm
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(515, 277);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		this.tlpLayout});
			this.MinimumSize = new System.Drawing.Size(523, 310);
			this.Name = "ParametersForm";
			this.Text = "Edit Parameters";
			this.ShowInTaskbar = false;
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			this.pnButtons.ResumeLayout(false);
			this.pnButtons.PerformLayout();
			this.ResumeLayout(false);
			this.HelpButton = true;

		}
		/// <summary>
		/// Runs right after InitializeComponent and overwrites the designer's literal texts with
		/// resource strings; the constructor may then change the title and the Cancel text again.
		/// </summary>
		private void SetControlsTexts()
		{
			this.btOK.Text = ProviderRes.ParametersForm_btOK_Text;
			this.btCancel.Text = ProviderRes.ParametersForm_btCancel_Text;
			this.Text = ProviderRes.ParametersForm_this_Text;
			this.chkShowOutParams.Text = ProviderRes.ParametersForm_chkShowOutParams_Text;
		}

		/// <summary>
		/// Set only when OK succeeds; it stays false after Cancel or after failed validation.
		/// </summary>
		public bool Modified
		{
			get{ return modified; }
		}

		public bool ShowOutParams
		{
			get{ return chkShowOutParams.Checked; }
			set{ chkShowOutParams.Checked = value; }
		}

		public bool ShowOutParamsVisible
		{
			get { return chkShowOutParams.Visible; }
			set { chkShowOutParams.Visible = value; }
		}

		public bool ShowOutParamsEnabled
		{
			get { return chkShowOutParams.Enabled; }
			set { chkShowOutParams.Enabled = value; }
		}

		/// <summary>
		/// Appends to the current title, so calling it twice appends the name twice; for example,
		/// title T and name P give "T: P".
		/// </summary>
		public void SetProcedureName(string procedureName)
		{
			this.Text = string.Format(CultureInfo.CurrentCulture, "{0}: {1}", this.Text, procedureName);
		}

		protected override void SaveRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key)
		{
			base.SaveRegistryAdditionalInfo (key);
			paramsEditor.SaveRegistryAdditionalInfo(key);
		}

		protected override void LoadRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key)
		{
			base.LoadRegistryAdditionalInfo (key);
			paramsEditor.LoadRegistryAdditionalInfo(key);
		}

		/// <summary>
		/// The editor is filled with the cloned list, not with the caller's collection.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);
			paramsEditor.FillControls(parameters);
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// Resetting DialogResult to None cancels the close that the button's DialogResult.OK
			// would cause, so the dialog stays open for corrections.
			if (!paramsEditor.CheckParametersValid())
			{
				this.DialogResult = DialogResult.None;
				return;
			}

			modified = paramsEditor.Modified;

			
			paramsEditor.ApplyChanges(true);

            this.parameters = paramsEditor.GetParameters();

			this.ActiveControl = null;

			// The caller's collection is emptied and refilled in order, so it ends up holding
			// exactly the editor's list; an empty list leaves it empty.
			this.theParameters.Clear();
            for (int i = 0; i < this.parameters.Count; i++)
				this.theParameters.Add(this.parameters[i]);
		}
	}
}
