/*
 * Builds a dialog for creating a profile and connects its controls to a NewProfileViewModel
 * through a DevExpress MVVMContext. The constructor lays out the form, swaps in localized texts,
 * then sorts the view model's templates into the base-profile combo. Name, path, template and the
 * Set Active flag are bound to view model properties, OK is enabled by IsValid and runs
 * ApplyChanges, and the path editor's button runs SelectFilePath. The view model's error strings
 * are shown beside the name and path editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Devart.Shell.Core.Mvvm;
using Devart.SytaTor;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.Shell.Controls;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Devart.SytaTor.UI.Dialogs.Options.ProfileDialogs
{
	internal class NewProfileDialog : SizeableDialog
	{
		public NewProfileDialog(IViewModelInfo viewModelInfo, string helpKeyword = null)
		{
			InitializeComponent();
			// Runs after InitializeComponent so the resource strings overwrite the designer's
			// default texts.
			LocalizeComponent();
			HelpKeyword = helpKeyword;
			edProfileName.Properties.MaxLength = 80;
			// Type and constructor parameters are set before ViewModel is first read below, so the
			// view model is built from them.
			mvvmContext.ViewModelType = viewModelInfo.ModelType;
			mvvmContext.ViewModelConstructorParameters = viewModelInfo.ModelConstructorParameters;
			MVVMContextFluentAPI<NewProfileViewModel> f = mvvmContext.OfType<NewProfileViewModel>();
			EditableProfile[] g = f.ViewModel.Templates.ToArray();
			// Orders templates by Kind, then by ProfileName within the same Kind: two templates of
			// equal Kind named "B" and "A" are listed as A, B.
			Array.Sort(g, (EditableProfile val1, EditableProfile val2) => {
				int comparison = val1.Kind.CompareTo(val2.Kind);
				if (comparison == 0)
					comparison = string.Compare(val1.ProfileName, val2.ProfileName);
				return comparison;
			});
			cbBaseProfile.Properties.Items.AddRange(g);
			// Both commands get the dialog itself as their parameter.
			f.BindCommand(edFilePath.Properties.Buttons[0], (NewProfileViewModel viewModel) => viewModel.SelectFilePath(null), (NewProfileViewModel viewModel) => this);
			f.BindCommand(btOk, (NewProfileViewModel viewModel) => viewModel.ApplyChanges(null), (NewProfileViewModel viewModel) => this);
			f.SetBinding<TextEdit, string>(edProfileName, (TextEdit ed) => ed.Text, (NewProfileViewModel viewModel) => viewModel.ProfileName);
			f.SetBinding<ButtonEdit, string>(edFilePath, (ButtonEdit ed) => ed.Text, (NewProfileViewModel viewModel) => viewModel.FilePath);
			f.SetBinding<ComboBoxEdit, object, EditableProfile>(cbBaseProfile, (ComboBoxEdit cb) => cb.EditValue, (NewProfileViewModel viewModel) => viewModel.Template, null, null);
			f.SetBinding<CheckEdit, bool>(chbActivate, (CheckEdit chb) => chb.Checked, (NewProfileViewModel viewModel) => viewModel.Activate);
			f.SetBinding<SimpleButton, bool>(btOk, (SimpleButton bt) => bt.Enabled, (NewProfileViewModel viewModel) => viewModel.IsValid);
			// The title follows the typed name: an empty name gives the plain title, and the name
			// Dev gives 'Dev' - followed by the title.
			f.SetBinding<NewProfileDialog, string, string>(this, (NewProfileDialog dlg) => dlg.Text, (NewProfileViewModel viewModel) => viewModel.ProfileName, (string profileName) => string.IsNullOrEmpty(profileName) ? UIRes.NewProfileDialog_this_Text : $"'{profileName}' - {UIRes.NewProfileDialog_this_Text}", null);
			// Shows the errors the view model holds now; the triggers below update them whenever
			// they change.
			errorProvider.SetError(edProfileName, f.ViewModel.ProfileNameError);
			errorProvider.SetError(edFilePath, f.ViewModel.FilePathError);
			f.SetTrigger<string>((NewProfileViewModel viewModel) => viewModel.ProfileNameError, OnProfileNameErrorChanged);
			f.SetTrigger<string>((NewProfileViewModel viewModel) => viewModel.FilePathError, OnFilePathErrorChanged);
		}

		protected override void Dispose(bool disposing)
		{
			// The container also holds mvvmContext and errorProvider, since both were created with
			// it, so disposing it releases them.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			mvvmContext = new MVVMContext(components);
			errorProvider = new DXErrorProvider(components);
			tlpMain = new TableLayoutPanel();
			lbProfileName = new LabelControl();
			lbCopySettings = new LabelControl();
			lbPath = new LabelControl();
			edProfileName = new TextEdit();
			cbBaseProfile = new ComboBoxEdit();
			edFilePath = new ButtonEdit();
			chbActivate = new CheckEdit();
			tlpButtons = new TableLayoutPanel();
			btCancel = new SimpleButton();
			btOk = new SimpleButton();
			borderControl = new BorderControl();
			tlpMain.SuspendLayout();
			((ISupportInitialize)mvvmContext).BeginInit();
			((ISupportInitialize)errorProvider).BeginInit();
			((ISupportInitialize)edProfileName.Properties).BeginInit();
			((ISupportInitialize)cbBaseProfile.Properties).BeginInit();
			((ISupportInitialize)edFilePath.Properties).BeginInit();
			((ISupportInitialize)chbActivate.Properties).BeginInit();
			tlpButtons.SuspendLayout();
			SuspendLayout();
			mvvmContext.ContainerControl = this;
			errorProvider.ContainerControl = this;
			tlpMain.AutoSize = true;
			tlpMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tlpMain.ColumnCount = 2;
			tlpMain.ColumnStyles.Add(new ColumnStyle());
			tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpMain.Controls.Add(lbProfileName, 0, 0);
			tlpMain.Controls.Add(lbCopySettings, 0, 1);
			tlpMain.Controls.Add(lbPath, 0, 2);
			tlpMain.Controls.Add(edProfileName, 1, 0);
			tlpMain.Controls.Add(cbBaseProfile, 1, 1);
			tlpMain.Controls.Add(edFilePath, 1, 2);
			tlpMain.Controls.Add(chbActivate, 1, 3);
			tlpMain.Dock = DockStyle.Fill;
			tlpMain.Location = new Point(0, 0);
			tlpMain.Margin = new Padding(0);
			tlpMain.Name = "tlpMain";
			tlpMain.Padding = new Padding(12);
			tlpMain.RowCount = 4;
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpMain.Size = new Size(354, 122);
			tlpMain.TabIndex = 0;
			lbProfileName.Anchor = AnchorStyles.Left;
			lbProfileName.Location = new Point(12, 15);
			lbProfileName.Margin = new Padding(0, 0, 4, 8);
			lbProfileName.Name = "lbProfileName";
			lbProfileName.Size = new Size(31, 13);
			lbProfileName.TabIndex = 0;
			lbProfileName.Text = "&Name:";
			lbCopySettings.Anchor = AnchorStyles.Left;
			lbCopySettings.Location = new Point(12, 43);
			lbCopySettings.Margin = new Padding(0, 0, 4, 8);
			lbCopySettings.Name = "lbCopySettings";
			lbCopySettings.Size = new Size(95, 13);
			lbCopySettings.TabIndex = 2;
			lbCopySettings.Text = "Cop&y settings from:";
			lbPath.Anchor = AnchorStyles.Left;
			lbPath.Location = new Point(12, 71);
			lbPath.Margin = new Padding(0, 0, 4, 8);
			lbPath.Name = "lbPath";
			lbPath.Size = new Size(65, 13);
			lbPath.TabIndex = 4;
			lbPath.Text = "File &Path:";
			edProfileName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			edProfileName.Location = new Point(111, 12);
			edProfileName.Margin = new Padding(0, 0, 0, 8);
			edProfileName.Name = "edProfileName";
			edProfileName.Size = new Size(231, 20);
			edProfileName.TabIndex = 1;
			cbBaseProfile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cbBaseProfile.Location = new Point(111, 40);
			cbBaseProfile.Margin = new Padding(0, 0, 0, 8);
			cbBaseProfile.Name = "cbBaseProfile";
			cbBaseProfile.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Combo));
			cbBaseProfile.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
			cbBaseProfile.Size = new Size(231, 20);
			cbBaseProfile.TabIndex = 3;
			edFilePath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			edFilePath.Location = new Point(111, 68);
			edFilePath.Margin = new Padding(0, 0, 0, 8);
			edFilePath.Name = "edFilePath";
			edFilePath.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis));
			edFilePath.Size = new Size(231, 20);
			edFilePath.TabIndex = 5;
			chbActivate.Location = new Point(111, 96);
			chbActivate.Margin = new Padding(0, 0, 0, 8);
			chbActivate.Name = "chbActivate";
			chbActivate.Properties.AutoWidth = true;
			chbActivate.Properties.Caption = "&Set Active";
			chbActivate.Size = new Size(71, 19);
			chbActivate.TabIndex = 6;
			tlpButtons.AutoSize = true;
			tlpButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tlpButtons.ColumnCount = 2;
			tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpButtons.ColumnStyles.Add(new ColumnStyle());
			tlpButtons.Controls.Add(btCancel, 1, 1);
			tlpButtons.Controls.Add(btOk, 0, 1);
			tlpButtons.Controls.Add(borderControl, 0, 0);
			tlpButtons.Dock = DockStyle.Bottom;
			tlpButtons.Location = new Point(0, 122);
			tlpButtons.Margin = new Padding(0, 8, 0, 0);
			tlpButtons.Name = "tlpButtons";
			tlpButtons.RowCount = 2;
			tlpButtons.RowStyles.Add(new RowStyle());
			tlpButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpButtons.Size = new Size(354, 40);
			tlpButtons.TabIndex = 9;
			btCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btCancel.CausesValidation = false;
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Location = new Point(271, 9);
			btCancel.Margin = new Padding(0, 8, 8, 8);
			btCancel.Name = "btCancel";
			btCancel.Size = new Size(75, 23);
			btCancel.TabIndex = 8;
			btCancel.Text = "&Cancel";
			btOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btOk.Location = new Point(188, 9);
			btOk.Margin = new Padding(0, 8, 8, 8);
			btOk.Name = "btOk";
			btOk.TabIndex = 7;
			btOk.Size = new Size(75, 23);
			btOk.Text = "&OK";
			borderControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tlpButtons.SetColumnSpan(borderControl, 3);
			borderControl.Location = new Point(0, 0);
			borderControl.Margin = new Padding(0);
			borderControl.Name = "borderControl";
			borderControl.Size = new Size(354, 1);
			borderControl.TabIndex = 9;
			AcceptButton = btOk;
			AccessibleRole = AccessibleRole.Dialog;
			AutoScaleDimensions = new SizeF(6f, 13f);
			CancelButton = btCancel;
			ClientSize = new Size(354, 162);
			Controls.Add(tlpMain);
			Controls.Add(tlpButtons);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "NewProfileDialog";
			Text = "New Profile";
			tlpMain.ResumeLayout(false);
			tlpMain.PerformLayout();
			((ISupportInitialize)edProfileName.Properties).EndInit();
			((ISupportInitialize)cbBaseProfile.Properties).EndInit();
			((ISupportInitialize)edFilePath.Properties).EndInit();
			((ISupportInitialize)chbActivate.Properties).EndInit();
			tlpButtons.ResumeLayout(false);
			((ISupportInitialize)mvvmContext).EndInit();
			((ISupportInitialize)errorProvider).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		private void LocalizeComponent()
		{
			lbProfileName.Text = UIRes.NewProfileDialog_lbProfileName_Text;
			lbCopySettings.Text = UIRes.NewProfileDialog_lbCopySettings_Text;
			lbPath.Text = UIRes.NewProfileDialog_lbPath_Text;
			btOk.Text = UIRes.NewProfileDialog_btOk_Text;
			btCancel.Text = UIRes.NewProfileDialog_btCancel_Text;
			Text = UIRes.NewProfileDialog_this_Text;
			chbActivate.Properties.Caption = UIRes.NewProfileDialog_chbActivate_Properties_Caption;
		}

		/// <summary>
		/// Trigger handler; passing an empty error clears the icon on the name editor.
		/// </summary>
		private void OnProfileNameErrorChanged(string error)
		{
			errorProvider.SetError(edProfileName, error);
		}

		private void OnFilePathErrorChanged(string error)
		{
			errorProvider.SetError(edFilePath, error);
		}

		private IContainer components;

		private LabelControl lbProfileName;

		private LabelControl lbCopySettings;

		private LabelControl lbPath;

		private SimpleButton btOk;

		private SimpleButton btCancel;

		private ComboBoxEdit cbBaseProfile;

		private TextEdit edProfileName;

		private ButtonEdit edFilePath;

		private TableLayoutPanel tlpMain;

		private TableLayoutPanel tlpButtons;

		private BorderControl borderControl;

		private CheckEdit chbActivate;

		private MVVMContext mvvmContext;

		private DXErrorProvider errorProvider;
	}
}
