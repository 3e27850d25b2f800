using System;

namespace Devart.Shell
{
  /// <summary>
  /// The object view of a project (IProject.CreateViewHierarchy): a hierarchy of the declarations of the project's
  /// scripts, and a search among them by name.
  /// </summary>
  public interface IProjectView : IHierarchy
  {
    IProject Project { get; }

    /// <summary>Whether the view may be refreshed now (no refresh is running).</summary>
    bool AllowRefresh { get; }

    /// <summary>A hierarchy of the declarations whose name contains the text.</summary>
    IHierarchy Search(string text);
  }
}
