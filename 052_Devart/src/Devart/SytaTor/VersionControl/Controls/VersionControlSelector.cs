/*
 * An image combo box for choosing a repository, with a presenter and a repository manager view
 * model doing the work behind it. The constructor binds the presenter to the view model,
 * subscribes to the view model's changes, and sends the plus and ellipsis buttons to the new and
 * edit commands. RepositoryInfo is read from the view model's current repository, and SetProperty
 * replaces that repository with a new wrapper. When the view model reports a new repository, the
 * control raises BindablePropertyChanged for both the repository and the history flag derived from
 * it.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.Controls;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;

namespace Devart.SytaTor.VersionControl.Controls
{
  /// <exclude />
  public class VersionControlSelector : Devart.Shell.Controls.ImageComboBoxWithActiveItem, IVersionControlSelector, IBindablePropertyProvider<DestinationProperty>
  {
    public VersionControlSelector()
    {
      presenter = new VersionControlSelectorPresenter(this);
      repositoryManager = new RepositoryManagerViewModel();
      presenter.ViewModel = repositoryManager;
      presenter.ViewModel.PropertyChanged += Repository_PropertyChanged;
      ButtonClick += VersionControlSelector_ButtonClick;
    }

    public IRepositoryInfo RepositoryInfo
    {
      // Null when no repository is selected.
      get { return presenter.ViewModel.RepositoryViewModel == null ? null : presenter.ViewModel.RepositoryViewModel.RepositoryInfo; }
    }

    public object GetProperty(DestinationProperty propertyId)
    {
      switch (propertyId)
      {
        case DestinationProperty.RepositoryInfo:
          return RepositoryInfo;
        case DestinationProperty.SupportsHistory:
          // Yields false without a repository, so IsHistorySupported is never called on a null
          // repository.
          return RepositoryInfo != null && VersionControlUtils.IsHistorySupported(RepositoryInfo.VersionControl);
      }
      throw new NotSupportedException(propertyId.ToString());
    }

    public bool IsPropertySupported(DestinationProperty propertyId)
    {
      return propertyId == DestinationProperty.RepositoryInfo || propertyId == DestinationProperty.SupportsHistory;
    }

    public event EventHandler<PropertyChangedEventArgs<DestinationProperty>> BindablePropertyChanged;

    public void SetProperty(DestinationProperty propertyId, object value)
    {
      // Only RepositoryInfo is writable; null clears the selection, and any other value is wrapped
      // in a new RepositoryViewModel. SupportsHistory is derived and read-only.
      if (propertyId == DestinationProperty.RepositoryInfo)
        presenter.ViewModel.RepositoryViewModel = value == null ? null : new RepositoryViewModel((IRepositoryInfo)value);
      else
        throw new NotSupportedException(propertyId.ToString());
    }
    VersionControlSelectorPresenter presenter;
    RepositoryManagerViewModel repositoryManager;
    protected override void OnActiveItemPressed(object oldValue)
    {
      base.OnActiveItemPressed(oldValue);
      presenter.OnRepository_ActiveItemPressed();
    }

    private void VersionControlSelector_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
      // Button kinds other than plus and ellipsis are ignored.
      switch (e.Button.Kind)
      {
        case ButtonPredefines.Plus:
          presenter.NewRepository();
          break;
        case ButtonPredefines.Ellipsis:
          presenter.EditRepository();
          break;
      }
    }

    private void Repository_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only a change of the selected repository matters. Both ids are raised because
      // SupportsHistory is computed from RepositoryInfo.
      if (e.PropertyName == nameof(RepositoryManagerViewModel.RepositoryViewModel) && BindablePropertyChanged != null)
      {
        BindablePropertyChanged(this, new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.RepositoryInfo));
        // The ?. checks the handler again, since the first handler may have unsubscribed.
        BindablePropertyChanged?.Invoke(this, new PropertyChangedEventArgs<DestinationProperty>(DestinationProperty.SupportsHistory));
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (disposing)
      {
        repositoryManager.Dispose();
        // Unsubscribes so the view model no longer calls back into the disposed control.
        presenter.ViewModel.PropertyChanged -= Repository_PropertyChanged;
      }
    }
  }
}
