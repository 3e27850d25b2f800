/*
 * Exposes a repository's name for binding and validates it. The name must be non-blank, and for
 * creation or a rename it must not match a repository found through the version control service.
 * Name reads and writes straight through RepositoryInfo, so RepositoryInfo must be assigned first.
 * The name captured at assignment decides whether an edit counts as a rename.
 */
using System;
using System.ComponentModel;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;

namespace P2c4
{
  internal class LabelComponentViewModel : ViewModelBase
  {
    private string m_oldName;
    private string m_nameErrorText;
    private IRepositoryInfo m_repositoryInfo;

    public IRepositoryInfo RepositoryInfo
    {
      get => m_repositoryInfo;
      set
      {
        // Assigning the same instance again returns here, so the old name is not re-captured. The
        // null guard is reached only for a different value.
        if (m_repositoryInfo == value)
        {
          return;
        }
        Guard.ArgumentNotNull(value, "RepositoryInfo");
        m_repositoryInfo = value;
        m_oldName = m_repositoryInfo.Name;
      }
    }
    [Bindable(true)]
    public string Name
    {
      get => RepositoryInfo.Name;
      set
      {
        // The comparison is ordinal and case-sensitive, so changing Repo to repo is stored.
        if (string.Equals(RepositoryInfo.Name, value))
        {
          return;
        }
        RepositoryInfo.Name = value;
        // Editing the name clears any earlier error message.
        NameErrorText = null;
        OnPropertyChanged(nameof(Name));
      }

    }

    [Bindable(true)]
    public string NameErrorText
    {
      get => m_nameErrorText;
      set
      {
        if (m_nameErrorText != value)
        {
          m_nameErrorText = value;
          OnPropertyChanged(nameof(NameErrorText));
        }
      }
    }

    #region Methods

    public bool Validate(ValidationType validationType)
    {
      bool result = true;
      // Errors are cleared first. Validation types other than Create and Edit leave the result
      // true.
      NameErrorText = null;
      switch (validationType)
      {
        case ValidationType.Create:
          // The && skips the service lookup when the name is blank.
          result &= ValidateName() && ValidateForSameNameRepository();
          break;
        case ValidationType.Edit:
          result &= ValidateName();
          // A rename is detected ignoring case. Repo to REPO skips the duplicate check, while Repo
          // to Other runs it.
          if (result && !string.Equals(m_oldName, Name, StringComparison.OrdinalIgnoreCase))
          {
            result &= ValidateForSameNameRepository();
          }
          break;
      }

      return result;
    }

    private bool ValidateName()
    {
      if (string.IsNullOrWhiteSpace(Name))
      {
        NameErrorText = SourceControlSR.ErrorNoRepositoryNameEntered;
        return false;
      }
      return true;
    }

    private bool ValidateForSameNameRepository()
    {
      if (ServiceManager.Container.Resolve<IVersionControlService>().FindRepository(Name) != null)
      {
        NameErrorText = SourceControlSR.ErrorSameName;
        return false;
      }

      return true;
    }

    #endregion
  }
}
