using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
	/// <summary>
	/// Dialog for editing a parameter value as text.
	/// </summary>
	public class ParameterValueEditorForm : SizeableDialog
	{
		#region Fields

		private Button btOK;
		private	Button btCancel;
		
		private	bool editable;

		private System.ComponentModel.Container components = null;
		private RichTextBox textBox;

		/// <summary>
		/// Parameter being edited
		/// </summary>
		protected IDataParameter parameter;

		#region Design variables

		private	GroupBox	gbValue;	

		#endregion

		#endregion

		/// <summary>
		/// Initialize a new instance of <see cref="ParameterValueEditorForm"/> class.
		/// </summary>
		public ParameterValueEditorForm()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
			InitializeStrings();
			LayoutInfo = LayoutInfo.StyleableForm | LayoutInfo.DesignableControls;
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
		/// Gets or sets the parameter being edited
		/// </summary>
		public IDataParameter Parameter
		{
			get { return parameter; }
			set
			{
				parameter = value;
				if (parameter != null)
				{
					// The editor sits at (2, 8) inside the group box and is sized from it: width 4
					// less, height 10 less.
					Control editor = CreateEditorControl();
					editor.TabIndex = 0;
					editor.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
					editor.Location = new Point(2, 8);
					// The group box already frames the editor, so text boxes lose their own
					// border.
					TextBoxBase baseEditor = editor as System.Windows.Forms.TextBoxBase;
					if (baseEditor != null)
						baseEditor.BorderStyle = BorderStyle.None;
					gbValue.Anchor = editor.Anchor;
					gbValue.Location = new Point(8, 8);
					gbValue.Width = Width - 24;
					// The box fills the space down to the buttons: with btOK.Top at 169, the
					// height is 169 - 8 - 8 = 153, which matches the designer size.
					gbValue.Height = btOK.Top - editor.Top - 8;
					editor.Width = gbValue.Width - 4;
					editor.Height = gbValue.Height - 10;
					gbValue.Controls.Add(editor);
					ActiveControl = editor;
					LoadValue();
				}
			}
		}

		/// <summary>
		/// Gets or sets value indicating if parameter value is editable
		/// </summary>
		public bool Editable
		{
			get
			{
				return editable;
			}
			set
			{
				editable = value;
				// Before the handle exists the value is only stored; OnShown applies it as
				// ReadOnly.
				if (IsHandleCreated)
					textBox.ReadOnly = !value;
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.gbValue = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// btOK
			// 
			this.btOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btOK.FlatStyle = FlatStyle.System;
			this.btOK.Location = new System.Drawing.Point(305, 169);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 25);
			this.btOK.TabIndex = 100;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.FlatStyle = FlatStyle.System;
			this.btCancel.Location = new System.Drawing.Point(385, 169);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.TabIndex = 101;
			this.btCancel.Text = "Cancel";
			// 
			// gbValue
			// 
			this.gbValue.FlatStyle = FlatStyle.System;
			this.gbValue.Location = new System.Drawing.Point(8, 8);
			this.gbValue.Name = "gbValue";
			this.gbValue.Size = new System.Drawing.Size(457, 153);
			this.gbValue.TabIndex = 102;
			this.gbValue.TabStop = false;
			// 
			// ParameterValueEditorForm
			// 
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(473, 201);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gbValue,
																		  this.btOK,
																		  this.btCancel});
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 150);
			this.Name = "ParameterValueEditorForm";
			this.Text = "Parameter Value Editor";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Show;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Initialize strings from resource file
		/// </summary>
		private void InitializeStrings()
		{
			btOK.Text = ProviderRes.ParameterValueEditorForm_btOK_Text;
			btCancel.Text = ProviderRes.ParameterValueEditorForm_btCancel_Text;
			this.Text = ProviderRes.ParameterValueEditorForm_this_Text;
		}
		#region Event handlers

		/// <summary>
		/// View editor form OK button handler
		/// </summary>
		private void btOK_Click(object sender, EventArgs e)
		{
			// btOK has no DialogResult of its own, so if SaveValue throws, the error is shown and
			// the dialog stays open.
			try
			{
				if (parameter != null)
					SaveValue();
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				ServiceManager.Messages.ShowError(this, ex);
			}
		}

		#endregion

		/// <summary>
		/// OnShown event handler
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);
			textBox.ReadOnly = !editable;
		}

		/// <summary>
		/// Create editor control for current parameter
		/// </summary>
		/// <returns>The editor control.</returns>
		protected virtual Control CreateEditorControl()
		{
			textBox = new RichTextBox();
			textBox.Multiline = true;
			textBox.WordWrap = false;
			textBox.Text = "";
			return textBox;
		}

		/// <summary>
		/// Load value from parameter object
		/// </summary>
		protected virtual void LoadValue()
		{
			// Null, DBNull and array values (such as binary data) are shown as empty text.
			if (parameter.Value == null || parameter.Value == DBNull.Value || parameter.Value.GetType().IsArray)
				textBox.Text = "";
			else
				textBox.Text = parameter.Value.ToString();
		}

		/// <summary>
		/// Save value in parameter object
		/// </summary>
		protected virtual void SaveValue()
		{
			// The value is always stored as a string, whatever its type was before; subclasses
			// override this to convert.
			parameter.Value = textBox.Text;
		}

		/// <summary>
		/// OnHandleCreated event handler
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			// In design mode the base handler is skipped.
			if (DesignMode)
				return;
			
			base.OnHandleCreated (e);
		}
	}
}
