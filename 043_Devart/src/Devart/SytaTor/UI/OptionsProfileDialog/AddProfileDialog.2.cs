/*
 * Builds the add-profile dialog in code. The base class lays out the profile name, file path, an
 * activate check box and the OK/Cancel buttons, and it creates an MVVM context and an error
 * provider that are owned by one component container. The derived dialog tells that context which
 * view model to build from the supplied IViewModelInfo. It then binds the editors, the OK button,
 * the title and the error markers to AddProfileViewModel, so the dialog's behaviour and validation
 * come from the view model.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.Shell.UI.Forms;
using Devart.Shell.Core.Mvvm;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Devart.SytaTor.UI.OptionsProfileDialog
{
	/// <summary>
	/// Holds only layout and the shared MVVM and error-provider objects. Derived dialogs attach the
	/// behaviour.
	/// </summary>
	internal class AddProfileDialogBase : Shell.Controls.SizeableDialog
	{
		/// <summary>
		/// Owns the MVVM context and the error provider, and Dispose releases them both through it.
		/// </summary>
		private readonly IContainer components;

		protected readonly MVVMContext ViewModelContext;

		protected readonly DXErrorProvider ErrorProvider;

		protected readonly Devart.Shell.UI.XtraEditors.DTextEdit EdProfileName;
		protected readonly Devart.Shell.UI.XtraEditors.DButtonEdit EdFilePath;
		protected readonly Devart.Shell.UI.XtraEditors.DCheckEdit ChbActivate;
		protected readonly Devart.Shell.UI.XtraEditors.DSimpleButton BtOk;

		public AddProfileDialogBase()
		{
			ClientSize = new Size(360, 140);
			FormBorderStyle = FormBorderStyle.FixedDialog;

			// Four rows by two columns. The first three rows size to their content and the last,
			// percent row takes the leftover height. Column 0 holds the labels at their natural
			// width and column 1 stretches.
			var tlpMain = new DTableLayoutPanel
			{
				Name = "tlpMain",
				RowCount = 4,
				ColumnCount = 2,
				Padding = Paddings.DefaultPadding,
			};

			tlpMain.SuspendLayout();
			tlpMain.ColumnStyles.Add(new ColumnStyle());
			tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

			var lbProfileName = new Shell.UI.XtraEditors.DLabelControl
			{
				Name = "lbProfileName",
				Text = UIRes.AddProfileDialog_lbProfileName_Text
			};
			tlpMain.Controls.Add(lbProfileName, 0, 0);

			EdProfileName = new Shell.UI.XtraEditors.DTextEdit {Name = "edProfileName"};
			// Profile names are capped at 80 characters at input.
			EdProfileName.Properties.MaxLength = 80;
			tlpMain.Controls.Add(EdProfileName.Stick(AnchorStyles.Left), 1, 0);

			var lbPath = new Shell.UI.XtraEditors.DLabelControl
			{
				Name = "lbPath",
				Text = UIRes.AddProfileDialog_lbPath_Text
			};
			tlpMain.Controls.Add(lbPath, 0, 1);

			EdFilePath = new Shell.UI.XtraEditors.DButtonEdit {Name = "edFilePath"};
			tlpMain.Controls.Add(EdFilePath.Stick(AnchorStyles.Left), 1, 1);

            ChbActivate = new Shell.UI.XtraEditors.DCheckEdit
			{
                Name = "chbActivate",
                Text = UIRes.AddProfileDialog_chbActivate_Properties_Caption,
			};
            // The check box sits in the editor column, under the path field, and has no label.
            tlpMain.Controls.Add(ChbActivate.Stick(AnchorStyles.Left), 1, 2);

            tlpMain.ResumeLayout(false);
			Controls.Add(tlpMain);

			var borderControl = new Shell.Controls.BorderControl
			{
				Dock = DockStyle.Bottom,
				Name = "borderControl",
				Height = 1,
			};
			// WinForms docks the last-added control first, so tlpButtons, added after this
			// control, takes the bottom edge and this one-pixel border sits just above it.
			Controls.Add(borderControl);

			var tlpButtons = new DTableLayoutPanel
			{
				Name = "tlpButtons",
				RowCount = 1,
				ColumnCount = 2,
                Dock = DockStyle.Bottom,
				Padding = Paddings.DefaultPadding,
			};
			tlpButtons.SuspendLayout();
			// The stretching first column pushes the right-anchored OK button next to the
			// auto-sized Cancel column, so both buttons align right.
			tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			tlpButtons.ColumnStyles.Add(new ColumnStyle());
			tlpButtons.RowStyles.Add(new RowStyle());

			BtOk = new Shell.UI.XtraEditors.DSimpleButton
			{
				Anchor = AnchorStyles.Right,
				Name = "btOk",
				Text = UIRes.AddProfileDialog_btOk_Text
			};
			// Enter triggers OK. OK sets no DialogResult, so what it does is left to the command
			// bound to it.
			AcceptButton = BtOk;
			tlpButtons.Controls.Add(BtOk, 0, 0);

			var btCancel = new Shell.UI.XtraEditors.DSimpleButton
			{
				Anchor = AnchorStyles.Right,
				Name = "btCancel",
				Text = UIRes.AddProfileDialog_btCancel_Text,
				DialogResult = DialogResult.Cancel,
                CausesValidation = false,
			};
            CancelButton = btCancel;
			tlpButtons.Controls.Add(btCancel, 1, 0);

			tlpButtons.ResumeLayout(false);
			Controls.Add(tlpButtons);

			components = new Container();
			// ContainerControl ties the context and the error provider to this form.
			ViewModelContext = new MVVMContext(components) {ContainerControl = this};
			ErrorProvider = new DXErrorProvider(components)
			{
				ContainerControl = this,
			};
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Connects the base layout to AddProfileViewModel, built from the type and constructor
	/// parameters given in info.
	/// </summary>
	internal class AddProfileDialog : AddProfileDialogBase
	{
		public AddProfileDialog(IViewModelInfo info)
		{
			Name = "AddProfileDialog";
			Text = UIRes.AddProfileDialog_this_Text;

			// These must be set before OfType so the context can create the right view model.
			ViewModelContext.ViewModelType = info.ModelType;
			ViewModelContext.ViewModelConstructorParameters = info.ModelConstructorParameters;
			var fluentAPI = ViewModelContext
				.OfType<AddProfileViewModel>();

			// The first button of the path editor runs SelectFilePath, and OK runs ApplyChanges.
			// Each command gets this dialog as its parameter.
			fluentAPI.BindCommand(EdFilePath.Properties.Buttons[0],
				vm => vm.SelectFilePath(null), vm => this);
			fluentAPI.BindCommand(BtOk,
				vm => vm.ApplyChanges(null), vm => this);

			fluentAPI.SetBinding(EdProfileName,
				ed => ed.Text, vm => vm.ProfileName);
			fluentAPI.SetBinding(EdFilePath,
				ed => ed.Text, vm => vm.FilePath);
			fluentAPI.SetBinding(ChbActivate,
				chb => chb.Checked, vm => vm.Activate);

			// OK is enabled only while the view model reports IsValid.
			fluentAPI.SetBinding(BtOk,
				bt => bt.Enabled, vm => vm.IsValid);

			// The title shows the plain caption for a null or empty name. Otherwise it prefixes
			// the quoted name: with the name "Dev" the title becomes "'Dev' - " followed by the
			// caption.
			fluentAPI.SetBinding(this, dlg => dlg.Text, vm => vm.ProfileName,
				profileName => string.IsNullOrEmpty(profileName) ?
					UIRes.AddProfileDialog_this_Text : $"'{profileName}' - {UIRes.AddProfileDialog_this_Text}");

			// These calls show the current error text straight away. The triggers below update the
			// markers whenever the error properties change.
			ErrorProvider.SetError(EdProfileName, fluentAPI.ViewModel.ProfileNameError);
			ErrorProvider.SetError(EdFilePath, fluentAPI.ViewModel.FilePathError);
			fluentAPI.SetTrigger(vm => vm.ProfileNameError,
				val => ErrorProvider.SetError(EdProfileName, val));
			fluentAPI.SetTrigger(vm => vm.FilePathError,
				val => ErrorProvider.SetError(EdFilePath, val));
		}
	}
}
