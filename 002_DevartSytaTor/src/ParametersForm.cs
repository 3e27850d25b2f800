/*
 * Dialog that hosts a parameters editor control over cloned copies of the caller's parameter
 * collection. The constructor clones each parameter and docks the editor into the content panel.
 * In after-execute mode it becomes a close-only viewer. On Shown the editor is filled with the
 * clones. The caller's collection is rewritten only in the OK handler, and only after the editor's
 * validation passes. Registry save and load are forwarded to the editor, so its settings are
 * stored with the form's.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Microsoft.Win32;

namespace Devart.SytaTor
{
	/// <summary>
	///	Dialog for editing procedure parameters 
	/// </summary>
	public class ParametersForm : SizeableDialog
	{
		#region Fields

		private const string registryKeyName = "ParametersForm";
		private	System.Windows.Forms.TableLayoutPanel tlpLayout;
		private	System.Windows.Forms.FlowLayoutPanel pnButtons;
		private Shell.Controls.LineControl line;
		private	System.Windows.Forms.Control pnContent;
		private DevExpress.XtraEditors.SimpleButton btOK;
		private DevExpress.XtraEditors.SimpleButton btCancel;
		private	DevExpress.XtraEditors.CheckEdit chkShowOutParams;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The caller's collection; it is cleared and refilled only on a validated OK.
		/// </summary>
		private	IDataParameterCollection parameters = null;
		private	IParametersControl parametersEditor = null;
		/// <summary>
		/// Working copies shown in the editor; replaced by the editor's returned list on OK.
		/// </summary>
		private IList<IDataParameter> localParameters;
		/// <summary>
		/// Taken from the editor only on a validated OK, so it stays false after Cancel or a
		/// rejected OK.
		/// </summary>
		private	bool modified;
		#endregion

		/// <summary>
		/// Initializes a new instance of <see cref="ParametersForm"/> class.
		/// </summary>
		/// <param name="parameters">IDataParameterCollection object.</param>
		/// <param name="parametersEditor">IParametersControl object.</param>
		public ParametersForm(IDataParameterCollection parameters, IParametersControl parametersEditor)
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
			// Runs after InitializeComponent, so resource texts replace the designer defaults; the
			// AfterExecute branch below runs later still and overrides the title and Cancel text.
			InitializeStrings();

			this.parameters = parameters;
			// Each parameter is cloned so editing never touches the caller's objects before OK;
			// every parameter must implement ICloneable or the cast throws.
			this.localParameters = new List<IDataParameter>(parameters.Count);
			foreach (IDataParameter param in parameters)
			{
				localParameters.Add((IDataParameter)((ICloneable)param).Clone());
			}
			this.parametersEditor = parametersEditor;

			// The editor must also be a Control, because ctrl is used below without a null check.
			Control ctrl = parametersEditor as Control;
			this.parametersEditor.EditableCollection = parametersEditor.EditableCollection;
			pnContent.SuspendLayout();
			ctrl.Dock = DockStyle.Fill;
			ctrl.Font = VisualStyleConstants.FontUI;
			ctrl.TabIndex = 0;
			pnContent.Controls.Add(ctrl);
			pnContent.ResumeLayout(false);
			pnContent.PerformLayout();
			// After execution the dialog only displays output: OK is hidden, and Cancel becomes a
			// Close button that is also the accept button, so Enter closes the dialog.
			if (parametersEditor.AfterExecute)
			{
				this.Text = SR.ViewOutputParameters;
				this.btOK.Visible = false;
				this.btCancel.Text = GlossaryRes.CloseButton;
				this.AcceptButton = btCancel;
			}
			LayoutInfo = LayoutInfo.StyleableForm | LayoutInfo.DesignableControls;
			HelpKeyword = parametersEditor.HelpKeyword;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets value indicating if there have been any changes introduced by user.
		/// </summary>
		public bool Modified
		{
			get
			{
				return modified;
			}
		}

		/// <summary>
		/// Gets or sets value indicating if out parameters should be shown after executing procedure.
		/// </summary>
		public bool ShowOutParams
		{
			get
			{
				return chkShowOutParams.Checked;
			}
			set
			{
				chkShowOutParams.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating if checkbox for 'out parameters' should be shown.
		/// </summary>
		public bool ShowOutParamsVisible
		{
			// The checkbox starts hidden in InitializeComponent, so callers must set this to show
			// it.
			get
			{
				return chkShowOutParams.Visible;
			}
			set
			{
				chkShowOutParams.Visible = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating if checkbox for 'out parameters' should be enabled.
		/// </summary>
		public bool ShowOutParamsEnabled
		{
			get
			{
				return chkShowOutParams.Enabled;
			}
			set
			{
				chkShowOutParams.Enabled = value;
			}
		}

		/// <summary>
		/// Methood to set procedure name
		/// </summary>
		/// <param name="procedureName">Procedure name.</param>
		public void SetProcedureName(string procedureName)
		{
			// Appends to the current title, e.g. title "T" and name "P" give "T: P"; a second call
			// appends again, giving "T: P: P".
			Text = string.Format(CultureInfo.CurrentCulture,
				"{0}: {1}", Text, procedureName);
		}

		/// <summary>
		/// Save values in 'registryKey' while form closes
		/// </summary>
		protected override void SaveRegistryAdditionalInfo(RegistryKey key)
		{
			base.SaveRegistryAdditionalInfo(key);
			// The editor writes its own values into the same key after the base form's values.
			parametersEditor.SaveRegistryAdditionalInfo(key);
		}

		/// <summary>
		/// Load values in 'registryKey' while form loads
		/// </summary>
		protected override void LoadRegistryAdditionalInfo(RegistryKey key)
		{
			base.LoadRegistryAdditionalInfo(key);
			parametersEditor.LoadRegistryAdditionalInfo(key);
		}

		/// <summary>
		/// OnShown event handler
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Each time Shown fires, the editor receives the current local list, which holds the
			// clones before any OK.
			parametersEditor.FillControls(localParameters);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			this.pnButtons = new System.Windows.Forms.FlowLayoutPanel();
			pnContent = new Control();
			line = new LineControl();
			this.btOK = new DevExpress.XtraEditors.SimpleButton();
			this.btCancel = new DevExpress.XtraEditors.SimpleButton();
			this.chkShowOutParams = new DevExpress.XtraEditors.CheckEdit();
			this.SuspendLayout();

			//	tlpLayout
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tlpLayout.Controls.Add(pnContent, 0, 0);
			tlpLayout.SetColumnSpan(pnContent, 2);
			tlpLayout.Controls.Add(line, 0, 1);
			tlpLayout.SetColumnSpan(line, 2);
			
			this.tlpLayout.Controls.Add(this.chkShowOutParams, 0, 2);
			this.tlpLayout.Controls.Add(this.pnButtons, 1, 2);
			this.tlpLayout.Dock = DockStyle.Fill;
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 3;
			this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tlpLayout.TabIndex = 0;

			//	pnButtons
			this.pnButtons.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.pnButtons.AutoSize = true;
			this.pnButtons.WrapContents = false;
			this.pnButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnButtons.Controls.Add(this.btCancel);
			this.pnButtons.Controls.Add(this.btOK);
			this.pnButtons.FlowDirection = FlowDirection.RightToLeft;
			this.pnButtons.Margin = new System.Windows.Forms.Padding(8);
			this.pnButtons.Name = "pnButtons";
			this.pnButtons.TabIndex = 50;

			//	pnContent
			this.pnContent.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.pnContent.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
			this.pnContent.Name = "pnContent";

			//	line
			this.line.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.line.Margin = new System.Windows.Forms.Padding(0);
			this.line.Size = new System.Drawing.Size(100, 2);
			this.line.Name = "line";

			//	btOK
			this.btOK.Margin = new System.Windows.Forms.Padding(0);
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 25);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);

			//	btCancel
			this.btCancel.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";

			//	chcShowOutParams
			this.chkShowOutParams.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.chkShowOutParams.Margin = new System.Windows.Forms.Padding(8);
			this.chkShowOutParams.Name = "chkShowEveryExecute";
			this.chkShowOutParams.AutoSize = true;
			this.chkShowOutParams.Properties.AutoWidth = true;
			this.chkShowOutParams.TabIndex = 1;
			this.chkShowOutParams.Text = "S&how after execute";
			this.chkShowOutParams.Visible = false;

			//
			//	this
			//
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.HelpButton = true;
			this.ClientSize = new System.Drawing.Size(515, 277);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.tlpLayout });
			this.MinimumSize = new System.Drawing.Size(523, 310);
			this.Name = registryKeyName;
			this.Text = "Edit Parameters";
			this.ShowInTaskbar = false;
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			this.pnButtons.ResumeLayout(false);
			this.pnButtons.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Initialize strings from resource file
		/// </summary>
		private void InitializeStrings()
		{
			btOK.Text = ProviderRes.ParametersForm_btOK_Text;
			btCancel.Text = ProviderRes.ParametersForm_btCancel_Text;
			this.Text = ProviderRes.ParametersForm_this_Text;
			chkShowOutParams.Text = ProviderRes.ParametersForm_chkShowOutParams_Text;
		}

		/// <summary>
		/// OK button handler
		/// </summary>
		private void btOK_Click(object sender, EventArgs e)
		{
			// btOK's DialogResult is OK, so resetting it to None keeps the dialog open when
			// validation fails.
			if(!parametersEditor.CheckParametersValid())
			{
				DialogResult = DialogResult.None;
				return;
			}

			// Modified is read from the editor before ApplyChanges is called.
			modified = parametersEditor.Modified;
			parametersEditor.ApplyChanges(true);
			localParameters = parametersEditor.GetParameters();
			ActiveControl = null;
			// Clearing and re-adding leaves the caller's collection holding exactly the editor's
			// returned parameters, in their order; an empty result leaves it empty.
			parameters.Clear();
			for (int i = 0; i < localParameters.Count; i++)
			{
				parameters.Add(localParameters[i]);
			}
		}
	}
}
