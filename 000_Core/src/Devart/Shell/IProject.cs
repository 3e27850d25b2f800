using System;

namespace Devart.Shell
{
  /// <summary>
  /// A project open in the shell: a hierarchy of items kept in a project file.
  /// </summary>
  public interface IProject : IHierarchy
  {
    string Name { get; }

    /// <summary>The path of the project file.</summary>
    string ProjectPath { get; }

    /// <summary>Whether the project may not be changed now (it is read-only, or being built or updated).</summary>
    bool IsLocked { get; }

    /// <summary>The project's build configurations.</summary>
    Devart.SytaTor.Projects.IProjectConfigurationProvider Configurations { get; }

    /// <summary>The project factory that created the project.</summary>
    Guid FactoryId { get; }

    bool IsNew { get; }

    bool Modified { get; }

    /// <summary>Saves the project to <paramref name="projectPath"/>.</summary>
    void Save(string projectPath);

    /// <summary>Called when the project is about to close; it may change how it is saved.</summary>
    void OnClosing(ref SaveOptions saveOptions);

    /// <summary>The item of a file or object moniker; with <paramref name="recursive"/>, in all folders.</summary>
    INode GetItemByMoniker(string moniker, bool recursive);

    /// <summary>
    /// Adds the file of the moniker to the project under the folder node (the project's root for
    /// null) and answers the node of the new item.
    /// </summary>
    INode AddFileItem(INode folder, string moniker, bool openDocument, bool isNew, int imageId);

    /// <summary>The declarations of the project's scripts, which its documents' sources resolve names against.</summary>
    Devart.SytaTor.IDbDeclarationRepository Repository { get; }

    /// <summary>A new object view of the project: the declarations of its scripts.</summary>
    IProjectView CreateViewHierarchy();
  }
}
