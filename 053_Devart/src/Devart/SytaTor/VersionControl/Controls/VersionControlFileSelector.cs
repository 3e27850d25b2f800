/*
 * Keeps a combo box of file paths read from a version-control repository at a given revision.
 * Typing is off, so the user picks a path from the list. Setting the repository or the revision
 * clears the list and the current value and resets the empty-value prompt. The list is loaded
 * through the objects getter, which takes a client from the client manager, reads the file names
 * and then releases the client. Changes to the repository, the path and the revision are raised as
 * PropertyChanged keyed by DestinationProperty, and GetProperty and SetProperty expose the same
 * three values for binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl.Controls {
	public class VersionControlFileSelector : ComboBoxWithActiveItem,
	IVersionControlFileSelector,
	IBindablePropertyProvider<Devart.SytaTor.Controls.DestinationProperty> {
		/// <summary>
		/// Backing fields for RepositoryInfo and RevisionId; a change to either one clears the
		/// loaded file list.
		/// </summary>
		private IRepositoryInfo methodRepositoryInfo;
		private string methodRevisionId;

		public VersionControlFileSelector() {
			this.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			this.Properties.ActiveItem = ControlsSR.ComboBoxWithActiveItemRefresh;
			// The combo box calls GetFiles to fill its list; the refresh flag is passed in but
			// GetFiles does not read it.
			this.Properties.ObjectsGetter = new Func<bool, ICollection>(this.GetFiles);
			this.ClearOnActiveItem = true;
			this.QueryPopUp += VersionControlFileSelector_QueryPopUp;
			this.UpdateNullValueText();
		}

		public IRepositoryInfo RepositoryInfo {
			get {
				return methodRepositoryInfo;
			}
			set {
				// Because of this check, assigning the same repository object again keeps the
				// loaded list and the selected value.
				if(methodRepositoryInfo == value) {
					return;
				}

				methodRepositoryInfo = value;
				// The old list is cleared and the value set to null so the prompt shows; the
				// prompt is then chosen for the new repository.
				this.Clear();
				this.SetValue(null);
				this.UpdateNullValueText();
				this.OnPropertyChanged(Devart.SytaTor.Controls.DestinationProperty.RepositoryInfo);
			}
		}

		public string FileInVersionControlPath {
			get {
				return base.Text;
			}
			set {
				if(string.Equals(base.Text, value)) {
					return;
				}

				// Setting Text also runs OnTextChanged, which raises the same property change.
				base.Text = value;
				this.OnPropertyChanged(Devart.SytaTor.Controls.DestinationProperty.FileInVersionControlPath);
			}
		}

		public string RevisionId {
			get {
				return methodRevisionId;
			}
			set {
				// String equality compares the values, so assigning an equal revision string does
				// nothing.
				if(methodRevisionId == value) {
					return;
				}

				methodRevisionId = value;
				this.Clear();
				this.SetValue(null);
				this.UpdateNullValueText();
				this.OnPropertyChanged(Devart.SytaTor.Controls.DestinationProperty.RevisionId);
			}
		}

		/// <summary>
		/// Every text change raises FileInVersionControlPath, including a pick from the list, so
		/// bound code sees a selection without the property setter being called.
		/// </summary>
		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			this.OnPropertyChanged(Devart.SytaTor.Controls.DestinationProperty.FileInVersionControlPath);
		}

		private string[] GetFiles(bool refresh) {
			// With no repository, or one whose system cannot list files, the list is empty, and
			// the popup is also cancelled in VersionControlFileSelector_QueryPopUp.
			if(RepositoryInfo == null || !VersionControlUtils.IsGetFilesSupported(RepositoryInfo)) {
				return new string[] { };
			}

			var manager = ServiceManager.Container.Resolve<IVersionControlClientManager>();
			var client = manager.GetClient(RepositoryInfo);
			// The finally block returns the client to the manager even when GetFileNames throws;
			// the exception still reaches the caller.
			try {
				return client.GetFileNames(null, RevisionId);
			} finally {
				manager.ReleaseClient(client);
			}
		}

		/// <summary>
		/// The prompt reports one of three states: no repository, a repository that can list files,
		/// or one whose system is not supported.
		/// </summary>
		private void UpdateNullValueText() {
			if(RepositoryInfo == null) {
				this.Properties.NullValuePrompt = VersionControlSR.SpecifyRepositoryToSelectFile;
			}else if(VersionControlUtils.IsGetFilesSupported(RepositoryInfo)) {
				this.Properties.NullValuePrompt = VersionControlSR.SelectFile;
			}else {
				this.Properties.NullValuePrompt = VersionControlSR.SpecifiedVersionControlSystemIsNotSupported;
			}
		}

		private void OnPropertyChanged(Devart.SytaTor.Controls.DestinationProperty propertyId) {
			if(PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs<Devart.SytaTor.Controls.DestinationProperty>(propertyId));
			}
		}

		void VersionControlFileSelector_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e) {
			// The |= operator keeps a cancel that another handler has already set; this handler
			// can only add one.
			e.Cancel |= RepositoryInfo == null || !VersionControlUtils.IsGetFilesSupported(RepositoryInfo);
		}

		#region IBindablePropertyProvider
		public object GetProperty(Devart.SytaTor.Controls.DestinationProperty propertyId) {
			switch(propertyId) {
				case Devart.SytaTor.Controls.DestinationProperty.RepositoryInfo:
					return this.RepositoryInfo;
				case Devart.SytaTor.Controls.DestinationProperty.FileInVersionControlPath:
					return this.FileInVersionControlPath;
				case Devart.SytaTor.Controls.DestinationProperty.RevisionId:
					return this.RevisionId;
				default:
					// Any property outside the three bound ones throws, which matches
					// IsPropertySupported returning false for it.
					throw new NotImplementedException(Convert.ToString(propertyId));
			}
		}

		public bool IsPropertySupported(Devart.SytaTor.Controls.DestinationProperty propertyId) {
			switch(propertyId) {
				case Devart.SytaTor.Controls.DestinationProperty.RepositoryInfo:
				case Devart.SytaTor.Controls.DestinationProperty.FileInVersionControlPath:
				case Devart.SytaTor.Controls.DestinationProperty.RevisionId:
					return true;
				default:
					return false;
			}
		}

		public void SetProperty(Devart.SytaTor.Controls.DestinationProperty propertyId, object value) {
			switch(propertyId) {
				case Devart.SytaTor.Controls.DestinationProperty.RepositoryInfo:
					this.RepositoryInfo = (IRepositoryInfo)value;
					break;
				case Devart.SytaTor.Controls.DestinationProperty.FileInVersionControlPath:
					// Convert.ToString turns null into an empty string, so a null value stores an
					// empty path.
					this.FileInVersionControlPath = Convert.ToString(value);
					break;
				case Devart.SytaTor.Controls.DestinationProperty.RevisionId:
					// A null revision is also stored as an empty string, which the setter treats
					// as different from a null RevisionId.
					this.RevisionId = Convert.ToString(value);
					break;
				default:
					throw new NotImplementedException(Convert.ToString(propertyId));
			}
		}

		public event EventHandler<PropertyChangedEventArgs<Devart.SytaTor.Controls.DestinationProperty>> PropertyChanged;
		#endregion
	}
}
