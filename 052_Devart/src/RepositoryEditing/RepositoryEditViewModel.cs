/*
 * Edits a repository's name through an IRepositoryInfo and checks it, either for creating a
 * repository or for editing one. The RepositoryInfo setter must run before the other members are
 * used. It records the name at assignment, which edit validation compares against, and Name reads
 * and writes through that object. Errors surface through NameErrorText, which each name change and
 * each Validate call reset.
 */
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;

namespace RepositoryEditing {
  internal class RepositoryEditViewModel : ViewModelBase {
    private string originalName;

    public IRepositoryInfo RepositoryInfo {
      get {
        return repositoryInfo;
      }
      set {
        if(ReferenceEquals(repositoryInfo, value))
          return;
        value.ArgumentNotNull("RepositoryInfo");
        repositoryInfo = value;
        // Snapshot of the name at assignment, used by Validate(Edit) to skip the uniqueness lookup
        // when the name is unchanged.
        originalName = repositoryInfo.Name;
      }
    }

    private string nameErrorText;
    private IRepositoryInfo repositoryInfo;

    [System.ComponentModel.Bindable(true)]
    public string Name {
      get {
        return RepositoryInfo.Name;
      }
      set {
        if(Equals(RepositoryInfo.Name, value))
          return;
        RepositoryInfo.Name = value;
        // Clears the error so that a stale message does not stay visible after the user edits the
        // name.
        NameErrorText = null;
        OnPropertyChanged("Name");
      }
    }

    [System.ComponentModel.Bindable(true)]
    public string NameErrorText {
      get {
        return nameErrorText;
      }
      set {
        if(nameErrorText != value) {
          nameErrorText = value;
          OnPropertyChanged("NameErrorText");
        }
      }
    }

    public bool Validate(Devart.SytaTor.VersionControl.ViewModels.ValidationType validationType) {
      bool isValid = true;
      NameErrorText = null;
      // Any validation type other than Create or Edit leaves isValid true.
      switch(validationType) {
        case Devart.SytaTor.VersionControl.ViewModels.ValidationType.Create:
          // The && short-circuits, so an empty or blank name never reaches the service lookup.
          isValid &= ValidateNameNotEmpty() && ValidateNameUnique();
          break;
        case Devart.SytaTor.VersionControl.ViewModels.ValidationType.Edit:
          isValid &= ValidateNameNotEmpty();
          // The comparison ignores case, so renaming "Repo" to "repo" skips the lookup and the
          // repository is not reported as clashing with itself.
          if(isValid && !string.Equals(originalName, Name, System.StringComparison.OrdinalIgnoreCase))
            isValid &= ValidateNameUnique();
          break;
      }

      return isValid;
    }

    bool ValidateNameNotEmpty() {
      if(string.IsNullOrWhiteSpace(Name)) {
        NameErrorText = SourceControlSR.ErrorNoRepositoryNameEntered;
        return false;
      }

      return true;
    }

    private bool ValidateNameUnique() {
      var versionControlService = ServiceManager.Container.Resolve<IVersionControlService>();
      var existingRepository = versionControlService.FindRepository(Name);
      if(existingRepository != null) {
        NameErrorText = SourceControlSR.ErrorSameName;
        return false;
      }

      return true;
    }
  }
}
