using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// A document that belongs to a project: it turns invalid while its project is missing and is
  /// validated again once a project is added.
  /// </summary>
  public interface IProjectDocument : IDocument
  {
    bool Invalid { get; set; }

    bool Validate();
  }
}
