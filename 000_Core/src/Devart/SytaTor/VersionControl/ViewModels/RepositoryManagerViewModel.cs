using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl.ViewModels
{
  /// <summary>
  /// The stored repositories of the version control service and the one selected among them (the repository manager
  /// dialog, the repository selector and the link wizard). New and Edit run the studio's "NewRepository" and
  /// "EditRepository" commands.
  /// </summary>
  public class RepositoryManagerViewModel : ViewModelBase, IDisposable
  {
    private readonly IVersionControlService service;
    private RepositoryViewModel repositoryViewModel;
    private readonly BindingList<RepositoryViewModel> repositoryViewModels = new BindingList<RepositoryViewModel>();
    private ImageList imageList;
    private int suspendCount;

    public RepositoryManagerViewModel()
    {
      service = ServiceManager.Container.Resolve<IVersionControlService>();
      service.RepositoriesChanged += Service_RepositoriesChanged;
      FillViewModels();
    }

    public ImageList ImageList
    {
      get { return imageList ?? (imageList = UIUtils.GetVersionControlImageList()); }
    }

    public IList<RepositoryViewModel> RepositoryViewModels
    {
      get { return repositoryViewModels; }
    }

    public RepositoryViewModel RepositoryViewModel
    {
      get { return repositoryViewModel; }
      set
      {
        if (repositoryViewModel == value)
          return;
        repositoryViewModel = value;
        OnPropertyChanged("RepositoryViewModel", "RepositoryInfoString", "CanEditRepository", "RepositoryName");
      }
    }

    /// <summary>The name of the selected repository; setting it selects the stored repository of that name.</summary>
    public string RepositoryName
    {
      get { return repositoryViewModel == null ? null : repositoryViewModel.Name; }
      set { RepositoryViewModel = FindViewModel(value); }
    }

    public string RepositoryInfoString
    {
      get { return repositoryViewModel == null ? string.Empty : repositoryViewModel.RepositoryInfo.ToString(); }
    }

    public bool CanEditRepository
    {
      get { return repositoryViewModel != null; }
    }

    /// <summary>Runs the "NewRepository" command; the repository it adds becomes the selected one.</summary>
    public void NewRepository()
    {
      var before = new HashSet<IRepositoryInfo>(service.Repositories);
      InvokeCommand("NewRepository", null);
      IRepositoryInfo added = service.Repositories.FirstOrDefault(r => !before.Contains(r));
      if (added != null)
        RepositoryViewModel = repositoryViewModels.FirstOrDefault(r => r.RepositoryInfo == added);
    }

    /// <summary>Runs the "EditRepository" command on the selected repository.</summary>
    public void EditRepository()
    {
      if (repositoryViewModel == null)
        return;
      InvokeCommand("EditRepository", repositoryViewModel.RepositoryInfo);
      OnPropertyChanged("RepositoryInfoString", "RepositoryViewModels");
    }

    /// <summary>Holds back the list's change notices until <see cref="ResumeBinding"/>.</summary>
    public void SuspendBinding()
    {
      suspendCount++;
    }

    public void ResumeBinding()
    {
      if (suspendCount > 0 && --suspendCount == 0)
        Refresh();
    }

    private static void InvokeCommand(string name, object instance)
    {
      if (ServiceManager.Commands.FindCommand(name, "VersionControl") != null)
        ServiceManager.Commands.InvokeCommand(name, "VersionControl", instance);
    }

    private RepositoryViewModel FindViewModel(string name)
    {
      if (string.IsNullOrEmpty(name))
        return null;
      return repositoryViewModels.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    private void FillViewModels()
    {
      repositoryViewModels.Clear();
      foreach (IRepositoryInfo info in service.Repositories)
        repositoryViewModels.Add(new RepositoryViewModel(info, ImageList.Images.IndexOfKey(info.VersionControl.ToString())));
    }

    private void Refresh()
    {
      string selected = RepositoryName;
      FillViewModels();
      repositoryViewModel = FindViewModel(selected);
      OnPropertyChanged("RepositoryViewModels", "RepositoryViewModel", "RepositoryInfoString", "CanEditRepository");
    }

    /// <summary>Stops following the service's repository list.</summary>
    public void Dispose()
    {
      service.RepositoriesChanged -= Service_RepositoriesChanged;
    }

    private void Service_RepositoriesChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (suspendCount == 0)
        Refresh();
    }
  }
}
