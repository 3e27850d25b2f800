using DevExpress.XtraEditors.Repository;

namespace Devart.Shell
{
  /// <summary>
  /// Gives the editor in which an option of an option group is edited in the options grid.
  /// </summary>
  public interface IOptionGroupEditorController
  {
    /// <summary>The editor's settings for the option.</summary>
    RepositoryItem GetEditor(object context, IOptionGroup group, string name);
  }
}
