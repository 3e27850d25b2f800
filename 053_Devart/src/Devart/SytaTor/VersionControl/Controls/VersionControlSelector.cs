/*
 * Selects a version-control repository through an image combo box backed by a presenter and a
 * RepositoryManagerViewModel, both created in the constructor. The view model's selected
 * RepositoryViewModel holds the state. RepositoryInfo reads from it, SetProperty replaces it, and
 * ViewModel_PropertyChanged forwards its change as PropertyChanged events for both RepositoryInfo
 * and IsHistorySupported. The combo and plus buttons and the active list item call the presenter
 * to edit, create or handle a repository. Dispose removes the handler from the view model.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell.Common;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.Controls;

namespace Devart.SytaTor.VersionControl.Controls {
	public class VersionControlSelector : ImageComboBoxWithActiveItem, IVersionControlSelector, Devart.SytaTor.Controls.IBindablePropertyProvider<Devart.SytaTor.DestinationProperty> {
		public VersionControlSelector() {
			// The presenter is given this control before its view model is set, and the handler
			// below is attached to that same view model.
			presenter = new VersionControlSelectorPresenter(this);
			presenter.ViewModel = new RepositoryManagerViewModel();

			this.presenter.ViewModel.PropertyChanged += ViewModel_PropertyChanged;
			this.ButtonPressed += OnButtonPressed;
		}

		public IRepositoryInfo RepositoryInfo {
			get {
				// When no repository is selected this returns null, and IsHistorySupported then
				// reads as false.
				return this.presenter.ViewModel.RepositoryViewModel == null ? null : this.presenter.ViewModel.RepositoryViewModel.RepositoryInfo;
			}
		}

		#region IBindablePropertyProvider

		public object GetProperty(Devart.SytaTor.DestinationProperty propertyId) {
			switch(propertyId) {
				case Devart.SytaTor.DestinationProperty.RepositoryInfo:
					return this.RepositoryInfo;
				case Devart.SytaTor.DestinationProperty.IsHistorySupported:
					// This value is not stored; it is worked out from the selected repository's
					// version-control system on each call.
					return this.RepositoryInfo != null && VersionControlUtils.IsHistorySupported(this.RepositoryInfo.VersionControl);
				default:
					throw new NotSupportedException(propertyId.ToString());
			}
		}

		public bool IsPropertySupported(Devart.SytaTor.DestinationProperty propertyId) {
			return propertyId == Devart.SytaTor.DestinationProperty.RepositoryInfo || propertyId == Devart.SytaTor.DestinationProperty.IsHistorySupported;
		}

		public event EventHandler<PropertyChangedEventArgs<Devart.SytaTor.DestinationProperty>> PropertyChanged;
		public void SetProperty(Devart.SytaTor.DestinationProperty propertyId, object value) {
			if(propertyId == Devart.SytaTor.DestinationProperty.RepositoryInfo) {
				// A null value clears the selection; any other value is cast and wrapped in a new
				// RepositoryViewModel.
				this.presenter.ViewModel.RepositoryViewModel = value == null ? null : new RepositoryViewModel((IRepositoryInfo)value, 0);
			} else {
				// Only RepositoryInfo can be set; IsHistorySupported is reported as supported but
				// can only be read.
				throw new NotSupportedException(propertyId.ToString());
			}
		}
		#endregion

		VersionControlSelectorPresenter presenter;

		protected override void OnActiveItemPressed(object oldValue) {
			base.OnActiveItemPressed(oldValue);
			this.presenter.OnRepository_ActiveItemPressed();
		}

		void OnButtonPressed(object sender, ButtonPressedEventArgs e) {
			// Button kinds other than Combo and Plus are ignored.
			switch(e.Button.Kind) {
				case ButtonPredefines.Combo:
				this.presenter.EditRepository();
				break;
				case ButtonPredefines.Plus:
				this.presenter.NewRepository();
				break;
			}
		}

		void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			// Only a change of the selected repository is passed on, as RepositoryInfo and as
			// IsHistorySupported, which follows the selection.
			if(e.PropertyName == BindingHelper.Name<RepositoryViewModel>(() => this.presenter.ViewModel.RepositoryViewModel) && this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs<Devart.SytaTor.DestinationProperty>(Devart.SytaTor.DestinationProperty.RepositoryInfo));
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs<Devart.SytaTor.DestinationProperty>(Devart.SytaTor.DestinationProperty.IsHistorySupported));
			}
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			// Removing the handler stops the view model from holding a reference to the disposed
			// control.
			if(disposing) {
				this.presenter.ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
			}
		}
	}
}
