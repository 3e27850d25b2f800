/*
 * Builds a panel for editing a repository link (server URL, user name, password, database folder
 * and repository name) and connects each editor to a RepositoryEditorSvnViewModel through a
 * DevExpress MVVMContext. The constructor lays out the controls first. It then creates the
 * context, passing the container and repository info as view-model constructor arguments, binds
 * text and enabled state, and mirrors each error-text property into a DXErrorProvider. The two
 * drop-down handlers refill their lists from the view model just before a list opens. The context
 * and error provider belong to this control and are released in Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors.DXErrorProvider;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;

namespace R2m5
{
	internal class RepositoryEditorSvnView : r2r1
	{
		public RepositoryEditorSvnView(IIocContainer iec, IRepositoryInfo ir)
		{
			 base.Name = "RepositoryEditorSvn";
			 base.Dock = DockStyle.Fill;
			DTableLayoutPanel tlpMain = new DTableLayoutPanel
			{
				 Name = "tlpMain",
				 ColumnCount = 2,
				 RowCount = 10
			};
			 ((Control)tlpMain).SuspendLayout();
			 // Two equal columns let the user name and password editors sit side by side in rows 2
			 // and 3, while the other editors span both columns.
			 tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			 tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			 // Row 5 holds no control and gets a 100% percent style, so it takes the spare height
			 // between the credential block and the folder block.
			 tlpMain.InitRowStyles(10, new ValueTuple<int, RowStyle>[]
			{
				new ValueTuple<int, RowStyle>(5, new RowStyle(SizeType.Percent, 100f))
			});
			DLabelControl lbServerUrl = new DLabelControl
			{
				 Name = "lbServerUrl",
				 Text = VersionControlSR.ServerUrl
			};
			 tlpMain.SetColumnSpan(lbServerUrl, 2);
			 tlpMain.Controls.Add(lbServerUrl, 0, 0);
			DComboBoxEdit cbServerUrl = new DComboBoxEdit
			{
				 Name = "cbServerUrl"
			};
			 cbServerUrl.Properties.NullValuePrompt = VersionControlSR.ServerUrlExampleSvn;
			 // The item list is not filled here; the handler rebuilds it from the view model each
			 // time the list is about to open.
			 cbServerUrl.QueryPopUp += new CancelEventHandler(this.cbServerUrl_QueryPopUp);
			 tlpMain.SetColumnSpan(cbServerUrl, 2);
			 tlpMain.Controls.Add(cbServerUrl.Stick(AnchorStyles.Top), 0, 1);
			DLabelControl lbUserName = new DLabelControl
			{
				 Name = "lbUserName",
				 Text = VersionControlSR.UserName
			};
			 tlpMain.Controls.Add(lbUserName, 0, 2);
			DLabelControl lbPassword = new DLabelControl
			{
				 Name = "lbPassword",
				 Text = VersionControlSR.Password
			};
			 tlpMain.Controls.Add(lbPassword, 1, 2);
			DComboBoxEdit cbUserName = new DComboBoxEdit
			{
				 Name = "cbUserName"
			};
			 cbUserName.QueryPopUp += new CancelEventHandler(this.cbUserName_QueryPopUp);
			 tlpMain.Controls.Add(cbUserName.Stick(AnchorStyles.Top), 0, 3);
			DPasswordEdit edPassword = new DPasswordEdit
			{
				 Name = "edPassword"
			};
			 tlpMain.Controls.Add(edPassword.Stick(AnchorStyles.Top), 1, 3);
			// The box starts hidden, but the SavePassword binding below still connects it, so it
			// holds the view model's value without being shown.
			DCheckEdit chkAllowSavingPassword = new DCheckEdit
			{
				 Name = "chkAllowSavingPassword",
				 Text = VersionControlSR.AllowSavingPassword,
				 Visible = false
			};
			 tlpMain.Controls.Add(chkAllowSavingPassword, 1, 4);
			DLabelControl lbDatabaseFolder = new DLabelControl
			{
				 Name = "lbDatabaseFolder",
				 Text = VersionControlSR.DatabaseFolder
			};
			 tlpMain.SetColumnSpan(lbDatabaseFolder, 2);
			 tlpMain.Controls.Add(lbDatabaseFolder, 0, 6);
			DButtonEdit edDatabaseFolder = new DButtonEdit
			{
				 Name = "edDatabaseFolder"
			};
			 edDatabaseFolder.Properties.NullValuePrompt = VersionControlSR.DatabaseFolderExampleSvn;
			 tlpMain.SetColumnSpan(edDatabaseFolder, 2);
			 tlpMain.Controls.Add(edDatabaseFolder.Stick(AnchorStyles.Top), 0, 7);
			DLabelControl lbRepositoryName = new DLabelControl
			{
				 Name = "lbRepositoryName",
				 Text = VersionControlSR.RepositoryName
			};
			 tlpMain.SetColumnSpan(lbRepositoryName, 2);
			 tlpMain.Controls.Add(lbRepositoryName, 0, 8);
			DTextEdit edRepositoryName = new DTextEdit
			{
				 Name = "edRepositoryName"
			};
			 tlpMain.SetColumnSpan(edRepositoryName, 2);
			 tlpMain.Controls.Add(edRepositoryName.Stick(AnchorStyles.Top), 0, 9);
			 ((Control)tlpMain).ResumeLayout();
			 base.Controls.Add(tlpMain);
			 this._dxErrorProvider = new DXErrorProvider();
			// The context builds the view model itself, passing iec and ir in this order to the
			// RepositoryEditorSvnViewModel constructor.
			this._mvvmContext = new MVVMContext
			{
				ContainerControl = this,
				ViewModelType = typeof(RepositoryEditorSvnViewModel),
				ViewModelConstructorParameters = new object[]
				{
					iec,
					ir
				}
			};
			MVVMContextFluentAPI<RepositoryEditorSvnViewModel> fluentAPI = this._mvvmContext.OfType<RepositoryEditorSvnViewModel>();
			 fluentAPI.SetBinding<DComboBoxEdit, string>(cbServerUrl, cb => cb.Text, (RepositoryEditorSvnViewModel viewModel) => viewModel.ServerUri);
			 // While an existing link is being edited, the URL, folder and name editors are
			 // disabled, and the user name and password stay editable.
			 fluentAPI.SetBinding<DComboBoxEdit, bool>(cbServerUrl, cb => cb.Enabled, (RepositoryEditorSvnViewModel viewModel) => viewModel.IsNotModifyingExistingLink);
			 // The current error text is applied at once so the icon is right from the start; the
			 // trigger then keeps it in step with later changes.
			 this._dxErrorProvider.SetError(cbServerUrl, fluentAPI.ViewModel.ServerUriErrorText);
			 fluentAPI.SetTrigger<string>((RepositoryEditorSvnViewModel viewModel) => viewModel.ServerUriErrorText, delegate(string val)
			{
				 this._dxErrorProvider.SetError(cbServerUrl, val);
			});
			 fluentAPI.SetBinding<DComboBoxEdit, string>(cbUserName, cb => cb.Text, (RepositoryEditorSvnViewModel viewModel) => viewModel.AuthenticationViewModel.User);
			 this._dxErrorProvider.SetError(cbUserName, fluentAPI.ViewModel.AuthenticationViewModel.UserErrorText);
			 fluentAPI.SetTrigger<string>((RepositoryEditorSvnViewModel viewModel) => viewModel.AuthenticationViewModel.UserErrorText, delegate(string val)
			{
				 this._dxErrorProvider.SetError(cbUserName, val);
			});
			 // EditValue is typed object and the view-model property is typed string, so the
			 // three-type overload is used; the two null converter arguments supply no conversion
			 // functions.
			 fluentAPI.SetBinding<DPasswordEdit, object, string>(edPassword, (DPasswordEdit ed) => ed.EditValue, (RepositoryEditorSvnViewModel viewModel) => viewModel.AuthenticationViewModel.Password, (Func<string, object>)null, (Func<object, string>)null);
			 fluentAPI.SetBinding<DCheckEdit, bool>(chkAllowSavingPassword, (DCheckEdit chk) => chk.Checked, (RepositoryEditorSvnViewModel viewModel) => viewModel.AuthenticationViewModel.SavePassword);
			 fluentAPI.SetBinding<DButtonEdit, string>(edDatabaseFolder, (DButtonEdit ed) => ed.Text, (RepositoryEditorSvnViewModel viewModel) => viewModel.DatabaseFolderViewModel.Folder);
			 fluentAPI.SetBinding<DButtonEdit, bool>(edDatabaseFolder, (DButtonEdit ed) => ed.Enabled, (RepositoryEditorSvnViewModel viewModel) => viewModel.IsNotModifyingExistingLink);
			 // The editor's first button runs BrowseDatabaseFolder, and the second selector passes
			 // the form that hosts this view as the command parameter.
			 fluentAPI.BindCommand(edDatabaseFolder.Properties.Buttons[0], (RepositoryEditorSvnViewModel viewModel) => viewModel.BrowseDatabaseFolder(null), (RepositoryEditorSvnViewModel viewModel) => this.FindForm());
			 this._dxErrorProvider.SetError(edDatabaseFolder, fluentAPI.ViewModel.DatabaseFolderViewModel.FolderErrorText);
			 fluentAPI.SetTrigger<string>((RepositoryEditorSvnViewModel viewModel) => viewModel.DatabaseFolderViewModel.FolderErrorText, delegate(string val)
			{
				 this._dxErrorProvider.SetError(edDatabaseFolder, val);
			});
			 fluentAPI.SetBinding<DTextEdit, string>(edRepositoryName, (DTextEdit ed) => ed.Text, (RepositoryEditorSvnViewModel viewModel) => viewModel.NameViewModel.Name);
			 fluentAPI.SetBinding<DTextEdit, bool>(edRepositoryName, (DTextEdit ed) => ed.Enabled, (RepositoryEditorSvnViewModel viewModel) => viewModel.IsNotModifyingExistingLink);
			 this._dxErrorProvider.SetError(edRepositoryName, fluentAPI.ViewModel.NameViewModel.NameErrorText);
			 fluentAPI.SetTrigger<string>((RepositoryEditorSvnViewModel viewModel) => viewModel.NameViewModel.NameErrorText, delegate(string val)
			{
				 this._dxErrorProvider.SetError(edRepositoryName, val);
			});
		}

		/// <summary>
		/// Returns the typed view model through the base return type, so callers of the base class
		/// reach the same instance the bindings use.
		/// </summary>
		public override RepositoryEditorViewModel ViewModel
		{
			get
			{
				return this.ViewModelTypedV;
			}
		}

		private RepositoryEditorSvnViewModel ViewModelTypedV
		{
			get
			{
				// Each call asks the context for its view model instead of keeping a separate
				// reference.
				return this._mvvmContext.GetViewModel<RepositoryEditorSvnViewModel>();
			}
		}

		/// <summary>
		/// The context and error provider are released only on explicit disposal, before the base
		/// class releases the child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this._mvvmContext.Dispose();
				this._dxErrorProvider.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The list is cleared and refilled on every opening, so its entries always match the view
		/// model's current Urls. For example, if Urls now holds two entries, the list shows exactly
		/// those two, however many it held before. BeginUpdate and EndUpdate group the changes into
		/// one refresh. The popup is never cancelled.
		/// </summary>
		private void cbServerUrl_QueryPopUp(object o, CancelEventArgs e)
		{
			DComboBoxEdit cbServerUrl = (DComboBoxEdit)o;
			cbServerUrl.Properties.Items.BeginUpdate();
			 cbServerUrl.Properties.Items.Clear();
			foreach (string str in this.ViewModelTypedV.Urls)
			{
				 cbServerUrl.Properties.Items.Add(str);
			}
			 cbServerUrl.Properties.Items.EndUpdate();
		}

		/// <summary>
		/// Works the same way as the URL handler, taking its entries from the view model's Users.
		/// </summary>
		private void cbUserName_QueryPopUp(object o, CancelEventArgs e)
		{
			DComboBoxEdit cbUserName = (DComboBoxEdit)o;
			cbUserName.Properties.Items.BeginUpdate();
			 cbUserName.Properties.Items.Clear();
			foreach (string str in this.ViewModelTypedV.Users)
			{
				 cbUserName.Properties.Items.Add(str);
			}
			 cbUserName.Properties.Items.EndUpdate();
		}

		/// <summary>
		/// Created in the constructor, it supplies the view model behind every binding and the
		/// ViewModel property.
		/// </summary>
		private readonly MVVMContext _mvvmContext;

		/// <summary>
		/// Shows the error text for the URL, user name, folder and name editors.
		/// </summary>
		private readonly DXErrorProvider _dxErrorProvider;
	}
}
