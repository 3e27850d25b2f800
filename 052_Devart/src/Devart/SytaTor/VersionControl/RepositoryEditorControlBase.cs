/*
 * An abstract scalable control for editing a repository, where each subclass supplies the
 * RepositoryEditorViewModel it edits.
 */
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell.Controls;

namespace Devart.SytaTor.VersionControl
{
    internal abstract class RepositoryEditorControlBase : ScalableControl
    {
        public abstract RepositoryEditorViewModel ViewModel { get; }

        protected RepositoryEditorControlBase()
        {
        }
    }
}
