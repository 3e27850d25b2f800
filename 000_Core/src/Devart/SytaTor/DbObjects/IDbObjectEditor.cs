using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The visual designer of a database object in its document: it edits a local copy of the
  /// object and gives back the changes as DDL or applies them.
  /// </summary>
  public interface IDbObjectEditor
  {
    /// <summary>Raised when the local copy is changed in the designer.</summary>
    event EventHandler DbObjectChanged;

    void Initialize(IDbObject dbObject, IDbObjectDocument document);

    /// <summary>Loads the object again into the designer, describing it first when reDescribe is set.</summary>
    void Reload(IDbObject dbObject, bool reDescribe);

    string GetCurrentDdlText(bool toUpdateDatabase);

    bool ConfirmApplyChanges();

    ApplyChangesResult ApplyChanges();
  }
}
