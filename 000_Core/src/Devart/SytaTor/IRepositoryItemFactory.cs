using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor
{
  /// <summary>Makes the in-place grid editors that the parameter grids register for their database types.</summary>
  public interface IRepositoryItemFactory
  {
    /// <summary>A new editor of the given kind; settings may be null (the kind's plain editor).</summary>
    RepositoryItem CreateRepositoryEditor(RepositoryEditorType editorType, object settings);
  }
}
