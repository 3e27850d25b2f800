using System.ComponentModel;
using Devart.Shell;
using Devart.SytaTor.UI.FindReplace;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// A file of a project (a script, a diagram ...): a file item of the project's hierarchy that can be taken out of
  /// the project without deleting the file. Built with part 001, whose ProjectNode it belongs to.
  /// </summary>
  public class ProjectFile : FileItem, IProjectItem
  {
    protected ProjectNode project;

    public ProjectFile(string fileName, ProjectNode project)
      : base(fileName, ImageIndex.TextFile)
    {
      this.project = project;
    }

    [Browsable(false)]
    public IProject Project
    {
      get { return ParentHierarchy as IProject; }
    }

    /// <summary>Asks whether to take the file out of the project.</summary>
    public override bool ConfirmDeleteNode()
    {
      return ServiceManager.Messages.AskQuestionFormatted(null, SR.ConfirmRemoveFileFromProject, Name, project.Name);
    }

    /// <summary>Takes the file out of the project; the file stays on disk.</summary>
    public void Exclude()
    {
      if (ParentHierarchy != null)
        ParentHierarchy.DeleteNode(this);
    }
  }
}
