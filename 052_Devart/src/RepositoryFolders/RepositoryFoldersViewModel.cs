/*
 * Edits one folder setting of a repository without knowing which property holds it: the
 * constructor's reader and writer delegates get and set it on the current RepositoryInfo. Changing
 * Folder clears its error and raises a change notice, and ValidateFolder sets or clears that
 * error.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace RepositoryFolders
{
    internal class RepositoryFoldersViewModel : ViewModelBase
    {
        private string folderErrorText;
        private Func<RepositoryInfoBase, string> folderReader;
        private Action<RepositoryInfoBase, string> folderWriter;
        private RepositoryInfoBase repositoryInfo;

        public RepositoryFoldersViewModel(Func<RepositoryInfoBase, string> folderReader,
            Action<RepositoryInfoBase, string> folderWriter)
        {
            this.folderReader = folderReader;
            this.folderWriter = folderWriter;
        }

        public IRepositoryInfo RepositoryInfo
        {
            get => repositoryInfo;
            set
            {
                // Null is rejected. A value that is not a RepositoryInfoBase fails the cast.
                Guard.ArgumentNotNull(value, nameof(RepositoryInfo));
                repositoryInfo = (RepositoryInfoBase)value;
            }
        }

        [Bindable(true)]
        public string Folder
        {
            // The delegates receive repositoryInfo as stored, which is null until RepositoryInfo
            // is set.
            get => folderReader(repositoryInfo);
            set
            {
                // object.Equals treats two nulls as equal, so an unchanged value never reaches the
                // writer.
                if (Equals(Folder, value))
                    return;

                folderWriter(repositoryInfo, value);
                FolderErrorText = null;
                OnPropertyChanged(nameof(Folder));
            }
        }

        [Bindable(true)]
        public string FolderErrorText
        {
            get => folderErrorText;
            set
            {
                if (folderErrorText != value)
                {
                    folderErrorText = value;
                    OnPropertyChanged(nameof(FolderErrorText));
                }
            }
        }

        public bool ValidateFolder(ValidationType validationType)
        {
            // The validationType argument is not used. A blank value such as "  " or a path that
            // IsPathValid rejects sets ErrorNoLocationEntered, and a success clears the error.
            FolderErrorText = string.IsNullOrWhiteSpace(Folder) ||
                              !Devart.Shell.Utils.FileUtils.IsPathValid(Folder, true, false) ? SourceControlSR.ErrorNoLocationEntered : null;
            return string.IsNullOrEmpty(FolderErrorText);
        }
    }
}
